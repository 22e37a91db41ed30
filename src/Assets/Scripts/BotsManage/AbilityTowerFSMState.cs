using System.Collections.Generic;
using UnityEngine;

namespace UnityClient.Bots
{
    //Generic Type T is the type of the transitions
    //Generic Type S is the enum type of the IDs
    public abstract class AbilityTowerFSMState<T, S>
    {
        /// <summary>
        /// Each transition maps to exactly one output state. The first mapping added wins.
        /// </summary>
        protected Dictionary<T, S> map = new Dictionary<T, S>();

        protected AbilityTowerFSMState() { }

        /// <summary>
        /// The reason to make transition in FSM.
        /// </summary>
        /// <returns>transition ID</returns>
        public abstract T Reason(AbilityTowerController towerController);

        /// <summary>
        /// Performs a state, it can be ordinary derived from MonoBehaviour or FixedTime state
        /// </summary>
        /// <param name="dt">time delta between calls</param>
        public abstract void Act(AbilityTowerController towerController, float dt);

        /// <summary>
        /// default(T) is reserved as the null transition and is rejected. A transition already in
        /// the map keeps its old target.
        /// </summary>
        public void AddTransition(T trans, S id)
        {
            // Check for NullTransition
            if (trans.Equals(default(T)))
            {
                UnityEngine.Debug.LogError("FSMState ERROR: NullTransition is not allowed for a real transition");
                return;
            }

            // Check for NullID
            if (id.Equals(default(S)))
            {
                UnityEngine.Debug.LogError("FSMState ERROR: NullStateID is not allowed for a real id");
            }

            // Check if the current transition was already inside the map
            if (map.ContainsKey(trans))
            {
                UnityEngine.Debug.LogError("FSMState ERROR: State " + stateID + " already has transition " + trans +
                               " Impossible to assign to another state");
                return;
            }

            map.Add(trans, id);
        }

        public void DeleteTransition(T trans)
        {
            // Check for NullTransition
            if (trans.Equals(default(T)))
            {
                UnityEngine.Debug.LogError("FSMState ERROR: NullTransition is not allowed");
                return;
            }

            // Check if the pair is inside the map before deleting
            if (map.ContainsKey(trans))
            {
                map.Remove(trans);
                return;
            }
            UnityEngine.Debug.LogError("FSMState ERROR: Transition " + trans + " passed to " + stateID +
                           " was not on the state's transition list");
        }
        /// <summary>
        /// Unknown transitions return default(S), which the FSM system reads as "no target". So
        /// default(S) must never be a real state id.
        /// </summary>
        public S GetOutputState(T trans)
        {
            if (map.ContainsKey(trans))
            {
                return map[trans];
            }
            return default(S);
        }

        /// <summary>
        /// Set by subclasses. It must be unique within one system, because AddState rejects
        /// duplicates.
        /// </summary>
        public S stateID { get; protected set; }

        public virtual void DoBeforeEntering(AbilityTowerController towerController) { }
        public virtual void DoBeforeLeaving(AbilityTowerController towerController) { }
    }

}
