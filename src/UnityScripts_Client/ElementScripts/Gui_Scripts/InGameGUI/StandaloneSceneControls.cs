/*
 * Binds keyboard hot keys to the ship's ability and weapon icons during play and handles rebinding
 * them. Setup fills the icon arrays from a ship, and Update reads at most one key per frame,
 * checking abilities before weapons. An ability icon is highlighted while its key is held, and the
 * ability is used on release through SelectionRoutine. Reassign collects a new key for one icon,
 * and CheckHotKeysBlocking stops all hot keys while any icon is waiting for one.
 */
using System.Collections;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
	public class StandaloneSceneControls : MonoBehaviour
	{
		[SerializeField]
		SceneAbilityIcon[] _abilityIcons;
		[SerializeField]
		StandaloneWeaponIcon[] _weaponIcons;

		/// <summary>
		/// Ship last given to Setup; its Id is the key under which Reassign saves a new hot key.
		/// </summary>
		Ship _ship;
		static CurrentPlayerController Player { get { return CurrentPlayerController.Instance; } }
		/// <summary>
		/// Non-null while an ability key is held down; Update ignores all input until
		/// SelectionRoutine clears it on release.
		/// </summary>
		Coroutine _selectionCoroutine;
		/// <summary>
		/// Count of ability icons in use, capped by Setup at the length of the icon array.
		/// </summary>
		int _abilsNum;
		/// <summary>
		/// Count of weapon icons in use; it stays 0 unless the ship has exactly two settable
		/// weapons.
		/// </summary>
		int _weaponsNum;
		/// <summary>
		/// True while any icon waits for a new hot key, so the pressed key doesn't also trigger an
		/// action.
		/// </summary>
		bool _hotKeysBlocked;

		void Awake()
		{
			Setup(Share.Client.User.CurrentShip);
		}
		void Update()
		{
			if (_selectionCoroutine != null
			    || _hotKeysBlocked
			    || Player == null || !Player.Alive)
			{
				return;
			}
			// abilities
			var key = GUIUtils.InputKey();
			if (key == KeyCode.None)
			{
				return;
			}
			// Abilities are checked first, so a key bound to both an ability and a weapon selects
			// the ability.
			for (int i = 0; i < _abilsNum; i++)
			{
				if (_abilityIcons[i].HotKey == key
				    && Player.ShipAbilitiesController.CanUseAbility(_abilityIcons[i].AbilityId))
				{
					_selectionCoroutine = StartCoroutine(SelectionRoutine(i, key));
					return;
				}
			}
			// weapons
			for (int j = 0; j < _weaponsNum; j++)
			{
				if (_weaponIcons[j].HotKey == key
				    && ! _weaponIcons[j].IsWeaponActive)
				{
					_weaponIcons[j].Activate();
					return;
				}
			}
		}
		/// <summary>
		/// The ability is used only if the player is still alive when the key is released;
		/// otherwise the selection just ends.
		/// </summary>
		IEnumerator SelectionRoutine(int iconId, KeyCode key)
		{
			_abilityIcons[iconId].Activate();
			while (Input.GetKey(key))
			{
				yield return null;
			}
			if (Player != null && Player.Alive)
			{
				Player.ShipAbilitiesController.TryUseAbility(_abilityIcons[iconId].AbilityId, true);
			}
			_selectionCoroutine = null;
		}

		/// <summary>
		/// Polls every frame until some key goes down. An allowed key is saved for this ship and
		/// entryId and passed to callback. A disallowed key leaves the loop and passes KeyCode.None
		/// instead.
		/// </summary>
		internal IEnumerator Reassign(int entryId, System.Action<KeyCode> callback)
		{
			while (true)
			{
				if (Input.anyKeyDown)
				{
					KeyCode code = GUIUtils.InputKey();
					if (GameSceneGUI.IsHotKeyAllowed(code))
					{
						Share.Client.Garage.SetHotKey(_ship.Id, entryId, (short)code);
						callback(code);
						yield break;
					}
					break;
				}
				yield return null;
			}
			callback(KeyCode.None);
		}
		/// <summary>
		/// Recomputes the shared block flag from every icon in use; icons call this whenever their
		/// own flag changes.
		/// </summary>
		internal void CheckHotKeysBlocking()
		{
			// check abilities
			for (int i = 0; i < _abilsNum; i++)
			{
				if (!_abilityIcons[i].HotKeysBlocked) {
					continue;
				}
				// hot key of ability is assigning
				_hotKeysBlocked = true;
				return;
			}
			// check weapons
			for (int i = 0; i < _weaponsNum; i++)
			{
				if (!_weaponIcons[i].HotKeysBlocked) {
					continue;
				}
				// hot key of weapon is assigning
				_hotKeysBlocked = true;
				return;
			}
			// now no keys assigning
			_hotKeysBlocked = false;
		}
		internal void Setup(Ship ship)
		{
			_ship = ship;
			AbilityId[] ordered = ship.Abilities.MakeOrdered();
			_abilsNum = ordered.Length;
			// Abilities beyond the number of icons are logged and dropped.
			if (_abilsNum > _abilityIcons.Length)
			{
				MonoBehaviourUtils.LogError(this, "wrong number of abilities for ship {0}: {1}",
					ship.Id, ship.ToString());
				_abilsNum = _abilityIcons.Length;
			}
            var i = 0;
			for (; i < _abilsNum; i++)
			{
				SceneAbilityIcon icon = _abilityIcons[i];
				GUIUtils.SetActive(true, icon);
				icon.Set(ship, ordered[i]);
			}
			// Continues from where the first loop stopped, hiding the leftover icons and setting
			// their ability to None so GetAbilityIcon can't match a stale id.
			for (; i < _abilityIcons.Length; i++)
			{
				GUIUtils.SetActive(false, _abilityIcons[i]);
				_abilityIcons[i].Set(ship, AbilityId.None);
			}
			// weapons
			var settable = ship.Template.SettableWeapons;
			_weaponsNum = 0;
			// With one settable weapon there is nothing to switch to, so all weapon icons are
			// hidden. Counts other than 1 or 2 leave the icons untouched.
			if (settable.Count == 1)
			{
				foreach (var icon in _weaponIcons)
				{
					GUIUtils.SetActive(false, icon);
				}
			}
			else if (settable.Count == 2)
			{
                foreach (var t in settable.GetSettableWeaponTypes())
                {
                    _weaponIcons[_weaponsNum++].Set(ship, t);
				}
			}
		}

		/// <summary>
		/// Returns the first icon showing this ability, or null if none does.
		/// </summary>
		internal SceneAbilityIcon GetAbilityIcon(AbilityId id)
		{
			return System.Array.Find(_abilityIcons, icon => (icon.AbilityId == id));
		}
	}
}
