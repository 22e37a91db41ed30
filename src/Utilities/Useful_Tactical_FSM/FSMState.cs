using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps transitions to target state ids. Default values of Trans and StateId act as null markers.
/// </summary>
public abstract class FSMState<Trans, StateId> {
  protected Dictionary<Trans, StateId> map = new Dictionary<Trans, StateId>();
  public StateId stateID { get; protected set; }

  protected FSMState() { }
  public void AddTransition(Trans trans, StateId id) {
    // A default transition is rejected because PerformTransition treats it as a no-op.
    if(trans.Equals(default(Trans))) {
      Debug.LogError("FSMState ERROR: NullTransition is not allowed for a real transition");
      return;
    }

    if(id.Equals(default(StateId))) {
      Debug.LogError("FSMState ERROR: NullStateID is not allowed for a real id");
    }

    // Each transition maps to one target. Re-adding the same transition is refused, not
    // overwritten.
    if(map.ContainsKey(trans)) {
      Debug.LogError("FSMState ERROR: State " + stateID + " already has transition " + trans + " Impossible to assign to another state");

      return;
    }

    map.Add(trans, id);
  }

  /// <summary>
  ///     This method deletes a pair <transition, state> from the state. It throws an error
  ///     if the transition is not on the list.
  /// </summary>
  public void DeleteTransition(Trans trans) {
    // Check for NullTransition
    if(trans.Equals(default(Trans))) {
      Debug.LogError("FSMState ERROR: NullTransition is not allowed");
      return;
    }

    // Check if the pair is present before removing
    if(map.ContainsKey(trans)) {
      map.Remove(trans);
      return;
    }
    Debug.LogError("FSMState ERROR: Transition " + trans + " passed to " + stateID + " was not on the state's transition list");
  }

  /// <summary>
  /// Returns the default StateId for an unknown transition, which PerformTransition reads as having
  /// no target.
  /// </summary>
  public StateId GetOutputState(Trans trans) { return map.ContainsKey(trans) ? map[trans] : default(StateId); }
  public abstract Trans Reason();
  public abstract void Act(float dt);
  public virtual void DoBeforeEntering() { }
  public virtual void DoBeforeLeaving() { }
}
