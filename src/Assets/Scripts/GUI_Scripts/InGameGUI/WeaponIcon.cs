/*
 * Draws one weapon slot on the in-game weapon panel: its sprite, a cooldown overlay and a hover
 * tooltip. WeaponPanelManager creates it and calls SetParams; left click switches to its weapon
 * through that panel, right click toggles key rebinding for its place through the panel's parent,
 * and Update reads the parent's ship model for the cooldown.
 */
using TorriRex;
using TorriRex.Model.Battle;
using TorriRex.Model.Types;
using System;
using TMPro;
using Unity.Localization;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    class WeaponIcon : InGameIcon
    {
        /// <summary>
        /// Filled in by WeaponPanelManager when the icon is created.
        /// </summary>
        [HideInInspector]
        public WeaponType weaponType;

        [SerializeField]
        public TextMeshPro _changeHotKeyLabel;

        [SerializeField]
        public GameObject tooltipRoot;

        [SerializeField]
        public TextMeshPro _tooltipLabel;

        [SerializeField]
        UISprite _icon;

        [SerializeField]
        public GameObject blackoutSpriteObj;

        private WeaponPanelManager _weaponPanel;
        private int placeId;

        UISprite blackoutSprite;

        protected override void Awake()
        {
            // Every child starts hidden; the hotkey label is then shown except on mobile, and the
            // sprite only appears once SetIcon runs.
            NGUITools.SetActiveChildren(this.gameObject, false);
            GUIUtils.SetActive(!DevelopManager.IsMobile, HotKeyLabel);
            blackoutSprite = blackoutSpriteObj.GetComponent<UISprite>();
            base.Awake();
        }

        public void SetParams(WeaponPanelManager weaponPanel, int placeId)
        {
            this._weaponPanel = weaponPanel;
            this.placeId = placeId;
        }

        public override bool OnClickLMB()
        {
            if (_weaponPanel == null)
            {
                Debug.LogError("weapon panel is not set in weapon icon " + name);
                return false;
            }

            _weaponPanel.SetActiveWeapon(weaponType);
            return true;
        }

        public override bool OnClickRMB()
        {
            // A second right click on the same place cancels rebinding.
            if (_weaponPanel.Parent.IsReassigningWeapon(placeId))
                _weaponPanel.Parent.StopReassigning();
            else
            {
                _weaponPanel.Parent.StartReassigningWeapon(placeId);
                NGUITools.SetActive(tooltipRoot, false);
                NGUITools.SetActive(_changeHotKeyLabel.gameObject, true);
            }
            return true;
        }

        public void SetIcon(bool isWeaponActive)
        {
            GUIUtils.SetActive(true, _icon);
            // The sprite name depends on both the weapon type and whether it is the active weapon.
            _icon.spriteName = UnityConfigs.SpriteNames.GetWeaponInGameIcon(weaponType, isWeaponActive);
        }

        internal void Update()
        {
            BattleShip ship = _weaponPanel.Parent.Model;
            DateTime now = DateTime.UtcNow;
            // A null state means no cooldown; otherwise the overlay's fill shows progress at the
            // current UTC time, and the overlay is only toggled when its active state must change.
            CooldownState? cooldownState = ship.WeaponCooldownState(weaponType, now);

            if (cooldownState == null)
            {
                if (blackoutSpriteObj.activeSelf) NGUITools.SetActive(blackoutSpriteObj, false);
            }
            else
            {
                if (!blackoutSpriteObj.activeSelf) NGUITools.SetActive(blackoutSpriteObj, true);
                float progress = cooldownState.Value.Progress(now);
                blackoutSprite.fillAmount = progress;
            }
        }
        void OnHover(bool state)
        {
            // NGUI sends OnHover on pointer enter and leave; the tooltip stays hidden while the
            // rebind prompt is showing.
            if (NGUITools.GetActive(ReassignDesc)) return;

            NGUITools.SetActive(tooltipRoot, state);
            _tooltipLabel.text = state ? Lang.Instance["WeaponTooltip", weaponType.ToString()] : string.Empty;
        }
    }
}
