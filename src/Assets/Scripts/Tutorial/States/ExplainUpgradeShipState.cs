/*
 * Guides the player through the upgrade ship panel in three stages. It highlights the open button,
 * then explains money when the panel opens, then explains the gun parameters and waits for a click
 * on the gun damage upgrade, which leads to BuyAbility. During the money stage the backlighter
 * follows user clicks and the confirm collider is off. OnConfirmMoney then logs whether the player
 * pressed inside or outside the highlight, and the time spent. DoBeforeLeaving unhooks the panel
 * and button callbacks and stops the damage button shine.
 */
using UnityClient.GUI_Scripts.Animation;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Scenarios;
using UnityClient.Managers;
using UnityClient.Network;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
	internal sealed class ExplainUpgradeShipState : TutorialStateBase
	{
		private int _countClickIn;
		private int _countClickOut;

		public ExplainUpgradeShipState()
		{
			stateID = StateID.UpgradeShip;
			InitTransitions();
		}

		private void FocusOnUpgradeButton()
		{
			var avatar = SetAvatar(AvatarPosition.OverLeft2, true, false, false);
			avatar.SetText(GetText(ScenarioTexts.WhereIsShipInfoButton));
			var button = Share.GarageScene.tutorialObjs.openUpgradeShipButtonSprite;
			BacklightWidget(button, true, 0, 8);
			// The button shine is used only off mobile, and OnOpenUpgradeShipPanel stops it under
			// the same check.
			if (!DevelopManager.IsMobile)
			{
				GUIUtils.SetActive(true, Share.GarageScene.tutorialObjs.upgradeShipButtonShine);
				Share.GarageScene.tutorialObjs.upgradeShipButtonShine.StartAnimation();
			}
			Share.GarageScene.upgradeShipPanel.OnEnableEvent += OnOpenUpgradeShipPanel;
		}

		private void OnOpenUpgradeShipPanel()
		{
			if (!DevelopManager.IsMobile)
				Share.GarageScene.tutorialObjs.upgradeShipButtonShine.StopAnimation();
			var confirm = GetAvatar(true);
			confirm.SetText(GetText(ScenarioTexts.PlayersMoneyDescription), true);
			confirm.SetConfirmAction(OnConfirmMoney);
			BacklightWidget(Share.GarageScene.tutorialObjs.moneysBack);
			SendFlurryTimedEvent(FlurryEventName.RunPressImprove, true);
			var backLighter = GetBacklighter(true);
			// The backlighter tracks the player's clicks here, so OnConfirmMoney can read where
			// they pressed.
			backLighter.FollowUserClick(true);
			// The confirm collider stays off during money explanation and is turned back on in
			// OnConfirmMoney.
			confirm.SetActiveConfirmCollider(false);
		}
		
		private void OnConfirmMoney()
		{
			var confirm = GetAvatar(true);
			confirm.SetText(GetText(ScenarioTexts.ShipInfoRightDescription));
			confirm.DisableConfirmButton();
			BacklightWidget(Share.GarageScene.tutorialObjs.GunParameterWidget, false, 0f, 0f);
			Share.GarageScene.tutorialObjs.upgradeGunDamageButton.OnClickCallback += OnUpgradeDamage;
			Share.GarageScene.tutorialObjs.upgradeGunDamageButtonShine.StartAnimation();

			var backLighter = GetBacklighter(true);
			// Pressing inside wins: 1 if pressed inside, 2 if pressed only outside, 3 if neither.
			var visitFlag = backLighter.IsPressedIn() ? 1 : backLighter.IsPressedOut() ? 2 : 3;
			FlurryStatManager.LogEvent(FlurryEventName.ResourcesTutorial, FlurryUtils.AreaParams(TimePassed(), visitFlag));
			// Called after TimePassed was read for the log above.
			SaveTime();

			confirm.SetActiveConfirmCollider(true);
			// Click tracking ends once the money stage is logged.
			GetBacklighter(true).FollowUserClick(false);
		}

		private void OnUpgradeDamage()
		{
			// The damage upgrade click alone completes the step; Reason then returns
			// OnUpgradeShip.
			isDone = true;
			SendFlurryTimedEvent(FlurryEventName.RunPressPlusGun, true);
		}

		protected override void InitTransitions()
		{
			base.InitTransitions();
			AddTransition(Transition.OnUpgradeShip, StateID.BuyAbility);
		}
		
		public override void DoBeforeEntering()
		{
			base.DoBeforeEntering();
			FocusOnUpgradeButton();
		}

		public override Transition Reason()
		{
			return isDone ? Transition.OnUpgradeShip : Transition.NullTransition;
		}

		public override void DoBeforeLeaving()
		{
			base.DoBeforeLeaving();
			Share.GarageScene.upgradeShipPanel.OnEnableEvent -= OnOpenUpgradeShipPanel;
			Share.GarageScene.tutorialObjs.upgradeGunDamageButton.OnClickCallback -= OnUpgradeDamage;
			Share.GarageScene.tutorialObjs.upgradeGunDamageButtonShine.StopAnimation();
		}
	}
}
