/*
 * Presents premium in the garage as a two-part dialog. The first part closes the upgrade panel.
 * Its confirm grants the premium tutorial reward, shows the second text and highlights the premium
 * widget. The second confirm sets isDone, which leads to UpgradeShipDone. The premium shine is
 * started only off mobile and is stopped on leave under the same check.
 */
using TorriRex.Model.Config;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Scenarios;
using UnityClient.Managers;
using UnityClient.Network;

namespace UnityClient.Tutorial.States
{
	internal sealed class PresentPremiumState : TutorialStateBase
	{
		public PresentPremiumState()
		{
			stateID = StateID.PresentPremium;
			InitTransitions();
		}

		protected override void InitTransitions()
		{
			base.InitTransitions();
			AddTransition(Transition.OnPremiumPresented, StateID.UpgradeShipDone);
		}
		private void PresentPremium()
		{
			Share.GarageScene.upgradeShipPanel.Close();

			var scenarioAvatar = SetAvatar(AvatarPosition.Left, true, true, true);
			scenarioAvatar.SetText(GetText(ScenarioTexts.PresentPremium1), true);
			scenarioAvatar.SetConfirmAction(OnConfirm);
			SendFlurryTimedEvent(FlurryEventName.RunDialogReward, true);
		}

		private void OnConfirm()
		{
			var scenarioAvatar = GetAvatar(true);
			scenarioAvatar.SetText(GetText(ScenarioTexts.PresentPremium2), true);
			// The reward is given with no callback; completion depends on the second confirm, not
			// on the reward.
			Share.GarageScene.GiveReward(RewardReason.TutorialPresentPremium, false, null);

			BacklightWidget(Share.GarageScene.tutorialObjs.premiumWidget);
			if (!DevelopManager.IsMobile)
			{
				GUIUtils.SetActive(true, Share.GarageScene.tutorialObjs.premiumShine);
				Share.GarageScene.tutorialObjs.premiumShine.StartAnimation();
			}

			// Replaces the confirm action, so the next press finishes the step instead of running
			// OnConfirm again.
			scenarioAvatar.SetConfirmAction(() => { isDone = true; });
			SendFlurryTimedEvent(FlurryEventName.RunDialogGetPremium24h, true);
		}

		public override void DoBeforeEntering()
		{
			base.DoBeforeEntering();
			PresentPremium();
		}

		public override Transition Reason()
		{
			return isDone ? Transition.OnPremiumPresented : Transition.NullTransition;
		}

		public override void DoBeforeLeaving()
		{
			if (!DevelopManager.IsMobile)
				Share.GarageScene.tutorialObjs.premiumShine.StopAnimation();
			base.DoBeforeLeaving();
		}
	}
}
