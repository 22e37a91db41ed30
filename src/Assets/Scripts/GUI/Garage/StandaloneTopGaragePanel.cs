/*
 * Top garage bar variant that always shows the full-screen button. On each state change it also
 * swaps the background roots, shows premium and achievements only in the hangar, and re-anchors
 * the wallet.
 */
using Unity.Linq;
using UnityClient.GUI_Scripts.Achievements;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    internal class StandaloneTopGaragePanel : TopGaragePanel
    {
        [SerializeField] private UIWidget _walletRootWidget;
        [SerializeField] private OpenAchievsButton _achievesButton;
        [SerializeField] private UIButton _fullScreenButton;
        [SerializeField] private GameObject _angarBgRoot;
        [SerializeField] private GameObject _panelsBgRoot;

        /// <summary>
        /// Wallet anchor offsets, absolute and relative, with one pair for the hangar and one for
        /// the other panels; they are passed to ResetAnchor as they stand.
        /// </summary>
        private readonly Vector4 _angarWalletAnchorAbsParams = new Vector4(0, 0, -54, -7);
        private readonly Vector4 _angarWalletAnchorRelParams = new Vector4(0.02f, 0.4f, 1f, 1f);
        private readonly Vector4 _panelsWalletAnchorAbsParams = new Vector4(0, 0, -57, -4);
        private readonly Vector4 _panelsWalletAnchorRelParams = new Vector4(0.3f, 0.7f, 1f, 1f);

        protected override void Awake()
        {
            base.Awake();
            GUIUtils.SetActive(true, _fullScreenButton);
        }

        protected override void SetState(GarageGuiState state)
        {
            base.SetState(state);

            var inAngar = state == GarageGuiState.Angar;
            GUIUtils.SetActive(inAngar, Premium, _achievesButton);
            _angarBgRoot.SetActive(inAngar);
            _panelsBgRoot.SetActive(!inAngar);
            if (inAngar) GUIUtils.ResetAnchor(_walletRootWidget, _angarWalletAnchorAbsParams, _angarWalletAnchorRelParams);
            else GUIUtils.ResetAnchor(_walletRootWidget, _panelsWalletAnchorAbsParams, _panelsWalletAnchorRelParams);
            // Anchors are recomputed at once, so the wallet moves in the same frame as the state
            // change.
            _walletRootWidget.UpdateAnchors();
        }

        internal override void UpdatePanel(float duration = 2)
        {
            base.UpdatePanel(duration);
            // Also refreshes the achievements button after the currency and premium updates.
            _achievesButton.UpdateButton();
        }
    }
}
