/*
 * Watches and switches the desktop full-screen state, then refreshes every screen-size-dependent
 * part of the open scenes. The constructor starts a half-second polling coroutine on GameManager
 * except on mobile, and each detected change, like each explicit switch, ends in
 * OnChangeFullscreenState.
 */
using UnityClient.Configs;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.WSAD;
using UnityEngine;
using System.Collections;

namespace UnityClient.Managers
{
    internal class FullScreenManager
    {
        private static int VkWidth { get { return 1000; } }
        private static int VkHeight { get { return 625; } }

        /// <summary>
        /// Starts false, so a game that launches in full screen triggers one refresh on the first
        /// poll.
        /// </summary>
        private bool _prevState;

        internal FullScreenManager()
        {
            if(!DevelopManager.IsMobile)
                GameManager.Instance.StartCoroutine(CheckFullscreenRoutine());
        }

        IEnumerator CheckFullscreenRoutine()
        {
            while(true)
            {
                if(Screen.fullScreen != _prevState)
                {
                    _prevState = Screen.fullScreen;
                    OnChangeFullscreenState();
                }
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Toggles the mode: full screen goes to a fixed 1000x625 window, and windowed goes to full
        /// screen at the monitor's current resolution.
        /// </summary>
        internal void ChangeFullscreenState()
        {
            if (Screen.fullScreen)
                Screen.SetResolution(VkWidth, VkHeight, false);
            else
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);

            OnChangeFullscreenState();
        }

        /// <summary>
        /// Reapplies the current mode instead of toggling it.
        /// </summary>
        internal void ResetFullscreenState()
        {
            if (Screen.fullScreen)
                Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            else
                Screen.SetResolution(VkWidth, VkHeight, false);

            OnChangeFullscreenState();
        }

        /// <summary>
        /// Each scene or widget is refreshed only if present, while atlas quality and the arena
        /// screen ratio are recomputed on every call.
        /// </summary>
        internal void OnChangeFullscreenState()
        {
            if(Share.GarageScene)
            {
                Share.GarageScene.UpdateResolution();
                Share.GarageScene.Gui.UpdateAnchors();
            }

            if(Share.GameScene)
            {
                Share.GameScene.Gui.UpdateAnchors();
            }

            if(FullScreenModeOnOff_Script.instance)
            {
                FullScreenModeOnOff_Script.instance.ResetImage();
            }

            UnityConfigs.Atlases.CheckQuality();

            ArenaSettings.RecalculateScreenRatio();
        }
    }
}
