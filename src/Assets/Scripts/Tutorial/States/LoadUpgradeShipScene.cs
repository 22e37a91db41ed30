/*
 * Sets up the scene-loading state to load the garage scene (mobile or desktop variant), and then
 * to fire OnUpgradeShipSceneLoad into GetTutorialReward. Leaving it sends the timed event for that
 * loading stage.
 */
using TorriRex.Model.Config;
using UnityClient.Managers;
using UnityClient.Network;

namespace UnityClient.Tutorial.States
{
	internal sealed class LoadUpgradeShipScene : LoadSceneState
	{
		public LoadUpgradeShipScene()
		{
			stateID = StateID.LoadUpgradeShipScene;
			InitTransitions();
		}

		protected override string loadingSceneName
		{
			// The mobile flag chooses which build's garage scene name is loaded.
			get { return GameSceneUtils.Name(GameScene.Garage, UnityClient.Managers.DevelopManager.IsMobile); }
		}

		protected override Transition transition
		{
			get { return Transition.OnUpgradeShipSceneLoad; }
		}

		protected override StateID nextState
		{
			get { return StateID.GetTutorialReward; }
		}

		public override void DoBeforeLeaving()
		{
			base.DoBeforeLeaving();
			SendFlurryTimedEvent(FlurryEventName.RunLoadingReward1, true);
		}
	}
}
