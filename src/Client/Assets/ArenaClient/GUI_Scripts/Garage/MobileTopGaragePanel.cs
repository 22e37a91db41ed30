/*
 * Mobile top bar of the garage, extending TopGaragePanel with a user name, an account-type label,
 * shop, achievements and settings buttons, and a right-aligned currency row. Awake wires the
 * buttons and sets the account label. UpdatePanel refreshes the name, the account type and the
 * achievements button, then repositions the currencies through ResetWallet. For premium users a
 * coroutine rewrites the account label once a second with the remaining premium time, and its
 * stored handle keeps at most one such loop running.
 */
using System.Collections;
using Unity.Localization;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    class MobileTopGaragePanel : TopGaragePanel
    {
        // from NGUI
        [SerializeField] private UIWidget _walletWidget;
        [Tooltip("f(x) = v2.x*x+v2.y")]//посчитали две точки, взяли на них значения, нашли коэффициенты, обнаружили, что они линейны 
        [SerializeField] private Vector2 _widthCalcParams;
        /// <summary>
        /// The bool only carries the InspectorButton attribute naming ResetWallet; its value is
        /// never read in this class.
        /// </summary>
        [SerializeField, UnityClient.Utility.InspectorButton("ResetWallet")] private bool _resetWallet;

        [SerializeField] private UIButton _shopButton;
        [SerializeField] private TMPro.TextMeshPro _userNameLabel;
        [SerializeField] private TMPro.TextMeshPro _accountTypeLabel;
        [SerializeField] private UIButton _upgradeAccountButton;
        [SerializeField] private Achievements.OpenAchievsButton _achievesButton;

        private Coroutine _updateAccountTypeCoroutine;

        protected override void Awake()
        {
            base.Awake();

            GUIUtils.SetActive(true, _userNameLabel, _accountTypeLabel);
            GUIUtils.SetActive(false, _upgradeAccountButton);
            SetAccountTypeLabel();

            GUIUtils.SetOnClickAction(_shopButton, Share.GarageScene.OpenShop, false);
            GUIUtils.SetOnClickAction(_upgradeAccountButton, Share.GarageScene.buyPremiumPanel.Open, false);
            GUIUtils.SetOnClickAction(_achievesButton.Button, Share.GarageScene.Gui.OpenAchieves, false);

            if (SettingsButton != null)
            {
                GUIUtils.SetOnClickAction(SettingsButton, () => GUIUtils.SetActive(true, Share.GarageScene.Gui.SettingsPanel), false);
            }
        }
        private void SetAccountTypeLabel()
        {
            // For premium users the refresh loop starts only if none is running, so repeated
            // UpdatePanel calls do not stack loops; other users get the fixed standard-account
            // text.
            if (Share.Client.User.Premium)
            {
                if (_updateAccountTypeCoroutine == null)
                {
                    _updateAccountTypeCoroutine = StartCoroutine(UpdateAccountTypeRoutine());
                }
            }
            else
            {
                _accountTypeLabel.text = LangUtils.Lang("Entries.StandartAccount");
            }
        }

        private IEnumerator UpdateAccountTypeRoutine()
        {
            while (Share.Client.User.Premium)
            {
                _accountTypeLabel.text = string.Format("{0} {1}", LangUtils.Lang("Entries.PremiumAccount"), TimeUtils.ToUiString(Share.Client.User.GetPremiumDuration(), string.Empty, false, true));
                yield return new WaitForSeconds(1);
            }
            // Clearing the handle once premium ends lets a later SetAccountTypeLabel call start a
            // new loop or write the standard text.
            _updateAccountTypeCoroutine = null;
        }

        protected override void SetState(GarageGuiState state)
        {
            base.SetState(state);
            // The achievements button shows only in the Angar state, while shop and settings stay
            // visible in every state.
            bool angar = state == GarageGuiState.Angar;
            GUIUtils.SetActive(angar, _achievesButton);
            GUIUtils.SetActive(true, _shopButton, SettingsButton);
        }

        internal override void UpdatePanel(float duration = 2)
        {
            base.UpdatePanel(duration);

            _userNameLabel.text = Share.Client.User.NickName ?? "new user";

            SetAccountTypeLabel();
            _achievesButton.UpdateButton();
            ResetWallet();
        }

        //we just need to set correct position for currencies
        public void ResetWallet()
        {
            // Widths are estimated from character count with the linear fit in _widthCalcParams
            // (width = x * length + y), then the currencies are packed leftward from the right
            // edge: gold, then stars, then silver. Example: fullWidth 400, x 10, y 20 and labels
            // of 5, 3 and 4 characters give widths 70, 50 and 60, so gold sits at 330, stars at
            // 280 and silver at 220.
            int fullWidth = _walletWidget.width;
            float silverWidth = Silver.Label.text.Length * _widthCalcParams.x + _widthCalcParams.y;
            float starsWidth = Stars.Label.text.Length * _widthCalcParams.x + _widthCalcParams.y;
            float goldWidth = Gold.Label.text.Length * _widthCalcParams.x + _widthCalcParams.y;

            Gold.transform.localPosition = new Vector3(fullWidth - goldWidth, 0);
            Stars.transform.localPosition = new Vector3(fullWidth - goldWidth - starsWidth, 0);
            Silver.transform.localPosition = new Vector3(fullWidth - goldWidth - starsWidth - silverWidth, 0);
        }
    }
}
