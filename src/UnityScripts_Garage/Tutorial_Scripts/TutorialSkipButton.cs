/*
 * Skips the tutorial ahead by one stage per click. Before UpgradeShip, it completes the stage up
 * to UpgradeShip and starts that part. Before Complete, it ends the tutorial and grants two
 * rewards. At Complete, it does nothing.
 */
using TorriRex.Model;
using TorriRex.Model.Config;
using UnityClient.Managers;
using UnityClient.Tutorial;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
	public class TutorialSkipButton : MonoBehaviour
	{
		void OnClick()
		{
			Debug.Log("state: " + Share.Client.User.TutorialStage);
			// Stages are compared by order, so any earlier stage jumps straight to UpgradeShip.
			if (Share.Client.User.TutorialStage < TutorialState.UpgradeShip)
			{
				Share.Client.Garage.CompleteTutorialStage(TutorialState.UpgradeShip);
				TutorialFSM.StartUpgradeShip();
			}
			else if (Share.Client.User.TutorialStage < TutorialState.Complete)
			{
				Share.Client.Garage.CompleteTutorialStage(TutorialState.Complete);
				TutorialFSM.EndTutorial();
				Share.GarageScene.GiveReward(RewardReason.CompleteTutorialScene2, true);
				Share.GarageScene.GiveReward(RewardReason.TutorialPresentPremium, false);
			}
		}
	}
}
