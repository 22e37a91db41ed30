/*
 * Unity component that holds a UILabel reference and exposes a public, parameterless CodeEntered
 * method.
 */
using Module.Log;
using UnityEngine;
using UnityClient.GUI_Scripts;

namespace UnityClient.GUI_Scripts
{
    public class EnterConfirmationCodePanel : MonoBehaviour
    {
        public UILabel Loginid;

        public void CodeEntered()
        { }
    }
}
