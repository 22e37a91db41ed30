/*
 * First garage step: it grants the scene-one tutorial reward if the user can still receive it, and
 * otherwise counts as done at once. Reason then checks the Fisher ship and premium status, so the
 * tutorial resumes at the first garage lesson not yet finished: UpgradeShip, BuyAbility,
 * PresentPremium or UpgradeShipDone.
 */
using TorriRex.Model.Config;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Scenarios;
using UnityClient.Network;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
	internal sealed class GetTutorialRewardState : TutorialStateBase
	{
		public GetTutorialRewardState()
		{
			stateID = StateID.GetTutorialReward;
			InitTransitions();
		}

		protected override void InitTransitions()
		{
			base.InitTransitions();
			AddTransition(Transition.OnAcceptTutorialReward,	StateID.UpgradeShip);
			AddTransition(Transition.OnUpgradeShip,				StateID.BuyAbility);
			AddTransition(Transition.OnBoughtAbility,			StateID.PresentPremium);
			AddTransition(Transition.OnPremiumPresented,		StateID.UpgradeShipDone);
		}

		private void GiveReward()
		{
			// Completion is tied to the reward callback OnReceiveReward, not to the dialog.
			Share.GarageScene.GiveReward(RewardReason.CompleteTutorialScene1, true, OnReceiveReward);
			BacklightWidget(Share.GarageScene.rewardPanel.Borders);
			var avatar = SetAvatar(AvatarPosition.OverLeft2, true, true, false);
			avatar.SetText(GetText(ScenarioTexts.RewardExplain));
		}

		private void OnReceiveReward()
		{
			isDone = true;
			SendFlurryTimedEvent(FlurryEventName.RunPressOk1, true);
		}

		public override void DoBeforeEntering()
		{
			// Hides the add-premium button before the base entering logic runs.
			GUIUtils.SetActive(false, Share.GarageScene.tutorialObjs.addPremiumButton);
			base.DoBeforeEntering();
			if (Share.Client.User.CanReceiveReward(RewardReason.CompleteTutorialScene1))
			{
				isDone = false;
				GiveReward();
			}
			else
			{
				//doesn't make sense, but if we receive reward in another scene, but don't show it, we will be in else-branch
				Debug.Log("user already receive reward, move for next state");
				isDone = true;
			}
		}

		public override Transition Reason()
		{
			if (isDone)
			{
				// Example: gun damage grade 1 and Cannonball level 0 give OnUpgradeShip, so the
				// next step is BuyAbility; grade 0 always gives OnAcceptTutorialReward.
				var ship = Share.Client.User.Ships[ShipId.Fisher];
				if (ship.GetGrade(ShipParameterType.GunDamage) > 0)
				{
					if (ship.Abilities.Level(AbilityId.Cannonball) > 0)
					{
						if (Share.Client.User.Premium)
							return Transition.OnPremiumPresented;

						return Transition.OnBoughtAbility;
					}
					return Transition.OnUpgradeShip;
				}
				return Transition.OnAcceptTutorialReward;
			}
			return Transition.NullTransition;
		}

		public override void DoBeforeLeaving()
		{
			base.DoBeforeLeaving();
		}
	}
}
