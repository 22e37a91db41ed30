/*
 * Last battle step: it shows the end text, and confirming it sets isDone and leads to
 * LoadUpgradeShipScene. Leaving unpauses the game and ends the scene, with tutorial progress set
 * to UpgradeShip and the garage as the next scene and state. It then stops the tutorial battle.
 */
using TorriRex.Model;
using TorriRex.Model.Config;
using UnityClient.GUI_Scripts.Scenarios;
using UnityClient.Managers;
using UnityClient.Network;

namespace UnityClient.Tutorial.States
{
	internal sealed class TutorialDoneState : TutorialStateBase
	{
		public TutorialDoneState()
		{
			stateID = StateID.TutorialDone;
			InitTransitions();
		}

		protected override void InitTransitions()
		{
			base.InitTransitions();
			AddTransition(Transition.TutorialDone, StateID.LoadUpgradeShipScene);
		}

		private void OnDone()
		{
			isDone = true;
			SendFlurryTimedEvent(FlurryEventName.RunDialogSeeHangar, false);
		}

		public override void DoBeforeEntering()
		{
			base.DoBeforeEntering();
			SetInGameAvatar(ScenarioTexts.EndTutorialText1, true, OnDone);
		}

		public override Transition Reason()
		{
			return isDone ? Transition.TutorialDone : Transition.NullTransition;
		}

		public override void DoBeforeLeaving()
		{
			base.DoBeforeLeaving();

			// Unpauses before the scene ends, so the game is not left paused.
			SetPause(false);
			
			EndScene(TorriRex.Model.TutorialState.UpgradeShip, GameScene.Garage, GameState.Garage);
			Share.Client.Battle.StopTutorial();
		}
	}
}
