/*
 * Fullscreen toggle button for non-mobile builds. A press asks the fullscreen manager to switch
 * modes, then raises onClick. ResetImage shows the icon for the mode a click would switch to.
 * Awake publishes the live component as instance, and OnDestroy clears it.
 */
using System;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.GUI_Scripts.WSAD
{
    public class FullScreenModeOnOff_Script : MonoBehaviour
    {
        public event Action onClick;

        public static FullScreenModeOnOff_Script instance { get; private set; }

        [SerializeField]
        private UISprite toFullsreenButtonImage;
        [SerializeField]
        private UISprite toWindowedButtonImage;

        void Awake()
        {
            // On mobile the component is deactivated and never sets instance.
            if (DevelopManager.IsMobile)
            {
                GUIUtils.SetActive(false, this);
                return;
            }
            instance = this;
            ResetImage();
        }

        void OnDestroy()
        {
            instance = null;
        }

        void OnPress(bool state)
        {
            // Acts on press-down only; release events are ignored.
            if (state)
            {
                GameManager.Instance.FullscreenManager.ChangeFullscreenState();
                if(onClick!=null)
                    onClick();
            }
        }

        public void ResetImage()
        {
            GUIUtils.SetActive(Screen.fullScreen, toWindowedButtonImage);
            GUIUtils.SetActive(!Screen.fullScreen, toFullsreenButtonImage);
        }
    
    }
}
