/*
 * One weapon switch button that shows the weapon sprite in its active or inactive variant, a
 * cooldown blackout, and its hot key. A left click switches the ship to this weapon. A right click
 * starts a rebind through the scene controls' Reassign, and OnReassign restores the labels
 * afterward. Battle state is read fresh on every access through Model, so outside a battle the
 * blackout stays hidden.
 */
using System;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Boat;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityClient.Configs;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
	public class StandaloneWeaponIcon : MonoBehaviour
	{
		[SerializeField]
		UISprite _sprite;
		[SerializeField]
		UISprite _blackout;
		[SerializeField]
		TMPro.TextMeshPro _hintLabel;
		[SerializeField]
		TMPro.TextMeshPro _hotKeyLabel;
		bool _wasWeaponActive;
		bool _hotKeysBlocked;

		internal WeaponType WeaponType { get; private set; }
		internal KeyCode HotKey { get; private set; }
		/// <summary>
		/// Null outside a battle; every weapon state check goes through it.
		/// </summary>
		static BattleShip Model { get { return (Share.CurrentBattle != null) ? Share.CurrentBattle.Me : null; } }
		internal bool IsWeaponActive { get { return (Model != null && Model.Ship.WeaponType == WeaponType); } }
		internal bool HotKeysBlocked {
			get { return _hotKeysBlocked; }
			// Setting the flag makes the scene controls recompute their shared block, so hot keys
			// stay off while any icon is being rebound.
			private set { _hotKeysBlocked = value; Share.GameScene.Gui.StandaloneControls.CheckHotKeysBlocking(); }
		}

		void Awake()
		{
			GUIUtils.SetActive(false, _hintLabel);
		}
		void Update()
		{
			if (Model == null)
			{
				GUIUtils.SetActive(false, _blackout);
				return;
			}
			UpdateIconIfWeaponChanged();
			// cooldown visualization (as on ability icons)
			var now = DateTime.UtcNow;
			var cooldown = Model.WeaponCooldownState(WeaponType, now);
			if (cooldown != null)
			{
				if (!_blackout.gameObject.activeSelf)
				{
					GUIUtils.SetActive(true, _blackout);
				}
				// Fill follows the cooldown's progress at the same instant used to fetch it.
				_blackout.fillAmount = cooldown.Value.Progress(now);
			}
			else if (_blackout.gameObject.activeSelf)
			{
				GUIUtils.SetActive(false, _blackout);
			}
		}
		void OnClick()
		{
			// A released right button starts rebinding; any other click switches to this weapon.
			if (Input.GetMouseButtonUp(1))
			{
				_hintLabel.text = "InGame.AssignButton".Lang();
				GUIUtils.SetActive(true, _hintLabel);
				HotKeysBlocked = true;
				// second phase: confirm hot key assignment
				StartCoroutine(Share.GameScene.Gui.StandaloneControls.Reassign(ShipAction.WeaponKey(WeaponType), OnReassign));
			}
			else
			{
				Activate();
			}
		}
		void OnReassign(KeyCode newKey)
		{
			// None means the chosen key wasn't allowed, so the old key and label stay. The labels
			// and the block are restored in either case.
			if (newKey != KeyCode.None)
			{
				HotKey = newKey;
				_hotKeyLabel.text = ArenaUtils.GetKeyCodeName(newKey);
			}
			GUIUtils.SetActive(true, _hotKeyLabel);
			GUIUtils.SetActive(false, _hintLabel);
			HotKeysBlocked = false;
		}
		void UpdateIconIfWeaponChanged()
		{
			// The sprite changes only when the active state flips, not every frame.
			if (IsWeaponActive == _wasWeaponActive)
			{
				return;
			}
			_sprite.spriteName = UnityConfigs.SpriteNames.GetWeaponInGameIcon(WeaponType, IsWeaponActive);
			_wasWeaponActive = IsWeaponActive;
		}

		internal void Set(Ship ship, WeaponType wt)
		{
			WeaponType = wt;
			_sprite.spriteName = UnityConfigs.SpriteNames.GetWeaponInGameIcon(WeaponType, IsWeaponActive);
			// hot key
			int hotKey = ship.Abilities.HotKey(wt);
			// Stored values -1 and 0 both mean unbound and fall back to BackQuote; for example, a
			// stored 0 shows the BackQuote key name.
			HotKey = (KeyCode)(hotKey == -1 || hotKey == 0
			              ? (int)KeyCode.BackQuote // default
			              : hotKey);
			GUIUtils.SetActive(true, _hotKeyLabel);
			_hotKeyLabel.text = ArenaUtils.GetKeyCodeName(HotKey);
			// Syncs the cached state with the sprite just set so Update doesn't swap it again.
			_wasWeaponActive = IsWeaponActive;
		}

		internal void Activate()
		{
			if (IsWeaponActive)
			{
				return;
			}
			// The garage is always told; battle actions are told only when they exist.
			Share.Client.Garage.ChangeWeaponType(WeaponType);
			if (Share.BattleActions != null)
			{
				Share.BattleActions.ChangeWeaponType(WeaponType);
			}
		}
	}
}
