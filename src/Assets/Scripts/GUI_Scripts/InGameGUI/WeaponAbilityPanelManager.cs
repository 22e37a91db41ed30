/*
 * Turns typed keys into weapon switches and ability use for the player's ship, and lets the player
 * rebind those keys. Setup must come first: it loads saved bindings into _keys (key to action ids)
 * and two reverse maps, fills unbound actions with default keys, initialises the weapon and
 * ability panels and labels their icons. Update throttles presses and hands them to OnKeyDown,
 * which either applies a pending rebind or resolves the key to a weapon or ability through the
 * panels' icons. Each rebind is sent to the garage at once, and all bindings are written back on
 * destroy.
 */
using System;
using System.Collections.Generic;
using TorriRex;
using TorriRex.Model.Battle;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    class WeaponAbilityPanelManager : MonoBehaviour
    {
        /// <summary>
        /// Every weapon without a saved binding shares this one key; GetWeaponForKey decides which
        /// of them a press selects.
        /// </summary>
        public static KeyCode defaultWeaponKey = KeyCode.BackQuote;
        /// <summary>
        /// Handed out in order to abilities without a saved key; once all six carry some action,
        /// GetFirstUnusedKey yields KeyCode.None.
        /// </summary>
        public static KeyCode[] defaultAbilityKeys = new KeyCode[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6 };

        /// <summary>
        /// Seconds that must pass before the same key is accepted again; a different key is
        /// accepted at once.
        /// </summary>
        private const float TIME_FOR_SELECTION = 0.05f;

        [SerializeField]
        public GameObject VKAbilityPanel;

        [SerializeField]
        public GameObject VKWeaponPanel;

        [SerializeField]
        public GameObject AndroidAbilityPanel;

        [SerializeField]
        public GameObject AndroidWeaponPanel;

        /// <summary>
        /// Key of the last successful ability press; Update reports its release to OnKeyUp until
        /// ResetCurrentKey clears it.
        /// </summary>
        KeyCode currentKey;

        /// <summary>
        /// One key can carry several action ids, for example the default weapon key holding every
        /// unbound weapon.
        /// </summary>
        Dictionary<KeyCode, List<int>> _keys;

        /// <summary>
        /// Reverse lookups from action to key, kept in step with _keys by AddHotKey.
        /// </summary>
        Dictionary<AbilityId, KeyCode> _abilityKey;
        Dictionary<WeaponType, KeyCode> _weaponKey;

        KeyCode lastKeySelected;
        float lastTimeKeySelected;

        /// <summary>
        /// Place index in the icon arrays awaiting a new key; -1 means no rebind is pending.
        /// </summary>
        int reassigningAbilityPlace = -1;
        int reassigningWeaponPlace = -1;

        public AbilityPanelManager abilityPanel { get; private set; }
        public WeaponPanelManager weaponPanel { get; private set; }

        internal BattleShip Model { get; private set; }

        bool _inited;

        /// <summary>
        /// Reads the live model, so it is only valid after Setup.
        /// </summary>
        WeaponType currentWeaponType { get { return Model.Ship.WeaponType; } }

        void Update()
        {
            // The release check runs before the init guard; currentKey is only set by OnKeyDown,
            // so it stays None until then.
            if (currentKey != KeyCode.None && Input.GetKeyUp(currentKey))
                OnKeyUp(currentKey);
            // Skipped while a UI text field has input focus, and on frames where no character was
            // typed.
            if (_inited && !UICamera.inputHasFocus && Input.inputString.Length > 0)
            {
                KeyCode keyPressed = GUIUtils.InputKey();
                // With key 1 accepted at 10.00 s, another key 1 at 10.03 s is dropped and one at
                // 10.06 s goes through.
                if (GameSceneGUI.IsHotKeyAllowed(keyPressed) && (lastKeySelected != keyPressed || lastTimeKeySelected + TIME_FOR_SELECTION < Time.time))
                {
                    // The throttle is only armed when OnKeyDown reports success, so a refused
                    // press can be retried on the next frame.
                    if(OnKeyDown(keyPressed))
                    {
                        lastKeySelected = keyPressed;
                        lastTimeKeySelected = Time.time;
                    }
                }
            }
        }

        void OnDestroy()
        {
            SaveHotKeys();
        }

        //==========================================INIT===========================================
        public void Setup(BattleShip ship)
        {
            // Later calls are ignored, so the first ship passed stays the model.
            if (_inited) return;

            Model = ship;
            Init();
        }

        void Init()
        {
            // The VK panels are shown and wired up on every platform; the Android panels are only
            // hidden.
            SetActivePanels(true, VKAbilityPanel, VKWeaponPanel);
            SetActivePanels(false, AndroidAbilityPanel, AndroidWeaponPanel);

            abilityPanel = VKAbilityPanel.GetComponent<AbilityPanelManager>();
            weaponPanel = VKWeaponPanel.GetComponent<WeaponPanelManager>();

            LoadHotKeys();

            weaponPanel.Init(this);
            abilityPanel.Init(this);

            // Set before the mobile check, so Update processes hotkeys on mobile too; only the
            // icon labels are skipped there.
            _inited = true;

            if (DevelopManager.IsMobile) return;

            // Icons are labelled from the model's ship, while LoadHotKeys read bindings from the
            // client's current ship.
            foreach (var abilityId in Model.Ship.Abilities.MakeOrdered())
            {
                KeyCode key = GetKeyForAbility(abilityId);
                if (key == KeyCode.None) continue;

                AbilityIcon icon = abilityPanel.GetAbilityIcon(abilityId);
                if (icon != null) icon.SetHotKey(key);
            }

            foreach (WeaponType type in Model.Ship.Template.SettableWeapons.GetSettableWeaponTypes())
            {
                KeyCode key = GetKeyForWeapon(type);
                if (key == KeyCode.None) continue;

                WeaponIcon icon = weaponPanel.GetWeaponIcon(type);
                if (icon != null) icon.SetHotKey(key);
            }
        }

        KeyCode GetKeyForAbility(AbilityId abilityId)
        {
            KeyCode result;
            return _abilityKey.TryGetValue(abilityId, out result) ? result : KeyCode.None;
        }

        KeyCode GetKeyForWeapon(WeaponType wt)
        {
            KeyCode result;
            return _weaponKey.TryGetValue(wt, out result) ? result : KeyCode.None;
        }

        /// <summary>
        /// Appends the id without removing it from any other key; callers that move a binding
        /// remove the old entry first.
        /// </summary>
        void AddHotKey(KeyCode key, int id)
        {
            if (!_keys.ContainsKey(key))
                _keys.Add(key, new List<int>());
            _keys[key].Add(id);


            // Also points the action's reverse-map entry at this key, overwriting any earlier one.
            if (ShipAction.Ability(id)) _abilityKey[ShipAction.ToAbility(id)] = key;
            else _weaponKey[ShipAction.ToWeaponType(id)] = key;
        }

        void LoadHotKeys()
        {
            _keys = new Dictionary<KeyCode, List<int>>();

            _abilityKey = new Dictionary<AbilityId, KeyCode>();
            _weaponKey = new Dictionary<WeaponType, KeyCode>();

            foreach (var actionItem in Share.Client.User.CurrentShip.Abilities.AsList())
            {
                // A stored -1 means no key; any other value is cast straight to KeyCode.
                if (actionItem.HotKey != -1)
                    AddHotKey((KeyCode) actionItem.HotKey, actionItem.Id);
            }

            // Defaults only fill gaps, so saved bindings are kept.
            SetDefaultHotKeys();
        }

        KeyCode GetFirstUnusedKey(KeyCode[] values)
        {
            foreach (var keyCode in values)
            {
                // A candidate is skipped if it carries any action, ability or weapon.
                if (!_keys.ContainsKey(keyCode)) return keyCode;
            }

            Debug.LogError("not found unused keys");
            // The returned None is still stored as a binding by the caller.
            return KeyCode.None;
        }

        void SetDefaultHotKeys()
        {
            foreach (var abilityId in Share.Client.User.CurrentShip.Abilities.MakeOrdered())
            {
                // Example: abilities A, B, C with A saved on Alpha2 give B Alpha1 and C Alpha3.
                if (_abilityKey.ContainsKey(abilityId)) continue;
                KeyCode unusedKey = GetFirstUnusedKey(defaultAbilityKeys);
                AddHotKey(unusedKey, ShipAction.AbilityKey(abilityId));
            }

            //Weapon hint icon
            foreach (var weaponType in Share.Client.User.CurrentShip.Template.SettableWeapons.GetSettableWeaponTypes())
            {
                if (_weaponKey.ContainsKey(weaponType)) continue;
                // Unbound weapons are all stacked on one key rather than given distinct keys.
                AddHotKey(defaultWeaponKey, ShipAction.WeaponKey(weaponType));
            }
        }

        void SaveHotKeys()
        {
            if (_keys == null) return;
            var shipAbilities = Share.Client.User.CurrentShip.Abilities;
            // Each id is saved with the key it is listed under; empty lists left behind by rebinds
            // save nothing.
            foreach (KeyValuePair<KeyCode, List<int>> pair in _keys)
            {
                foreach (int id in pair.Value)
                    shipAbilities.SaveHotKey(id, (short)pair.Key);
            }
        }

        void SetActivePanels(bool state, params GameObject[] panels)
        {
            foreach (GameObject panel in panels)
                if(panel != null)
                    NGUITools.SetActive(panel, state);
        }

        //================================RECONFIGURABLE KEYS==================================
        void StopReassigningAbility()
        {
            if (!IsReassigningAbility()) return;
            if (abilityPanel.AbilityIcons.Length <= reassigningAbilityPlace)
            {
                Debug.LogError("not found reassigning ability icon");
                return;
            }

            AbilityIcon icon = abilityPanel.AbilityIcons[reassigningAbilityPlace];
            GUIUtils.SetActive(false, icon.ReassignDesc); 
            reassigningAbilityPlace = -1;
        }

        void StopReassigningWeapon()
        {
            if (!IsReassigningWeapon()) return;
            if (weaponPanel.WeaponIcons.Length <= reassigningWeaponPlace)
            {
                Debug.LogError("not found reassigning weapon icon");
                return;
            }

            WeaponIcon icon = weaponPanel.WeaponIcons[reassigningWeaponPlace];
            GUIUtils.SetActive(false, icon.ReassignDesc);
            reassigningWeaponPlace = -1;
        }

        /// <summary>
        /// Moves the binding: removes the id from the old key's list, repoints the reverse map and
        /// lists it under the new key. Expects the ability to be bound already, as
        /// SetDefaultHotKeys arranges for the current ship.
        /// </summary>
        void ReassignAbilityKey(AbilityId abilityId, KeyCode key)
        {
            KeyCode oldKey = GetKeyForAbility(abilityId);
            int actionId = ShipAction.AbilityKey(abilityId);

            _keys[oldKey].Remove(actionId);
            _abilityKey[abilityId] = key;
            // Actions already on the new key stay there, so two actions can share it;
            // GetAbilityForKey then settles which ability a press means.
            AddHotKey(key, actionId);

            abilityPanel.GetAbilityIcon(abilityId).SetHotKey(key);
            // Sent under the raw AbilityId value, whereas ReassignWeaponKey sends the ShipAction
            // weapon id.
            Share.Client.Garage.SetHotKey(Share.Client.User.CurrentShipId, (int)abilityId, (short)key);
            StopReassigning();
        }

        void ReassignWeaponKey(WeaponType wt, KeyCode key)
        {
            KeyCode oldKey = GetKeyForWeapon(wt);
            int actionId = ShipAction.WeaponKey(wt);

            _keys[oldKey].Remove(actionId);
            _weaponKey[wt] = key;
            AddHotKey(key, actionId);

            var icon = weaponPanel.GetWeaponIcon(wt);
            if (icon != null) icon.SetHotKey(key);

            Share.Client.Garage.SetHotKey(Share.Client.User.CurrentShipId, ShipAction.WeaponKey(wt), (short)key);
            StopReassigning();
        }

        /// <summary>
        /// A key can be both an ability key and a weapon key; OnKeyDown checks both.
        /// </summary>
        bool IsAbilityKey(KeyCode key)
        {
            List<int> values;
            if (_keys.TryGetValue(key, out values))
            {
                foreach (var val in values)
                    if (ShipAction.Ability(val)) return true;
            }
            return false;
        }

        bool IsWeaponKey(KeyCode key)
        {
            List<int> values;
            if (_keys.TryGetValue(key, out values))
            {
                foreach (var val in values)
                    if (ShipAction.Weapon(val)) return true;
            }
            return false;
        }

        /// <summary>
        /// Prefers the selected ability if its key matches; otherwise returns the first usable icon
        /// in panel order bound to the key. Example: Alpha1 on icons 0 and 2 with icon 0 unusable
        /// gives icon 2's ability.
        /// </summary>
        AbilityId GetAbilityForKey(KeyCode key)
        {
            if (!!Share.Room.CurrentPlayerController)
            { 
                if (Share.Room.CurrentPlayerController.ShipAbilitiesController.selectedAbility != AbilityId.None)
                {
                    KeyCode selectedKey = GetKeyForAbility(Share.Room.CurrentPlayerController.ShipAbilitiesController.selectedAbility);
                    if (selectedKey == key) return Share.Room.CurrentPlayerController.ShipAbilitiesController.selectedAbility;
                }
            }

            for (int i = 0; i < abilityPanel.AbilityIcons.Length; i++)
            {
                if (!!abilityPanel.AbilityIcons[i] && abilityPanel.AbilityIcons[i].CanUse)
                {
                    KeyCode? iconKey = abilityPanel.AbilityIcons[i].hotKey;
                    if (iconKey == key && iconKey != null)
                    {
                        return abilityPanel.AbilityIcons[i].AbilityId;
                    }
                }
            }

            return AbilityId.None;
        }

        /// <summary>
        /// Scans from the last place to the first, keeping the first match, but once the current
        /// weapon is met the next other match is returned, cycling toward lower places with
        /// wraparound. Example: A, B, C at places 0 to 2 on one key: current B gives A, A gives C,
        /// C gives B.
        /// </summary>
        WeaponType GetWeaponForKey(KeyCode key)
        {
            //exception one weapon
            if (weaponPanel.IsOneWeapon) return currentWeaponType;

            WeaponType? result = null, second = null;
            bool currentFound = false;
            for (int i = weaponPanel.WeaponIcons.Length - 1; i >= 0; i--)
            {
                WeaponIcon icon = weaponPanel.WeaponIcons[i];
                if (!icon)
                    continue;
                KeyCode? iconKey = icon.hotKey;

                if (iconKey == key && iconKey != null)
                {
                    if (icon.weaponType == currentWeaponType)
                    {
                        if (result == null)
                            result = icon.weaponType;
                        currentFound = true;
                    }
                    else
                    {
                        if (currentFound)
                        {
                            return icon.weaponType;
                        }
                        if (result == null)
                            result = icon.weaponType;
                    }
                }
            }

            // No icon carries the key, so falling back to the current weapon means no switch
            // happens.
            if (result == null)
            {
                Debug.LogError("not found weapon Type for key " + key);
                return currentWeaponType;
            }

            return result.Value;
        }

        /// <summary>
        /// Return true when hotkey allows to use
        /// </summary>
        bool OnKeyDown(KeyCode key)
        {
            // A pending rebind takes priority: the pressed key becomes the new binding and is not
            // also used as a hotkey.
            if (IsReassigningAbility() && GameSceneGUI.IsHotKeyAllowed(key))
            {
                AbilityId abilityId = abilityPanel.AbilityIcons[reassigningAbilityPlace].AbilityId;
                ReassignAbilityKey(abilityId, key);
                return true;
            }
            else if (IsReassigningWeapon() && GameSceneGUI.IsHotKeyAllowed(key))
            {
                WeaponType wt = weaponPanel.WeaponIcons[reassigningWeaponPlace].weaponType;
                ReassignWeaponKey(wt, key);
                return true;
            }


            // A weapon key resolving to the current weapon falls through to the ability check.
            if (IsWeaponKey(key))
            {
                WeaponType weaponType = GetWeaponForKey(key);

                if (weaponType != currentWeaponType)
                {
                    WeaponIcon icon = weaponPanel.GetWeaponIcon(weaponType);
                    if (icon != null)
                    {
                        // The icon's click handler forwards to WeaponPanelManager.SetActiveWeapon.
                        icon.OnClickLMB();
                        return true;
                    }
                    else
                    {
                        Debug.LogErrorFormat("not found weapon icon while handle onKeyDown, key: {0}, founded wt: {1}", key, weaponType);
                        return false;
                    }
                }
            }


            if (IsAbilityKey(key))
            {
                AbilityId abilityId = GetAbilityForKey(key);
                

                if (abilityId != AbilityId.None)
                {
                    AbilityIcon icon = abilityPanel.GetAbilityIcon(abilityId);

                    if (icon != null && icon.OnClickHotkey())
                    {
                        // Remembering the key lets Update confirm the selection when it is
                        // released.
                        currentKey = key;
                        return true;
                    }
                    else if(icon == null)
                    {
                        Debug.LogErrorFormat("not found ability icon while handle onKeyDown, key: {0}, founded ability id: {1}", key, abilityId);
                        return false;
                    }
                    else
                    {
                        return false;
                    }
                }
            }

            // Keys bound to nothing, to the current weapon or to no usable ability end here and
            // still arm the throttle.
            return true;
        }

        void OnKeyUp(KeyCode key)
        {
            // Resolves the ability again on release and passes the result, possibly None, on;
            // currentKey is left set.
            AbilityId abilityId = GetAbilityForKey(key);
            abilityPanel.ConfirmAbilitySelection(abilityId);
        }

        //===================================PUBLIC API=========================================
        public void StartReassigningAbility(int placeId)
        {
            // Drops any ability selection and any pending rebind on either panel before marking
            // this place.
            abilityPanel.DeselectAbility();
            StopReassigning();
            reassigningAbilityPlace = placeId;

            if(abilityPanel.AbilityIcons.Length <= placeId)
            {
                Debug.LogError("wrong ability place id for start reassigning: " + placeId);
                return;
            }

            AbilityIcon icon = abilityPanel.AbilityIcons[placeId];
            // Swaps the icon's hotkey label and hint for the rebind prompt.
            GUIUtils.SetActive(false, icon.HotKeyLabel, icon.Hint);
            GUIUtils.SetActive(true, icon.ReassignDesc);
        }

        public void StartReassigningWeapon(int placeId)
        {
            // Unlike the ability variant, this does not deselect the current ability.
            StopReassigning();
            reassigningWeaponPlace = placeId;

            if (weaponPanel.WeaponIcons.Length <= placeId)
            {
                Debug.LogError("wrong weapon place id for start reassigning: " + placeId);
                return;
            }

            WeaponIcon icon = weaponPanel.WeaponIcons[placeId];
            GUIUtils.SetActive(false, icon.HotKeyLabel);
            GUIUtils.SetActive(true, icon.ReassignDesc);
        }

        public void StopReassigning()
        {
            StopReassigningAbility();
            StopReassigningWeapon();
        }

        public bool IsReassigningAbility(int placeId)
        {
            return reassigningAbilityPlace == placeId;
        }

        public bool IsReassigningAbility()
        {
            return reassigningAbilityPlace != -1;
        }

        public bool IsReassigningWeapon(int placeId)
        {
            return reassigningWeaponPlace == placeId;
        }

        public bool IsReassigningWeapon()
        {
            return reassigningWeaponPlace != -1;
        }

        public void ResetCurrentKey()
        {
            currentKey = KeyCode.None;
        }

        public void CancelSelection()
        {
            // Only forgets the tracked key; the ability panel is not touched.
            ResetCurrentKey();
        }
    }
}
