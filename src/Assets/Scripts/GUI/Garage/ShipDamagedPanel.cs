/*
 * Banner for the user's current ship while it is broken. Every frame it refreshes the remaining
 * repair time and gold price, and switches the button and price presets by whether the wallet can
 * pay. It hides itself once the ship is no longer broken. BuyRepair calls the garage's BuyRepair
 * with false first and, on Ok, again with true; any other result opens the buy-gold panel.
 */
using CONFIG;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.Configs;
using Unity.Localization;

namespace UnityClient.GUI_Scripts.Garage
{
    using UIEntry = CONFIG.GUIConfigs;

    using Pathfinding.Serialization.JsonFx;

    using ArenaUtils = UnityClient.Utility.ArenaUtils;
    using BackgroundController = UnityClient.Drawing.BackgroundController;
    using Client = UnityClient.Managers.Client;
    using DevelopManager = UnityClient.Managers.DevelopManager;
    using SceneManager = UnityClient.Managers.GarageSceneManager;
    using StatManager = UnityClient.Managers.StatManager;
    using TimeUtils = Unity.Localization.TimeUtils;
    using Types = TorriRex.Model.Types;
    using UIConfigs = CONFIG.GUIConfigs;
    using OpeningSource = UnityClient.Managers.GarageSceneManager.OpeningSource;


    using UnityEngine;


        class ShipDamagedPanel : MonoBehaviour
        {
            [SerializeField] TMPro.TextMeshPro _label;

            [SerializeField] TMPro.TextMeshPro _buttonLabel;
            [SerializeField] TMPro.TextMeshPro _priceLabel;
            [SerializeField] private LabelPreset _repairAvailableLabelPreset = LabelPreset.GreenButton;
            [SerializeField] private LabelPreset _repairUnavailableLabelPreset = LabelPreset.GreenButtonUnavailable;
            [SerializeField] private LabelPreset _repairAvailablePricePreset = LabelPreset.CurrencyHL;
            [SerializeField] private LabelPreset _repairUnavailablePricePreset = LabelPreset.CurrencyUnavailableHL;


            /// <summary>
            /// Read fresh on each access, so switching the current ship switches what the banner
            /// shows.
            /// </summary>
            Ship ship
            {
                get { return Share.Client.User.CurrentShip; }
            }

            void Update()
            {
                if (ship.IsBroken())
                {
                    _label.text = LangUtils.Lang<string>("Entries.ShipDamaged", TimeUtils.ToUiStringMinSec(ship.RepairTime - System.DateTime.UtcNow));

                    {
                        // The cost is computed for the current time, so it is recalculated every
                        // frame along with the timer.
                        var repairCoast = ship.RepairCost(System.DateTime.UtcNow);
                        _priceLabel.text = repairCoast[Currency.Gold].ToString();
                        bool playerCANBuy = Share.Client.User.Wallet.CanPay(repairCoast);
						
						// The available and unavailable presets are inspector fields. CanPay on
						// the full cost, not only the gold part, decides which preset applies.
						_buttonLabel.GetComponent<LabelConfiguratorNGUI>().SetPreset(playerCANBuy ? _repairAvailableLabelPreset : _repairUnavailableLabelPreset);

						_priceLabel.GetComponent<LabelConfiguratorNGUI>().SetPreset(playerCANBuy ? _repairAvailablePricePreset : _repairUnavailablePricePreset);
					}
                }
                else
                {
                    GUIUtils.SetActive(false, this);
                }
            }

            public void BuyRepair()
            {
                // The result code of the false call decides the path. Ok repeats the call with
                // true, refreshes the GUI and hides the banner. Any other code opens the buy-gold
                // panel with the not-enough-money source.
                var code = Share.Client.Garage.BuyRepair(ship.Id, false);
                if (code == OperationResult.Ok)
                {
					Share.Client.Garage.BuyRepair(ship.Id, true);
                    Share.GarageScene.UpdateGUI();
                    GUIUtils.SetActive(false, this); 
                }
                else
                {
                    Share.GarageScene.OpenBuyGoldPanel(OpeningSource.NotEnoughMoneyButton); 
                }

            }
        }
}
