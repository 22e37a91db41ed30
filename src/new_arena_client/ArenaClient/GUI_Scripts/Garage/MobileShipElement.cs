/*
 * Shows one ship card in the mobile garage list: sprite, name, level, a highlighted background for
 * the current ship, a repair overlay with a live countdown while the ship is broken, and an
 * upgrade notification. Set binds the card to a ship id and calls UpdateElement, which refreshes
 * everything and starts the countdown coroutine if the ship is broken and none is running. A click
 * either selects the ship or opens its upgrade panel.
 */
using TorriRex.Model.Config;
using System;
using System.Collections;
using Unity.Localization;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    class MobileShipElement : MonoBehaviour
    {
        private const string InactiveSubstrateSpriteName = "Ship_slot_01";
        private const string ActiveSubstrateSpriteName = "Ship_slot_02";

        [SerializeField] private UISprite _background;
        [SerializeField] private UISprite _sprite;
        [SerializeField] private UISprite _levelSubstrate;
        [SerializeField] private TMPro.TextMeshPro _nameLabel;
        [SerializeField] private TMPro.TextMeshPro _levelLabel;
        [SerializeField] private UISprite _blackout;
        [SerializeField] private TMPro.TextMeshPro _repairLabel;
        [SerializeField] private UISprite _notificationSubstrate;
        [SerializeField] private TMPro.TextMeshPro _notificationLabel;

        private ShipId _shipId;
        private Coroutine _updateRepairLabelCoroutine;

        private TorriRex.Model.Boat.Ship Ship
        {
            get { return Share.Client.User.Ships[_shipId]; }
        }

        private void OnDisable()
        {
            // Clearing the handle lets the next UpdateElement after re-enabling start a fresh
            // countdown instead of treating the old handle as running.
            _updateRepairLabelCoroutine = null;
        }

        private void OnClick()
        {
            // The current ship, or any ship when the scene forbids switching, opens the upgrade
            // panel; otherwise the clicked ship becomes current and UpdateShip is called.
            if (Share.Client.User.CurrentShipId == _shipId || ! Share.GarageScene.CanChangeShip)
            {
                Share.GarageScene.OpenUpgradeShipPanel(_shipId, UnityClient.Managers.GarageSceneManager.OpeningSource.ShipIcon);
            }
            else
            {
                Share.Client.Garage.ChangeCurrentShip(_shipId);
                Share.GarageScene.UpdateShip();
            }
        }

        private IEnumerator UpdateRepairLabelRoutine()
        {
            while (Ship.IsBroken())
            {
                TimeSpan ts = Ship.RepairTime - DateTime.UtcNow;
                // Example: 125 seconds left gives TotalMinutes 2.08, shown as 2 minutes and 5
                // seconds; the label refreshes every frame.
                _repairLabel.text = LangUtils.Lang("Entries.Repair", (int) ts.TotalMinutes, ts.Seconds);
                yield return null;
            }
            // The handle is cleared before UpdateElement so that refresh does not see a running
            // countdown; then the whole garage GUI is updated.
            _updateRepairLabelCoroutine = null;
            UpdateElement();
            Share.GarageScene.UpdateGUI();
        }

        internal void UpdateElement()
        {
            _background.spriteName = _shipId == Share.Client.User.CurrentShipId ? ActiveSubstrateSpriteName : InactiveSubstrateSpriteName;
            _levelLabel.text = Ship.GetLevel().ToString();

            if (Ship.IsBroken())
            {
                GUIUtils.SetActive(true, _blackout, _repairLabel);
                if (_updateRepairLabelCoroutine == null)
                {
                    _updateRepairLabelCoroutine = StartCoroutine(UpdateRepairLabelRoutine());
                }
            }
            else
            {
                GUIUtils.SetActive(false, _blackout, _repairLabel);
            }

            UnityClient.Utility.GarageUtils.SetUpgradeShipNotification(_shipId, ref _notificationSubstrate, ref _notificationLabel);
        }

        internal void Set(ShipId shipId)
        {
            // Only a real ship id activates the card; ShipId.None still goes through the
            // assignment and refresh below.
            if (shipId != ShipId.None)
            {
                GUIUtils.SetActive(true, this);
            }
            _shipId = shipId;
            _sprite.spriteName = Configs.UnityConfigs.SpriteNames.GetShipSpriteName(shipId);
            _nameLabel.text = UnityClient.Utility.ArenaUtils.DefaultName(ShipConfig.Get(shipId));
            UpdateElement();
        }
    }
}
