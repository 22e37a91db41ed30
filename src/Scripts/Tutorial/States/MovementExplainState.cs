/*
 * The first in-scene step: it prompts the player to move, lets movement confirm the dialog and
 * blocks boosting. It also logs analytics for the first move, the first clash and the first hit,
 * all measured from the scene start. Reaching the first invisible wall leads to AttackExplain. If
 * a tutorial target dies first, the state skips straight to AttackEnemy1. The first entry of
 * moveTargets is the move target.
 */
using TorriRex.Extensions;
using UnityClient.Weapons;
using UnityClient.Bots;
using UnityClient.GUI_Scripts;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using Unity.Localization;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
    sealed class MovementExplainState : TutorialStateBase, ITargetableState
    {
        /// <summary>
        /// Set on a tutorial target's death, not on mere damage.
        /// </summary>
        private bool isTargetDamaged;

        public MovementExplainState()
        {
            stateID = StateID.MovementExplain;
            InitTransitions();
        }

        protected override void InitTransitions()
        {
            base.InitTransitions();
            AddTransition(Transition.MovementChecked, StateID.AttackExplain);
            AddTransition(Transition.AttackChecked, StateID.AttackEnemy1);
        }

        private void OnConfirmMoving()
        {
            OnConfirmInGame();
            SendFlurryTimedEvent(FlurryEventName.RunDialogOperationMoving, saveTime: false);
        }

        private void OnDeath()
        {
            isTargetDamaged = true;
        }

        void OnMove()
        {
            FlurryStatManager.LogEvent(FlurryEventName.RunMoveTowards, 
                FlurryUtils.TimedParams(SceneTimePassed()));
            // Removes itself, so RunMoveTowards is logged only for the first move.
            CurrentPlayerController.Instance.RemoveOnMoveAction(OnMove);
        }

        void OnClash()
        {
            FlurryStatManager.LogEvent(FlurryEventName.RunCrash,
                FlurryUtils.DistancedParams(SceneTimePassed(), CurrentPlayerController.Instance.DistancePassed()));
            // Stops distance tracking and unsubscribes, so only the first clash is logged, with
            // the distance covered up to it.
            CurrentPlayerController.Instance.SetCalcDistance(false);
            CurrentPlayerController.Instance.OnClash -= OnClash;
        }

        void OnFirstHit(bool success)
        {
            FlurryStatManager.LogEvent(FlurryEventName.ShootIntoEnemy1, FlurryUtils.DurableParamsWithFlag(SceneTimePassed(), success));
        }

        public override void DoBeforeEntering()
        {
            base.DoBeforeEntering();
            isTargetDamaged = false;
            var textId = DevelopManager.IsMobile ? ScenarioTexts.TryMove2Mobile : ScenarioTexts.TryMove2;
            var avatar = SetInGameAvatar(textId, false, OnConfirmMoving);
            if (!DevelopManager.IsMobile)
            {
                avatar.EnableWASDKeysImage();
            }
            avatar.ConfirmButton.ConfirmOnMovement = true;
            // An anonymous lambda cannot be removed with -=, so DoBeforeLeaving clears the event
            // by assigning null, which also drops any other subscribers.
            InvisibleWall.onEnterWall1 += () => { isDone = true; };
            TutorialTarget.onDeath += OnDeath;
            Share.CurrentBattle.Me.ForceBoostBlocked = true;
            CurrentPlayerController.Instance.AddOnMoveAction(OnMove);
            CurrentPlayerController.Instance.SetCalcDistance(true);
            SaveTime();
            // Assigned, not added, so it replaces any earlier hit handler.
            BulletController.OnHitAction = OnFirstHit;
            CurrentPlayerController.Instance.OnClash += OnClash;
        }

        public override Transition Reason()
        {
            // A target kill takes priority over reaching the wall, so in that case the attack
            // explanation is skipped.
            return isTargetDamaged
                ? Transition.AttackChecked
                : isDone
                    ? Transition.MovementChecked
                    : Transition.NullTransition;
        }

        public override void DoBeforeLeaving()
        {
            base.DoBeforeLeaving();
            InvisibleWall.onEnterWall1 = null;
            TutorialTarget.onDeath -= OnDeath;
        }

        public bool GetMoveTargetPos(out Vector3 pos)
        {
            // moveTargets must have at least one element, or indexing throws.
            pos = SceneManager().moveTargets[0].transform.position;
            return true;
        }

        public Transform GetMoveTarget()
        {
            return SceneManager().moveTargets[0].transform;
        }

        public System.Collections.Generic.List<Transform> GetTargets()
        {
            return new System.Collections.Generic.List<Transform>();
        }
    }
}
