/*
 * Runs the tutorial step with the first enemy helicopter, in three stages. Entering the state
 * shows an attack prompt and waits for the second invisible wall. Reaching the wall shows two
 * paused dialogs, chained through the avatar's confirm action: OnEnterWall, then OnConfirm, then
 * ActivateEnemy. ActivateEnemy starts the helicopter's attack and hooks its death to OnDeath,
 * which ends the step. The ITargetableState methods follow the same stages: before activation the
 * helicopter is a move target, while active it is the one attack target, and after its death it is
 * neither.
 */
using System;
using TorriRex.Extensions;
using UnityClient.Bots;
using UnityClient.Managers;
using UnityClient.Network;
using Unity.Localization;
using UnityClient.Utility;
using Stopwatch = System.Diagnostics.Stopwatch;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
    sealed class AttackEnemy1State : TutorialStateBase, ITargetableState
    {
        public AttackEnemy1State()
        {
            stateID = StateID.AttackEnemy1;
            InitTransitions();
        }

        protected override void InitTransitions()
        {
            base.InitTransitions();
            AddTransition(Transition.HealExplainRequired, StateID.HealBonusExplain);
        }

		/// <summary>
		/// Time.time at the helicopter's death; IsDone holds the transition until
		/// completeDelayByDeath seconds after it.
		/// </summary>
		float dieTime;
        /// <summary>
        /// False until ActivateEnemy runs; this flag switches the helicopter from move target to
        /// attack target.
        /// </summary>
        bool isActiveEnemy;

        private void OnEnterWall()
        {
            // Unsubscribing first means the wall dialogs start only once per entry, even if the
            // wall event fires again.
            InvisibleWall.onEnterWall2 -= OnEnterWall;
            SceneManager().ActivateEnemy1();
            var avatar = SetAvatar(AvatarPosition.Left, false, false, false);
            avatar.DisableImage();
            // SetInGameAvatar already pauses, and the game stays paused through this dialog and
            // the next, because OnConfirm only swaps the text; ActivateEnemy is what unpauses,
            // through OnConfirmInGame.
            SetInGameAvatar(ScenarioTexts.AfterKillTarget, true, OnConfirm);
            SetPause(true);
            // Measures time from the moment AttackExplainState stored TimeShootExplain, so that
            // state must have been confirmed first.
            FlurryStatManager.LogEvent(FlurryEventName.TargetsCount, 
                FlurryUtils.TargetsCountParams(DateTime.UtcNow - AttackExplainState.TimeShootExplain, Share.CurrentBattle.CountShots, TutorialTarget.TargetsDie));
            SendFlurryTimedEvent(FlurryEventName.RunDialogFlyFurther, saveTime: true);
        }

        /// <summary>
        /// _confirmTime and _countShots are snapshots taken at the second dialog, so OnDeath
        /// reports only the fight; e.g. 12 shots at confirm and 20 at death reports 8.
        /// </summary>
        float _confirmTime;
        int _countShots;

        private void OnConfirm()
        {
            var avatar = GetAvatar();
            avatar.SetText(GetText(ScenarioTexts.AttentionAtEnemy), true);
            // Rewires the same confirm button so that its next press runs ActivateEnemy.
            avatar.SetConfirmAction(ActivateEnemy);
            SendFlurryTimedEvent(FlurryEventName.RunDialogFine, saveTime: true);
            _confirmTime = Time.time;
            _countShots = Share.CurrentBattle.CountShots;
        }

        private void ActivateEnemy()
        {
            LogDebug("start activate enemy");
            OnConfirmInGame();
            SceneManager().Enemy1Attack();
            // Assignment replaces any death handler the helicopter already had.
            SceneManager().GetHelicopter(TutorialHelicopter1.TutorialHelicopterType.Helicopter1).onDeath = OnDeath;
            isActiveEnemy = true;
            SendFlurryTimedEvent(FlurryEventName.RunDialogAttack, true);
            LogDebug("end activate enemy");
        }

        private void OnDeath()
        {
            LogDebug("start death state");
            isDone = true;
            dieTime = Time.time;
            SceneManager().HealBonusEmerge();
            FlurryStatManager.LogEvent(FlurryEventName.KillEnemy1,
                FlurryUtils.KillParams(TimeSpan.FromSeconds(Time.time - _confirmTime), Share.CurrentBattle.CountShots - _countShots, Share.CurrentBattle.Me.Hp));
            SaveTime();
            LogDebug("end death state");
        }

        public override void DoBeforeEntering()
        {
            base.DoBeforeEntering();
            SetInGameAvatar(ScenarioTexts.AttackTraining, true);
            InvisibleWall.onEnterWall2 += OnEnterWall;
            isActiveEnemy = false;
            SaveTime();
        }

        public override Transition Reason()
        {
            // Moves on to the heal explanation once the helicopter is dead and one more second has
            // passed.
            return IsDone(isDone, dieTime)
                ? Transition.HealExplainRequired
                : Transition.NullTransition;
        }

        public bool GetMoveTargetPos(out Vector3 pos)
        {
            // Gives no move target once the enemy is active or dead; before that the player is
            // steered toward the helicopter.
            if (isActiveEnemy || isDone)
            {
                pos = Vector3.zero;
                return false;
            }
            pos = SceneManager().GetHelicopter(TutorialHelicopter1.TutorialHelicopterType.Helicopter1).transform.position;
            return true;
        }

        public Transform GetMoveTarget()
        {
            return isActiveEnemy || isDone 
                ? null
                : SceneManager().GetHelicopter(TutorialHelicopter1.TutorialHelicopterType.Helicopter1).transform;
        }

        public System.Collections.Generic.List<Transform> GetTargets()
        {
            // Returns the helicopter as a target only while it is active and alive, otherwise an
            // empty list.
            return !isActiveEnemy || isDone
                ? new System.Collections.Generic.List<Transform>()
                : new System.Collections.Generic.List<Transform>
                    { SceneManager().GetHelicopter(TutorialHelicopter1.TutorialHelicopterType.Helicopter1).transform };
        }
    }
}
