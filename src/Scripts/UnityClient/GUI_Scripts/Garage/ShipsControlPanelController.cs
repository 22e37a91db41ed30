/*
 * Wires the garage buttons that open the ship tree and the slot purchase panel. It also fills two
 * localized labels with the count of owned ships and of free ship slots, both at a shared font
 * size.
 */
using System;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityClient.Managers;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace UnityClient.GUI_Scripts.Garage {
    using TMPro;
    

    public class ShipsControlPanelController : MonoBehaviour {
        [SerializeField] private ActionButton shipsTreeButton;
        [SerializeField] private TextMeshPro _shipsAvailableLabel;
        [SerializeField] private TextMeshPro _slotsAvailableLabel;
        [SerializeField] private ActionButton buySlotButton;
        /// <summary>
        /// Font size applied to both labels on every UpdateLabels call.
        /// </summary>
        [SerializeField] private int _labelsSize = 16;

        private void Start()
        {
            InitButtons();
            UpdateLabels();
        }

        private void InitButtons()
        {
            shipsTreeButton.SetButton(
                () => NGUITools.SetActive(Share.GarageScene.shipsTree.gameObject, true)
            );
            buySlotButton.SetButton(
                () => NGUITools.SetActive(Share.GarageScene.buySlotPanel.gameObject, true)
            );
        }

        /// <summary>
        /// Public so the labels can be rebuilt after the counts change; Start runs it only once.
        /// </summary>
        public void UpdateLabels()
        {
            _shipsAvailableLabel.text = 
                "Entries.ShipsAvailableLabel".Lang(Share.Client.User.Ships.Count());
            _shipsAvailableLabel.fontSize = _labelsSize;

            int slots;
            // Test builds show the raw slot count. Other builds clamp it at zero, so a count of -2
            // displays as 0.
            if (DevelopManager.TestBuild)
            {
                slots = Share.Client.User.Ships.CountAvailableShipSlots();
            }
            else
            {
                slots = Math.Max(0, Share.Client.User.Ships.CountAvailableShipSlots());
            }

            _slotsAvailableLabel.text = "Entries.SlotsAvailableLabel".Lang(slots);
            _slotsAvailableLabel.fontSize = _labelsSize;
        }
    }
}
