/*
 * Explains the heal bonus and checks every frame whether the bonus is still active. When it is
 * not, the state goes to DDBonusExplain. The heal bonus is the move target throughout; it was
 * spawned when the first enemy died.
 */
using TorriRex.Extensions;
using UnityClient.Managers;
using UnityClient.Network;
using Unity.Localization;
using UnityClient.Utility;
using Stopwatch = System.Diagnostics.Stopwatch;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
    sealed class HealBonusExplainState : TutorialStateBase, ITargetableState
    {
        public HealBonusExplainState()
        {
            stateID = StateID.HealBonusExplain;
            InitTransitions();
        }

        protected override void InitTransitions()
        {
            base.InitTransitions();
            AddTransition(Transition.BonusesTaked, StateID.DDBonusExplain);
        }

        private void OnConfirm()
        {
            OnConfirmInGame();
            // The timer was saved on entry, so this event reports how long the dialog stayed open.
            SendFlurryTimedEvent(FlurryEventName.DialogTakeRepair, saveTime: false);
        }

        public override void DoBeforeEntering()
        {
            base.DoBeforeEntering();
            SetInGameAvatar(ScenarioTexts.HealBonusExplain, true, OnConfirm);
            SaveTime();
        }

        public override void Act(float dt)
        {
            base.Act(dt);
            // Polled rather than driven by a callback: isDone is rewritten every frame, so it is
            // true only while the bonus is inactive.
            isDone = !SceneManager().HealBonus.Active;
        }

        public override Transition Reason()
        {
            return isDone ? Transition.BonusesTaked : Transition.NullTransition;
        }

        public override void DoBeforeLeaving()
        {
            base.DoBeforeLeaving();
            SceneManager().HealBonus.OnGetCallback = null;
        }

        public bool GetMoveTargetPos(out Vector3 pos)
        {
            pos = SceneManager().HealBonus.transform.position;
            return true;
        }

        public Transform GetMoveTarget()
        {
            return SceneManager().HealBonus.transform;
        }

        public System.Collections.Generic.List<Transform> GetTargets()
        {
            return new System.Collections.Generic.List<Transform>();
        }
    }
}
