/*
 * On mobile the component switches itself off through GUIUtils.SetActive. Otherwise, at Start, it
 * shows the normal-mode button while in fullscreen and the fullscreen button while windowed, then
 * refreshes the parent UIPanel. The buttons are set only once, at Start.
 */
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class ToggleFullScreenOnOff : MonoBehaviour
    {
        public GameObject Toggle_FullScreen_Button;
        public GameObject Toggle_Normal_Button;


        void Start()
        {
            if (DevelopManager.IsMobile)
            {
                GUIUtils.SetActive(false, this);            
            }
            else
            {
                GUIUtils.SetActive(Screen.fullScreen, Toggle_Normal_Button);
                GUIUtils.SetActive(!Screen.fullScreen, Toggle_FullScreen_Button);

                GetComponentInParent<UIPanel>().Refresh();
            }      
        }
    }
}
