/*
 * A single ability icon in the upgrade tree: Set binds it to an ability and level from the ship
 * template, and SetState switches its colouring, level background and shine to match ownership.
 * The shine starts only on a transition into Available, and Update stops it once the state moves
 * away; disabling resets the state to Disable, so a later Available starts the shine again. Clicks
 * open the buy panel for this ship, ability and level.
 */
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.Animation;
using UnityClient.Managers;
using UnityClient.Utility;
using TMPro;
using UnityEngine;

namespace UnityClient.GUI_Scripts.UpgradeShip
{
	public class AbilityTreeElement : MonoBehaviour {
		#region variables

		[SerializeField] private GameObject blackout;
		[SerializeField] private GameObject contourUnpressed;
		[SerializeField] private GameObject contourPressed;
		[SerializeField] private TextMeshPro _tooltipLabel;
		[SerializeField] private GameObject abilityLevelBG;
		[SerializeField] private GameObject maxAbilityLevelBG;
		[SerializeField] private TextMeshPro _abilityLevelValue;
		[SerializeField] private ShineAnimation shineAnimation;
		[SerializeField] private UISprite icon;
		[SerializeField] private TextMeshPro _debugLabel;

		private AbilitiesTreePanel _abilitiesPanel;
		private AbilityState _currentState = AbilityState.Disable;
		#endregion

		#region parameters
		public enum AbilityState {
			NotOwnedShip,
			Disable,
			Bought,
			Available,
			Unavailable,
			BoughtUnavailable
		}

		internal AbilityId AbilityId { get; private set; }

		internal int Lvl { get; private set; }

		public int MaxAbilityLevel { get; private set; }

		internal UISprite Icon { get { return icon; } }

		#endregion

		#region MonoBehaviour
		private void Start() {
			SetContour(false);
			GUIUtils.SetActive(false, _debugLabel);
		}

		private void Update() {
			if (_currentState != AbilityState.Available && shineAnimation.IsEnabled()) {
				shineAnimation.StopAnimation();
			}
		}

		/// <summary>
		/// The contour is reset one frame after enabling, through a coroutine that yields once
		/// first.
		/// </summary>
		private void OnEnable() {
			StartCoroutine(SetContourRoutine(false));
		}

		/// <summary>
		/// Both contours show while disabled; re-enabling later switches back to the unpressed one
		/// only.
		/// </summary>
		private void OnDisable() {
			_currentState = AbilityState.Disable;
			GUIUtils.SetActive(true, contourPressed, contourUnpressed);
		}
		#endregion

		#region contour
		private System.Collections.IEnumerator SetContourRoutine(bool state) {
			yield return null;
			SetContour(state);
		}

		private void SetContour(bool state) {
			NGUITools.SetActive(contourPressed, state);
			NGUITools.SetActive(contourUnpressed, !state);
		}
		#endregion

		#region event handlers
		private void OnClick() {
			Share.GarageScene.abilityBuyPanel.SetAndOpen(Share.GarageScene.Gui.ShipPanel.ShipId, AbilityId, Lvl);
		}

		private void OnPress(bool state) {
			SetContour(state);
		}

		private void OnHover(bool state) {
			GUIUtils.SetActive(state, _tooltipLabel);
		}
		#endregion

		public void Set(AbilitiesTreePanel panel, ShipTemplate template, AbilityId abilityId, int lvl) {
			_abilitiesPanel = panel;
			icon.spriteName = UnityConfigs.SpriteNames.GetAbilitySpriteName(abilityId);
			AbilityId = abilityId;
			Lvl = lvl;
			var ability = template.Abilities.GetAbility(abilityId);
			MaxAbilityLevel = ability.MaxLevel();
			_tooltipLabel.text = ArenaUtils.Name(AbilityConfig.Get(AbilityId));
			UpdateAbilityLevel();
		}

		/// <summary>
		/// Only the Bought state shows the max-level background; Set calls this before any
		/// SetState, so it reflects the previous state until SetState runs.
		/// </summary>
		public void UpdateAbilityLevel() {
			GUIUtils.SetActive(true, _abilityLevelValue);
			_abilityLevelValue.text = Lvl.ToString();
			bool maxAbilityLevel = _currentState == AbilityState.Bought;
			GUIUtils.SetActive(maxAbilityLevel, maxAbilityLevelBG);
			GUIUtils.SetActive(!maxAbilityLevel, abilityLevelBG);
		}

		/// <summary>
		/// The check uses the state before assignment, so repeated Available calls do not restart
		/// the shine or the sound.
		/// </summary>
		public void SetState(AbilityState state) {
			if (_currentState != AbilityState.Available && 
				state == AbilityState.Available) {
				StartAnimation();
			}
			_currentState = state;
			// Available, Bought and NotOwnedShip are drawn in colour; the other states are greyed.
			var colored = state == AbilityState.Available ||
						state == AbilityState.Bought ||
						state == AbilityState.NotOwnedShip;
			icon.GetComponent<GrayOrColor>().SetColored(colored);
			UpdateAbilityLevel();
		}

		public void StartAnimation() {
			shineAnimation.StartAnimation();
			UnityConfigs.Audio.GUISounds.Play(GUISoundManager.GUISoundType.NewAbility, 10);
		}
	}
}
