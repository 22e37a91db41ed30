/*
 * Drives the boss fight with a hand-stepped iterator: events call MoveNext, not Unity's coroutine
 * runner. The first confirm of the intro dialog runs the first step, which shows the ability hint,
 * points at the ability icon and lets the cannonball ability confirm the dialog. The next confirm
 * unpauses the game and hooks the boss's ability damage. The first ability hit then runs the final
 * step, which changes the text and removes the hooks. The boss's death sets isDone, and Reason
 * waits one more second before going to ExamDone.
 */
using System.Collections;
using System.Collections.Generic;
using TorriRex.Extensions;
using UnityClient.Effects.Abilities;
using UnityClient.Managers;
using UnityClient.Network;
using Unity.Localization;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
    sealed class BossFightState : TutorialStateBase, ITargetableState
    {
        /// <summary>
        /// Created fresh in DoBeforeEntering; each MoveNext runs OnConfirm up to its next yield.
        /// </summary>
        private IEnumerator ienumerator;

        public BossFightState()
        {
            stateID = StateID.BossFight;
            InitTransitions();
        }

        protected override void InitTransitions()
        {
            base.InitTransitions();
            AddTransition(Transition.BossDie, StateID.ExamDone);
        }

        float dieTime;

        IEnumerator OnConfirm()
        {
            var textId = DevelopManager.IsMobile ? ScenarioTexts.FightBossOnMobile : ScenarioTexts.FightBossOnPc;
            var avatar = GetAvatar();
            avatar.SetText(GetText(textId));
            SceneManager().PointAtAbilityIcon(true);
            SceneManager().SetCanUseAbility(true);
            avatar.ConfirmButton.AbilityId = TorriRex.Model.Config.AbilityId.Cannonball;
            SendFlurryTimedEvent(FlurryEventName.RunDialogPiranhaArmor, true);
            // Stops here until the next confirm press; the confirm action is still the lambda set
            // in DoBeforeEntering.
            yield return null;
            OnConfirmInGame();
            // The last step runs on the first ability damage to the boss, not on a button press.
            SceneManager().Boss().onAbilityDamage = () => { ienumerator.MoveNext(); };
            SendFlurryTimedEvent(FlurryEventName.RunDialogUseCannonball, true);
            Cannonball.OnBurstAction = OnCannonballBurst;
            yield return null;
            textId = DevelopManager.IsMobile ? ScenarioTexts.HowMoch2Mobile : ScenarioTexts.HowMuch2;
            avatar.SetText(GetText(textId));
            SceneManager().PointAtAbilityIcon(false);
            // After this the iterator is finished; further confirm presses call MoveNext, which
            // just returns false.
            SceneManager().Boss().onAbilityDamage = null;
        }

        void OnCannonballBurst(bool success, StatManager.AbilityUseWay useWay)
        {
            FlurryStatManager.LogEvent(FlurryEventName.ShootIntoEnemy4Piranha,
                FlurryUtils.ShootPiranhaParams(TimePassed(), success, useWay));
            // Restarts the timer, so each burst reports the time since the previous burst or the
            // previous saved point.
            SaveTime();
        }

        void OnDeath()
        {
            isDone = true;
            dieTime = Time.time;
            FlurryStatManager.LogEvent(FlurryEventName.KillEnemy4Piranha,
                FlurryUtils.KillPiranhaParams(TimePassed(), Share.CurrentBattle.CountShots, Cannonball.Counter,
                    Share.CurrentBattle.Me.Hp, Share.CurrentBattle.Me.Mp));
        }

        public override void DoBeforeEntering()
        {
            base.DoBeforeEntering();
            // Assignment replaces any previous death handler; DoBeforeLeaving clears it again.
            SceneManager().boss.GetComponent<TutorialBoss>().onDie = OnDeath;
            ienumerator = OnConfirm();
            SetInGameAvatar(ScenarioTexts.BossFightText, true, () => { ienumerator.MoveNext(); });
        }

        public override Transition Reason()
        {
            return IsDone(isDone, dieTime) ? Transition.BossDie : Transition.NullTransition;
        }

        public override void DoBeforeLeaving()
        {
            base.DoBeforeLeaving();
            // Unity's bool conversion is false for a destroyed object, so the handler is only
            // cleared when the boss still exists.
            if (SceneManager().boss)
            {
                SceneManager().boss.GetComponent<TutorialBoss>().onDie = null;
            }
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

        public List<Transform> GetTargets()
        {
            // The boss stays the only attack target until it dies.
            return isDone ? new List<Transform>() : new List<Transform> { SceneManager().boss.transform };
        }
    }
}
