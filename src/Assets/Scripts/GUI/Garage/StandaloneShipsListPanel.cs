/*
 * Ship list panel variant that shifts the list's left edge, opens slot buying from its button, and
 * shows ship and slot counts.
 */
using System;
using TorriRex.Model;
using Unity.Localization;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    internal class StandaloneShipsListPanel : ShipsListPanelBase
    {
        [SerializeField] private float _leftPosOffset;
        [SerializeField] private TMPro.TextMeshPro _shipsLabel; 
        [SerializeField] private TMPro.TextMeshPro _slotsLabel;
        [SerializeField] private UIButton _buySlotButton;

        protected override float LeftPos { get { return base.LeftPos + _leftPosOffset; } }

        protected override void Awake()
        {
            base.Awake();
            // The buy-slot button only activates the garage's BuySlotPanel.
            GUIUtils.SetOnClickAction(_buySlotButton, () => GUIUtils.SetActive(true, Share.GarageScene.Gui.BuySlotPanel), false);
        }

        internal override void UpdatePanel(bool rebuildPanel)
        {
            base.UpdatePanel(rebuildPanel);
            _shipsLabel.text = LangUtils.Lang<int>("Entries.ShipsAvailableLabel", Share.Client.User.Ships.Count());
            // The free slot count is clamped at zero, except in test builds, where a negative
            // count is shown as it is.
            var slots = UnityClient.Managers.DevelopManager.TestBuild ? Share.Client.User.Ships.CountAvailableShipSlots() : Math.Max(0, Share.Client.User.Ships.CountAvailableShipSlots());
            _slotsLabel.text = LangUtils.Lang<int>("Entries.SlotsAvailableLabel", slots);
        }
    }
}
