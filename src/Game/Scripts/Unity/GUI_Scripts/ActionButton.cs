/*
 * Button whose click runs an action set from code through SetButton, with an optional text label.
 */
using UnityClient.Utility;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityClient.GUI_Scripts
{
    public class ActionButton : MonoBehaviour
    {
        [SerializeField]
        private UILabel label;

        public Action action { get; private set; }

        /// <summary>
        /// Called by NGUI's click message. With no action set, it logs the object and active scene
        /// names instead.
        /// </summary>
        private void OnClick()
        {
            if (action != null)
            {
                action();
            }
            else
            {
                Debug.LogErrorFormat(
                    "not set action for button, Obj: {0}, Scene {1}",
                    transform.GetObjName(),
                    SceneManager.GetActiveScene().name);
            }
        }

        public void SetButton(Action action)
        {
            this.action = action;
        }

        public void SetLabelText(string text)
        {
            // A missing label is ignored.
            if (label)
            {
                label.text = text;
            }
        }
    }
}
