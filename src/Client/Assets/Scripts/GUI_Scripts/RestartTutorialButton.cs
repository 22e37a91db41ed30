/*
 * Outside test builds the click is ignored. Otherwise it starts the tutorial locally and then
 * requests a tutorial restart through the client's admin interface.
 */
using UnityClient.Managers;
using UnityClient.Tutorial;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class RestartTutorialButton : MonoBehaviour
    {
        void OnClick()
        {
            if (!DevelopManager.TestBuild)
                return;

            TutorialFSM.StartTutorial();
            Share.Client.Admin.RestartTutorial();
        }
    }
}
