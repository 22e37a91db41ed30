using System;
using Unity.Localization;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    /// <summary>
    /// Script that allows to show panel and enter in it error messages, like "you are dead" and so on. It is also indicates error when player
    /// trying to enter unavailable in current version racing. It is also have button with another action (only in multiple other places).
    /// </summary>
    public class MessagePanel : MonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshPro _label;             //show error string here
        [SerializeField] private string _defaultEntry;         //default message in case entered message is null
        [SerializeField] private UIButton _button;             //button to do another action or close panel (panel can be closed by just clicking on it)
        [SerializeField] private TMPro.TextMeshPro _buttonLabel;
        [SerializeField] private UIButton _okButton;             //button to call action
        [SerializeField] private TMPro.TextMeshPro _okButtonLabel;
        [SerializeField] private UIButton _cancelButton;             //button to close card
        [SerializeField] private TMPro.TextMeshPro _cancelButtonLabel;
        

        private Action[] _buttonActions;                

        private void Awake()
        {
            GUIUtils.SetOnClickAction(_button, ButtonClickHandler, false);
            // The cancel button is optional. When present, it always closes the panel.
            if (_cancelButton != null) GUIUtils.SetOnClickAction(_cancelButton, Disable, false);
        }

        private void EnableButton(string buttonText, params Action[] buttonActions)
        {
            if (_buttonLabel)
            {
                _buttonLabel.text = buttonText;
            }

            // Replaces any earlier actions. The single button is shown and the dialog buttons are
            // hidden.
            _buttonActions = buttonActions;
            GUIUtils.SetActive(true, _button);
            GUIUtils.SetActive(false, _okButton, _cancelButton);
        }

        public void Enable(string msg, bool enableButton)
        {
            GUIUtils.SetActive(true, this);
            // A null or empty message falls back to the localized _defaultEntry.
            _label.text = string.IsNullOrEmpty(msg) ? LangUtils.Lang(_defaultEntry) : msg;
            if (enableButton)
            {
                // The default button only closes the panel.
                EnableButton(LangUtils.Lang("Common.OK"), Disable);
            }
            else
            {
                GUIUtils.SetActive(false, _button, _okButton, _cancelButton);
            }
        }

        public void Enable(string msg, string buttonText, Action buttonAction)
        {
            GUIUtils.SetActive(true, this);
            // The message is used as given, with no fallback. The panel closes only if
            // buttonAction does that itself.
            _label.text = msg;
            EnableButton(buttonText, buttonAction);
        }

        public void EnableDialog(string msg, Action okButtonAction, string okButtonText)
        {
            // Dialog mode shows OK and cancel and hides the single button. The OK label text is
            // required here.
            GUIUtils.SetActive(true, this, _okButton, _cancelButton);
            GUIUtils.SetActive(false, _button);
            _label.text = msg;
            GUIUtils.SetOnClickAction(_okButton, okButtonAction, false);
            _okButtonLabel.text = okButtonText;
        }

        public void Disable()
        {
            GUIUtils.SetActive(false, this);
        }

        public void ButtonClickHandler()
        {
            // Runs the stored actions in the order they were given. Nothing happens if no button
            // was set up.
            if (_buttonActions != null)
            {
                for (int i = 0; i < _buttonActions.Length; i++)
                {
                    _buttonActions[i]();
                }
            }
        }
    }
}
