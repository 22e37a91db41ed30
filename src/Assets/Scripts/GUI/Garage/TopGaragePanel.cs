/*
 * Runs the garage's top bar: currency counters, premium, the play button and a back button.
 * SetState shows play in the hangar and back elsewhere, and wires back to close the ships tree or
 * the upgrade panel. CheckState works out the state from which of those panels is active. Play
 * checks in turn for a running battle, a pending restart, an invalid nickname, a broken ship and a
 * fight search already under way before it sends a fight request.
 */
using TorriRex.Model.Types;
using Unity.Localization;
using UnityClient.Managers;
using UnityClient.Tutorial;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    internal class TopGaragePanel : MonoBehaviour
    {
        /// <summary>
        /// Hangar is the default state, set in Awake. The other two states each match a garage
        /// panel that the back button closes.
        /// </summary>
        protected enum GarageGuiState { Angar, ShipsTree, UpgradeShip, }

        [SerializeField] protected CurrencyEntryController Silver;
        [SerializeField] protected CurrencyEntryController Stars;
        [SerializeField] protected CurrencyEntryController Gold;
        [SerializeField] private UIButton _playButton;
        [SerializeField] protected UIButton SettingsButton;
        [SerializeField] private UIButton _backButton;
        [SerializeField] private PremiumAccountComponent _premium;

        /// <summary>
        /// Gives subclasses access to the premium component so they can show or hide it by state.
        /// </summary>
        protected PremiumAccountComponent Premium { get { return _premium; } }

        protected virtual void Awake()
        {
            Silver.Set(Currency.Money);
            Stars.Set(Currency.Stars);
            Gold.Set(Currency.Gold);
            SetState(GarageGuiState.Angar);
            GUIUtils.SetOnClickAction(_playButton, Play, false);
        }

        /// <summary>
        /// Confirm handler for the nickname prompt: hides the avatar and opens the nickname panel.
        /// </summary>
        private static void AvatarRequestNickConfirmAction()
        {
            Share.GarageScene.scenarioAvatar.Hide();
            GUIUtils.SetActive(true, Share.GarageScene.chooseNickPanel);
        }

        protected virtual void SetState(GarageGuiState state)
        {
            var inAngar = state == GarageGuiState.Angar;
            GUIUtils.SetActive(inAngar, _playButton);
            GUIUtils.SetActive(!inAngar, _backButton);

            if (!inAngar)
            {
                var panel = state == GarageGuiState.ShipsTree
                    ? Share.GarageScene.shipsTree.gameObject
                    : Share.GarageScene.upgradeShipPanel.gameObject;
                // The panel is captured per call, so back closes the panel chosen for this state.
                GUIUtils.SetOnClickAction(_backButton, () => GUIUtils.SetActive(false, panel), false);
            }

            Silver.UpdateAnchors();
            Stars.UpdateAnchors();
            Gold.UpdateAnchors();
        }

        internal void CheckState()
        {
            var garage = Share.GarageScene;
            // If the garage or either panel is missing, it logs which ones are null and leaves the
            // current state unchanged.
            if (garage == null || garage.upgradeShipPanel == null || garage.shipsTree == null)
            {
                Debug.LogErrorFormat("Cant check state of garage top panel, is garage null {0}, is ship panel null {1}, is ships tree panel null {2}",
                    garage == null, garage == null ? string.Empty : (garage.upgradeShipPanel == null).ToString(), garage == null ? string.Empty : (garage.shipsTree == null).ToString());
                return;
            }
            // The upgrade panel takes priority over the ships tree when both are active, and when
            // neither is active the state is the hangar.
            SetState(garage.upgradeShipPanel.gameObject.activeSelf ? GarageGuiState.UpgradeShip
                : garage.shipsTree.gameObject.activeSelf ? GarageGuiState.ShipsTree : GarageGuiState.Angar);
        }

        internal virtual void UpdatePanel(float duration = 2)
        {
            Silver.UpdateValue(duration);
            Stars.UpdateValue(duration);
            Gold.UpdateValue(duration);
            Premium.UpdateComponent();
        }

        /// <summary>
        /// Turns the colliders of the back and premium buy buttons on or off without changing
        /// whether they are visible.
        /// </summary>
        internal void SetNonShopButtonsState(bool active)
        {
            _backButton.GetComponent<BoxCollider>().enabled = active;
            _premium.BuyButton.GetComponent<BoxCollider>().enabled = active;
        }

        public void Play()
        {
            // The checks run in order, and the first one that applies ends the call.
            if (Share.CurrentBattle != null) return;
            if (Share.AwaitingRestart) Share.GarageScene.NoFightingBeforeRestart();
            else if (!TorriRex.Model.User.IsValidNick(Share.Client.User.NickName))
            {
                var avatar = Share.GarageScene.scenarioAvatar;
                avatar.Move(AvatarPosition.Left);
                avatar.SetText(Lang.Instance["BadNick.NickRequired"], true);
                avatar.SetConfirmAction(AvatarRequestNickConfirmAction);
            }
            else if (Share.Client.User.CurrentShip.IsBroken())
            {
                GUIUtils.SetActive(true, Share.GarageScene.repairShipPanel);
                Share.GarageScene.repairShipPanel.SetPanel(Share.Client.User.CurrentShipId);
            }
            else
            {
                // The click is reported before the awaiting check, so repeated clicks during a
                // search are counted too.
                UnityClient.Managers.StatManager.OnClickPlayButton(Share.Client.Rooms.AwaitingFight);
                if (Share.Client.Rooms.AwaitingFight) return;

                var inst = DevelopManager.Instance;
                // Debug settings feed the fight request, and a non-zero base rating from
                // DevelopManager replaces the user's rating.
                Share.Client.Rooms.Fight(inst.DebugFight, inst.Bots, inst.BaseRating != 0 ? inst.BaseRating : Share.Client.User.Rating);
                GUIUtils.SetActive(true, Share.GarageScene.AwaitingGamePanel);
                Share.GarageScene.UpdateGUI();
            }
        }
    }
}
