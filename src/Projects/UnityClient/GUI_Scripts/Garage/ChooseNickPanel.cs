/*
 * Lets the player pick a nickname. Awake clears a stored nick that fails validation, fills the
 * input with the current nick and wires the OK button; Enter does the same as OK. Submitted text
 * is trimmed and checked by CheckNick. An accepted nick is sent to the garage, the garage GUI is
 * refreshed, the panel hides and onChange fires. A rejected nick shows a localized reason for
 * _tooltipDuration seconds. While the player types, OnChange shows illegal-character errors at
 * once and hides errors under the rules described there.
 */
using System;
using System.Collections.Generic;
using Module.Log;
using UnityEngine;
using Unity.Localization;
using System.Collections;

namespace UnityClient.GUI_Scripts.Garage
{
    public class ChooseNickPanel : MonoBehaviour
    {
        [SerializeField]
        private ActionButton _okButton;


        [SerializeField]
        private UIInput _input;

        [SerializeField]
        private TMPro.TextMeshPro _errorLabel;

        [SerializeField]
        private UISprite _borders;

        [SerializeField]
        private float _tooltipDuration = 3;


        public Action<int, int> OnSetNick;

        public event Action onChange;

        private Coroutine _disableRoutine;

        private string _illegalCharactersErrorText;

        public UISprite borders { get { return _borders; } }

        /// <summary>
        /// Counts every submit attempt, accepted or rejected.
        /// </summary>
        public int Counter { get; private set; }

        /// <summary>
        /// Records the reason for the first rejection in this panel's lifetime; later rejections do
        /// not overwrite it.
        /// </summary>
        internal RejectReason FirstRejectReason { get; private set; }

        internal enum RejectReason
        {
            OK,
            NickShort,
            NickLong,
            NickIllegalChars,
            Rude,
        }

        private void Awake()
        {
            // A stored nick that fails validation is cleared so the input does not start with an
            // unusable value.
            if(CheckNick(Share.Client.User.NickName) != RejectReason.OK)
            {
                Share.Client.User.ChangeNick(string.Empty);
            }


            _input.label.text = Share.Client.User.NickName;

            _okButton.SetButton(() => { OnSubmit(_input.label.text); });

            FirstRejectReason = RejectReason.OK;

            // Cached because OnChange needs this text on every edit.
            _illegalCharactersErrorText = RejectNickText(RejectReason.NickIllegalChars);
        }

        private void OnEnable()
        {
            _input.isSelected = true;
        }

        private void Update()
        {
            // Enter on either the main keyboard or the keypad submits the same way as the OK
            // button.
            if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnSubmit(_input.label.text); 
            }
        }

        /// <summary>
        /// Illegal characters show their error while typing. If no timed tooltip is running, the
        /// label is hidden for any other result. If a timed tooltip is running, it stays up until
        /// the nick becomes valid.
        /// </summary>
        public void OnChange()
        {
            var reason = CheckNick(_input.label.text.Trim());

            if(reason == RejectReason.NickIllegalChars)
            {
                _errorLabel.text = _illegalCharactersErrorText;
                GUIUtils.SetActive(true, _errorLabel);
            }
            else if(_disableRoutine == null)
            {
                GUIUtils.SetActive(false, _errorLabel);
            }
            else if(reason == RejectReason.OK)
            {
                _disableRoutine = null;
                GUIUtils.SetActive(false, _errorLabel);
            }
        }

        private void OnSubmit(string input)
        {
            Counter++;

            // Trimmed before the check and before saving, so surrounding spaces never reach the
            // stored nick; OnChange trims the same way.
            input = input.Trim();
            var reason = CheckNick(input);

            if(reason == RejectReason.OK)
            {
                Share.Client.Garage.ChangeNick(input);
                Share.GarageScene.UpdateGUI();
                GUIUtils.SetActive(false, this);
                if(onChange != null)
                {
                    onChange();
                }
            }
            else
            {
                RejectNick(reason);
            }
        }

        /// <summary>
        /// Checks run in order: full validity, then disallowed symbols, then length. For example,
        /// "ab" with allowed symbols gives NickShort. A nick with allowed symbols and length 4 to
        /// 16 that still fails validation falls back to NickIllegalChars.
        /// </summary>
        private RejectReason CheckNick(string nick)
        {

            if(TorriRex.Model.User.IsValidNick(nick))
            {
                return RejectReason.OK;
            }

            if(!TorriRex.Model.User.AllSymbolsAvailable(nick))
            {
                return RejectReason.NickIllegalChars;
            }

            if(nick.Length < 4)
            {
                return RejectReason.NickShort;
            }

            if(nick.Length > 16)
            {
                return RejectReason.NickLong;
            }

            return RejectReason.NickIllegalChars;
        }

        private string RejectNickText(RejectReason reason)
        {
            // The lookup uses the reason's enum name, for example NickShort, together with the
            // BadNick and WrongNick keys.
            return Lang.Instance.GetOrDefaultKey("BadNick", reason.ToString(), "WrongNick");
        }

        private void RejectNick(RejectReason reason)
        {
            var reasonToTip = RejectNickText(reason);


            GUIUtils.SetActive(true, _errorLabel);  
            _errorLabel.text = reasonToTip;

            // The previous hide timer is stopped so it cannot hide this new message before its own
            // full duration.
            if(_disableRoutine != null)
            {
                StopCoroutine(_disableRoutine);
            }
            _disableRoutine = StartCoroutine(DisableTooltipRoutine(_tooltipDuration));

            if(FirstRejectReason == RejectReason.OK)
            {
                FirstRejectReason = reason;
            }
        }

        private IEnumerator DisableTooltipRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            GUIUtils.SetActive(false, _errorLabel);
            _disableRoutine = null;
        }

        /// <summary>
        /// A non-empty nick counts as chosen unless it is the "%unnamed%" placeholder value.
        /// </summary>
        public bool ChangedNickBefore()
        {
            var nick = Share.Client.User.NickName;
            return !string.IsNullOrEmpty(nick) && nick != "%unnamed%";
        }
    }
}
