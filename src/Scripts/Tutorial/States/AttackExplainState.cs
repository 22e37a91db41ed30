/*
 * Shows the firing prompt, with separate mobile and PC text, and finishes when a tutorial target
 * dies, which leads to AttackEnemy1. Confirming the prompt stores TimeShootExplain, a static value
 * that AttackEnemy1State later reads for its statistics. The state offers no move or attack
 * targets.
 */
using System;
using System.Diagnostics;
using TorriRex.Extensions;
using UnityClient.Bots;
using UnityClient.Managers;
using UnityClient.Network;
using Unity.Localization;
using Stopwatch = System.Diagnostics.Stopwatch;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
    sealed class AttackExplainState : TutorialStateBase, ITargetableState
    {
        public AttackExplainState()
        {
            stateID = StateID.AttackExplain;
            InitTransitions();
        }

        protected override void InitTransitions()
        {
            base.InitTransitions();
            AddTransition(Transition.AttackChecked, StateID.AttackEnemy1);
        }

        private void OnConfirmAttack()
        {
            OnConfirmInGame();
            SendFlurryTimedEvent(FlurryEventName.RunOperationShooting, saveTime: true);
            // Static, so it outlives this state; AttackEnemy1State measures its targets-count
            // event from it.
            TimeShootExplain = DateTime.UtcNow;
        }

        private void OnTargetDeath()
        {
            // TimePassed measures from the last SaveTime: the one made on entering, or the later
            // one made by the confirm's timed event.
            isDone = true;
            FlurryStatManager.LogEvent(FlurryEventName.RunTargetWin,
                FlurryUtils.KillParams(TimePassed(), Share.CurrentBattle.CountShots, Share.CurrentBattle.Me.Hp));
        }

        public static DateTime TimeShootExplain;

        void OnFirstBulletHit(bool success)
        {
            FlurryStatManager.LogEvent(FlurryEventName.RunShot, FlurryUtils.DurableParamsWithFlag(DateTime.UtcNow - TimeShootExplain, success));
        }

        public override void DoBeforeEntering()
        {
            base.DoBeforeEntering();
            var textId = DevelopManager.IsMobile ? ScenarioTexts.Fire2Mobile : ScenarioTexts.Fire2;
            var avatar = SetInGameAvatar(textId, false, OnConfirmAttack);
            if (!DevelopManager.IsMobile)
            {
                avatar.EnableLMBImage();
            }
            // Together these let an attack input confirm the dialog, without the left mouse button
            // being blocked on confirm.
            avatar.ConfirmButton.BlockLmbOnConfirm = false;
            avatar.ConfirmButton.ConfirmOnAttack = true;
            // TutorialTarget.onDeath is static; DoBeforeLeaving removes this handler so that later
            // target deaths do not affect this state.
            TutorialTarget.onDeath += OnTargetDeath;
            SaveTime();
        }

        public override Transition Reason()
        {
            // Transitions on the first check after a kill, with no death delay, unlike the enemy
            // states.
            return isDone ? Transition.AttackChecked : Transition.NullTransition;
        }

        public override void DoBeforeLeaving()
        {
            base.DoBeforeLeaving();
            TutorialTarget.onDeath -= OnTargetDeath;
        }

        public bool GetMoveTargetPos(out Vector3 pos)
        {
            pos = Vector3.zero;
            return false;
        }

        public Transform GetMoveTarget()
        {
            return null;
        }

        public System.Collections.Generic.List<Transform> GetTargets()
        {
            return new System.Collections.Generic.List<Transform>();
        }
    }
}
