/*
 * Waits for the "TutorialScene" scene to become active, then goes to MovementExplain. Entering
 * saves the timer. Leaving logs how long loading took and records the scene start time that
 * SceneTimePassed later measures from.
 */
using TorriRex.Common;
using TorriRex.Extensions;
using UnityClient.Network;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityClient.Tutorial.States
{
    sealed class LoadTutorialScene : LoadSceneState
    {
        public LoadTutorialScene()
        {
            stateID = StateID.LoadTutorial1Scene;
            // Safe to call here because the overridden properties return constants.
            InitTransitions();
        }

        protected override string loadingSceneName
        {
            get { return "TutorialScene"; }
        }

        protected override Transition transition
        {
            get { return Transition.TutorialMapLoaded; }
        }

        protected override StateID nextState
        {
            get { return StateID.MovementExplain; }
        }

        public override void DoBeforeEntering()
        {
            base.DoBeforeEntering();
            SaveTime();
        }

        public override void DoBeforeLeaving()
        {
            base.DoBeforeLeaving();
            SendFlurryTimedEvent(FlurryEventName.RunAdventureLoading, saveTime: true);
            // Sets the static scene start that MovementExplainState's analytics measure from.
            SaveStartSceneTime();
        }
    }
}
