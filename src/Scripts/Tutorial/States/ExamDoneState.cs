/*
 * Shows the text after the boss fight and, once it is confirmed, goes to
 * LoadTutorialCompleteScene. Leaving the state closes the tutorial: it unpauses, marks the
 * tutorial stage as complete, schedules the garage scene and stops the tutorial battle.
 */
using TorriRex.Extensions;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
    sealed class ExamDoneState : TutorialStateBase
    {
        public ExamDoneState()
        {
            stateID = StateID.ExamDone;
            InitTransitions();
        }

        protected override void InitTransitions()
        {
            base.InitTransitions();
            AddTransition(Transition.ExamDone, StateID.LoadTutorialCompleteScene);
        }

        public override void DoBeforeEntering()
        {
            base.DoBeforeEntering();
            SetInGameAvatar(ScenarioTexts.AfterBossFightText, true, () => { isDone = true; });
        }

        public override Transition Reason()
        {
            return isDone ? Transition.ExamDone : Transition.NullTransition;
        }

        public override void DoBeforeLeaving()
        {
            base.DoBeforeLeaving();
            // SetInGameAvatar paused the scene and the confirm lambda never unpauses it, so this
            // must run before the scene change.
            SetPause(false);
            EndScene(TorriRex.Model.TutorialState.Complete, TorriRex.Model.Config.GameScene.Garage, GameState.Garage);
            Share.Client.Battle.StopTutorial();
        }
    }
}
