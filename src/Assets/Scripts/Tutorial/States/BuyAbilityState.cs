/*
 * Walks the player through buying the Cannonball ability in the garage, as a chain of UI events.
 * The chain runs from the highlighted upgrade button, to the upgrade ship panel opening, to the
 * ability buy panel opening, to the purchase, and then to a final confirm. Each handler subscribes
 * the next one, and DoBeforeLeaving unsubscribes all three garage events. Once done, Reason sends
 * premium users straight to UpgradeShipDone and everyone else to PresentPremium.
 */
using UnityClient.GUI_Scripts.Animation;
using TorriRex.Model.Config;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Scenarios;
using UnityClient.Managers;
using UnityClient.Network;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
	internal sealed class BuyAbilityState : TutorialStateBase
	{
		public BuyAbilityState()
		{
			stateID = StateID.BuyAbility;
			InitTransitions();
		}

		/// <summary>
		/// First stage, used when the upgrade panel is closed: it highlights the open button and
		/// waits for the panel's OnEnableEvent.
		/// </summary>
		private void FocusOnUpgradeButton()
		{
			var avatar = SetAvatar(AvatarPosition.OverLeft2, true, false, false);
			avatar.SetText(GetText(ScenarioTexts.WhereIsShipInfoButton), true);
			var button = Share.GarageScene.tutorialObjs.openUpgradeShipButtonSprite;
			BacklightWidget(button, true, 0, 8);
			Share.GarageScene.upgradeShipPanel.OnEnableEvent += ExplainBuyingAbility;
		}

		private void ExplainBuyingAbility()
		{
			var avatar = SetAvatar(AvatarPosition.OverLeft2, true, false, false);
			avatar.SetText(GetText(ScenarioTexts.WhereIsBuyAbilityButton));
			// If no Cannonball button object is found, the animation and highlight are skipped,
			// but the buy panel hook is still added.
			var icon = Share.GarageScene.upgradeShipPanel.GetAbilityButtonObj(AbilityId.Cannonball);
			if (icon != null)
			{
				var tree = icon.GetComponent<UnityClient.GUI_Scripts.UpgradeShip.AbilityTreeElement>();
				tree.StartAnimation();
				BacklightWidget(tree.Icon);
			}
			Share.GarageScene.abilityBuyPanel.onEnable += OnEnableBuyPanel;
		}

		private void OnEnableBuyPanel()
		{
			var avatar = SetAvatar(AvatarPosition.OverLeft3, true, false, false);
			avatar.SetText(GetText(ScenarioTexts.HowToBuyAbility));
			BacklightWidget(Share.GarageScene.tutorialObjs.buyAbilityPanelSprite, false, 0f, 0f);
			GUIUtils.SetActive(true, Share.GarageScene.tutorialObjs.buyAbilityButtonShine);
			Share.GarageScene.tutorialObjs.buyAbilityButtonShine.StartAnimation();
			// With the close button disabled, the buy panel can only be left by buying.
			Share.GarageScene.abilityBuyPanel.DisableCloseButton();
			Share.GarageScene.abilityBuyPanel.onBuyAbility += OnBuyAbility;
			SendFlurryTimedEvent(FlurryEventName.RunPressCannonball, true);
		}
		
		private void OnBuyAbility()
		{
			var avatar = SetAvatar(AvatarPosition.Left, false, true, true);
			avatar.SetText(GetText(ScenarioTexts.AfterBuyAbility), true);
			// The final confirm calls OnDone, which sets isDone.
			avatar.SetConfirmAction(OnDone);
			SendFlurryTimedEvent(FlurryEventName.RunPressBuyCannonball, true);
		}

		protected override void InitTransitions()
		{
			base.InitTransitions();
			AddTransition(Transition.OnBoughtAbility,	StateID.PresentPremium);
			AddTransition(Transition.OnPremiumPresented, StateID.UpgradeShipDone);
		}

		private void OnDone()
		{
			isDone = true;
			SendFlurryTimedEvent(FlurryEventName.RunDialogReadyForStrong, false);
		}

		public override void DoBeforeEntering()
		{
			base.DoBeforeEntering();
			// If the panel is already shown, the first stage is skipped and the ability
			// explanation starts at once.
			if (Share.GarageScene.upgradeShipPanel.gameObject.activeSelf)
				ExplainBuyingAbility();
			else
				FocusOnUpgradeButton();
		}

		public override Transition Reason()
		{
			if (isDone)
			{
				// Users who already have premium skip the premium presentation.
				if (Share.Client.User.Premium)
					return Transition.OnPremiumPresented;

				return Transition.OnBoughtAbility;
			}
			return Transition.NullTransition;
		}

		public override void DoBeforeLeaving()
		{
			base.DoBeforeLeaving();
			// Removing a handler that was never added leaves a C# delegate unchanged, so all three
			// removals are made whatever stage was reached.
			Share.GarageScene.upgradeShipPanel.OnEnableEvent -= ExplainBuyingAbility;
			Share.GarageScene.abilityBuyPanel.onEnable -= OnEnableBuyPanel;
			Share.GarageScene.abilityBuyPanel.onBuyAbility -= OnBuyAbility;
		}
	}
}
