using System.Collections.Generic;
using UnityEngine;

namespace UnityClient.Bots
{
    /// <summary>
    /// Generic finite state machine that changes state only through PerformTransition. States are
    /// kept in a list and found by stateID.
    /// </summary>
    public class AbilityTowerFSMSystem<T, S>
    {
        //The only way one can change the state of the FSM is by performing a transition
        //Don't change the CurrentState directly
        private List<AbilityTowerFSMState<T, S>> states;

        // Keeps the ID of the current state
        private S currentStateID;
        public S CurrentStateID { get { return currentStateID; } }

        // Keeps the current state
        private AbilityTowerFSMState<T, S> currentState;
        public AbilityTowerFSMState<T, S> CurrentState { get { return currentState; } }

        public AbilityTowerFSMSystem()
        {
            states = new List<AbilityTowerFSMState<T, S>>();
        }

        /// <summary>
        /// The first state added becomes current without DoBeforeEntering being called. Later
        /// states with a duplicate stateID are rejected.
        /// </summary>
        public void AddState(AbilityTowerFSMState<T, S> s)
        {
            // Check for Null reference
            if (s == null)
            {
                UnityEngine.Debug.LogError("FSM ERROR: Null reference is not allowed");
                return;
            }

            // First State inserted is also the Initial state,
            // the state the machine is in when the simulation begins
            if (states.Count == 0)
            {
                states.Add(s);
                currentState = s;
                currentStateID = s.stateID;
                return;
            }

            // Add the state to the List if it's not inside it
            foreach (AbilityTowerFSMState<T, S> state in states)
            {
                if (state.stateID.Equals(s.stateID))
                {
                    UnityEngine.Debug.LogError("FSM ERROR: Impossible to add state " + s.stateID +
                                   " because state has already been added");
                    return;
                }
            }
            states.Add(s);
        }

        /// <summary>
        /// Removing inside the foreach is fine because the loop returns right after. Deleting the
        /// current state does not change currentState.
        /// </summary>
        public void DeleteState(S id)
        {
            // Check for NullState before deleting
            if (id.Equals(default(S)))
            {
                UnityEngine.Debug.LogError("FSM ERROR: NullStateID is not allowed for a real state");
                return;
            }

            // Search the List and delete the state if it's inside it
            foreach (AbilityTowerFSMState<T, S> state in states)
            {
                if (state.stateID.Equals(id))
                {
                    states.Remove(state);
                    return;
                }
            }
            UnityEngine.Debug.LogError("FSM ERROR: Impossible to delete state " + id +
                           ". It was not on the list of states");
        }

        /// <summary>
        /// This method places the FSM into a new state, triggered by the transition
        /// </summary>
        public void PerformTransition(T trans, AbilityTowerController towerController)
        {
            // Check for NullTransition before changing the current state
            if (trans.Equals(default(T)))
            {
                return;
            }

            // Check if the currentState has the transition passed as argument
            S id = currentState.GetOutputState(trans);
            // default(S) means the current state has no mapping for this transition.
            if (id.Equals(default(S)))
            {
                UnityEngine.Debug.LogError("FSM ERROR: State " + currentStateID + " does not have a target state " +
                    " for transition " + trans);
                return;
            }

            // Update the currentStateID and currentState		
            currentStateID = id;
            foreach (AbilityTowerFSMState<T, S> state in states)
            {
                if (state.stateID.Equals(currentStateID))
                {
                    currentState.DoBeforeLeaving(towerController);

                    currentState = state;

                    currentState.DoBeforeEntering(towerController);
                    break;
                }
            }
        }
    }

}
