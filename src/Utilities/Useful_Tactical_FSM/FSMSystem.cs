using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the states and the current one. States are told apart only by stateID.
/// </summary>
public class FSMSystem<State, Trans, StateId> where State : FSMState<Trans, StateId> {
  private List<State> states;

  // The only way one can change the state of the FSM is by performing a transition
  // Don't change the CurrentState directly
  private StateId currentStateID;

  public StateId CurrentStateID {
    get { return currentStateID; }
  }

  private State currentState;

  public State CurrentState {
    get { return currentState; }
  }

  public FSMSystem() { states = new List<State>(); }
  /// <summary>
  ///     This method places new states inside the FSM,
  ///     or prints an ERROR message if the state was already inside the List.
  ///     First state added is also the initial state.
  /// </summary>
  public void AddState(State s) {
    // Check for Null reference
    if(s == null) {
      Debug.LogError("FSM ERROR: Null reference is not allowed");
    }

    // First State inserted is also the Initial state,
    //   the state the machine is in when the simulation begins
    if(states.Count == 0) {
      // The first added state becomes current without DoBeforeEntering being called.
      states.Add(s);
      currentState = s;
      currentStateID = s.stateID;
      return;
    }

    // Add the state to the List if it's not inside it
    foreach(FSMState<Trans, StateId> state in states) {
      // Duplicates are detected by stateID, not by reference.
      if(state.stateID.Equals(s.stateID)) {
        Debug.LogError("FSM ERROR: Impossible to add state " + s.stateID + " because state has already been added");
        return;
      }
    }
    states.Add(s);
  }

  public void AddStates(params State[] ss) { for(int i = 0; i < ss.Length; i++) AddState(ss[i]); }
  /// <summary>
  ///     This method delete a state from the FSM List if it exists,
  ///     or prints an ERROR message if the state was not on the List.
  /// </summary>
  public void DeleteState(StateId id) {
    // Check for NullState before deleting
    if(id.Equals(default(StateId))) {
      Debug.LogError("FSM ERROR: NullStateID is not allowed for a real state");
      return;
    }

    // Search the List and delete the state if it's inside it
    foreach(var state in states) {
      if(state.stateID.Equals(id)) {
        // The method returns right after Remove, so enumeration never continues over the changed
        // list.
        states.Remove(state);
        return;
      }
    }

    Debug.LogError("FSM ERROR: Impossible to delete state " + id + ". It was not on the list of states");
  }

  /// <summary>
  ///     This method tries to change the state the FSM is in based on
  ///     the current state and the transition passed. If current state
  ///     doesn't have a target state for the transition passed,
  ///     an ERROR message is printed.
  /// </summary>
  public void PerformTransition(Trans trans) {
    // Check for NullTransition before changing the current state
    if(trans.Equals(default(Trans))) {
      // A default transition is ignored silently, unlike in AddTransition.
      return;
    }

    // Check if the currentState has the transition passed as argument
    StateId id = currentState.GetOutputState(trans);

    // An unknown transition leaves the current state unchanged.
    if(id.Equals(default(StateId))) {
      Debug.LogError("FSM ERROR: State " + currentStateID + " does not have a target state " + " for transition " + trans);
      return;
    }

    // Update the currentStateID and currentState		
    currentStateID = id;

    bool foundState = false;
    // DoBeforeLeaving runs on the old state before the swap, then DoBeforeEntering runs on the new
    // one. A transition to the current id re-runs both.
    foreach(var state in states) {
      if(state.stateID.Equals(currentStateID)) {
        // Do the post processing of the state before setting the new one
        currentState.DoBeforeLeaving();

        currentState = state;

        // Reset the state to its desired condition before it can reason or act
        currentState.DoBeforeEntering();

        foundState = true;
        break;
      }
    }
    if(!foundState) {
      Debug.LogError("not found required state " + id);
    }
  }
}
