/*
 * Spawns the double damage bonus, shows its explanation after a one-second delay and finishes when
 * the player picks the bonus up, which leads to AttackEnemy2. The pickup callback is set on entry
 * and cleared on leaving. The bonus is the move target for the whole state.
 */
using System.Collections;
using TorriRex.Extensions;
using UnityClient.Enviroment;
using UnityClient.GUI_Scripts;
using UnityClient.Managers;
using UnityClient.ModelComponents.Bonuses;
using UnityClient.Network;
using Unity.Localization;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
    sealed class DDBonusExplainState : TutorialStateBase, ITargetableState
    {
        public DDBonusExplainState()
        {
            stateID = StateID.DDBonusExplain;
            InitTransitions();
        }

        protected override void InitTransitions()
        {
            base.InitTransitions();
            AddTransition(Transition.DDBonusToken, StateID.AttackEnemy2);
        }

        void OnConfirm()
        {
            OnConfirmInGame();
            // saveTime false: the timer is not restarted, so later timed events still measure from
            // the last save.
            SendFlurryTimedEvent(FlurryEventName.DialogTakeX2, saveTime: false);
        }

        /// <summary>
        /// Delay in seconds before the explanation dialog appears.
        /// </summary>
        private float explanationDelay = 1.0f;

        IEnumerator AwaitableSetAvatar()
        {
            yield return new WaitForSeconds(explanationDelay);
            SetInGameAvatar(ScenarioTexts.BonusExplain, true, OnConfirm);
        }

        public override void DoBeforeEntering()
        {
            base.DoBeforeEntering();
            SceneManager().DoubleDamageBonusEmerge();
            var ddBonus = SceneManager().DoubleDamageBonus;
            // Set before Reset so that a pickup right after reappearing is caught; DoBeforeLeaving
            // clears it so later pickups do not touch this state.
            ddBonus.OnGetCallback = () => { isDone = true; };
            ddBonus.Reset(true);
            // Runs the delay as a coroutine on GameManager.Instance; DoBeforeEntering returns at
            // once, and the dialog and its pause come one second later.
            GameManager.Instance.StartCoroutine(AwaitableSetAvatar());
        }

        public override Transition Reason()
        {
            return isDone ? Transition.DDBonusToken : Transition.NullTransition;
        }

        public override void DoBeforeLeaving()
        {
            base.DoBeforeLeaving();
            SceneManager().DoubleDamageBonus.OnGetCallback = null;
        }

        public bool GetMoveTargetPos(out Vector3 pos)
        {
            pos = SceneManager().DoubleDamageBonus.transform.position;
            return true;
        }

        public Transform GetMoveTarget()
        {
            return SceneManager().DoubleDamageBonus.transform;
        }

        public System.Collections.Generic.List<Transform> GetTargets()
        {
            return new System.Collections.Generic.List<Transform>();
        }
    }
}
