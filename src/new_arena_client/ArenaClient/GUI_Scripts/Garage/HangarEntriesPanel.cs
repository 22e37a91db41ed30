/*
 * Toggles a HidingPanel between shown and hidden through two buttons, with the hide button visible
 * only while shown and the show button only while hidden. Awake picks the starting state from the
 * panel's startHidingState, reading a saved byte from PlayerPrefsX when it is AsBefore; Start
 * applies it without animation, and each click flips it and applies it animated. OnDestroy stores
 * the state under a key chosen by hideButtonType, and the description-panel type also reports
 * every applied state to the garage scene.
 */
using System;
using Unity.Localization;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    /// <summary>
    /// Script for open-close button of garage entries and description window
    /// </summary>

    public class HideButton : MonoBehaviour
    {
        [SerializeField] private HidingPanel hidingPanel;                          //hiding panel that starts hiding coroutine 
        [SerializeField] private HideButtonType hideButtonType;                        //which action to take on start

        [SerializeField] private ActionButton hideButton;                              //button to hide panel
        [SerializeField] private ActionButton showButton;                              //button to show panel

        private HidingPanel.HideState state;                                       //tcurrent state


        public enum HideButtonType
        {
            Unknown,
            GarageDescriptionPanel,
            TestButtons
        }

        void Awake()
        {
            state = StartState();

            // Both buttons share one handler because a click flips the current state whichever
            // button was pressed.
            hideButton.SetButton(() =>
            {
                HandleClick();
            });

            showButton.SetButton(() =>
            {
                HandleClick();
            });
        }

        void Start()
        {
            SetCurrentState(false);
        }

        void OnDestroy()
        {
            UnityClient.Utility.PlayerPrefsX.SetByte(PlayerPrefsKey(), (byte)state);
        }

        HidingPanel.HideState StartState()
        {
            switch (hidingPanel.startHidingState)
            {
                case HidingPanel.StartHidingState.AsBefore:
                    // A missing key yields byte 0, which is cast straight to HideState.
                    return (HidingPanel.HideState)Utility.PlayerPrefsX.GetByte(PlayerPrefsKey(), 0);
                case HidingPanel.StartHidingState.Hide:
                    return HidingPanel.HideState.Hide;
                case HidingPanel.StartHidingState.Show:
                    return HidingPanel.HideState.Show;
                default:
                    // Unrecognised start settings throw, so the component fails in Awake.
                    throw new ArgumentException();
            }
        }

        string PlayerPrefsKey()
        {
            switch (hideButtonType)
            {
                case HideButtonType.GarageDescriptionPanel:
                    return "DescriptionPanelHideState";
                case HideButtonType.TestButtons:
                    return "test buttons";
                default:
                    // Unknown has no key and throws here, which affects both loading with AsBefore
                    // and saving in OnDestroy.
                    throw new ArgumentException();
            }
        }

        void SetCurrentState(bool animate)
        {
            hidingPanel.SetState(state, animate);

            GUIUtils.SetActive(state == HidingPanel.HideState.Show, hideButton);
            GUIUtils.SetActive(state == HidingPanel.HideState.Hide, showButton);

            if (hideButtonType == HideButtonType.GarageDescriptionPanel)
            {
                Share.GarageScene.OnHidingPanelChangeState(state);
            }
        }


        void HandleClick()
        {
            if (state == HidingPanel.HideState.Show)
            {
                state = HidingPanel.HideState.Hide;
            }
            else if (state == HidingPanel.HideState.Hide)
            {
                state = HidingPanel.HideState.Show;
            }
            else
            {
                // Only Show and Hide can be flipped; any other state value throws before anything
                // is applied.
                throw new ArgumentException();
            }

            SetCurrentState(true);
        }
    }
}
