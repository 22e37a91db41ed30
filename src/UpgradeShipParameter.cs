/*
 * One row of the ship upgrade panel for a single parameter type. It shows an icon, a label with
 * the current value plus the gain from the next upgrade, a two-part progress bar, and an upgrade
 * button priced with the next upgrade cost. Ship and template are read through the garage scene's
 * upgrade panel, so the row draws whatever ship that panel currently holds. SetParameterType
 * activates the row and redraws it; UpdateParameter redraws only active rows. For an unowned ship
 * only the template value is shown, and the bars and button are hidden.
 */
using TorriRex.Model;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.Garage;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.UpgradeShip
{
    public class UpgradeShipParameter : MonoBehaviour
    {
        public ShipParameterType ParamType
        {
            get;
            private set;
        }
        [SerializeField]
        private int _maxProgressWidth = 100;
        [SerializeField]
        private int _progressHeight = 21;

        [SerializeField]
        private UISprite _substrate;
        [SerializeField]
        private UISprite _icon;
        [SerializeField]
        private TMPro.TextMeshPro _label;
        [SerializeField]
        private Color _imprValueColor;

        [SerializeField]
        private UISprite _currentProgressBar;
        [SerializeField]
        private UISprite _nextLvlProgressBar;
        [SerializeField]
        private int _minProgressWidth;
        [SerializeField]
        private UpgradeShipParameterButton _upgradeButton;
        [SerializeField]
        private UIWidget _widget;
        public UIWidget Widget
        {
            get
            {
                return _widget;
            }
        }

        public UpgradeShipParameterButton UpgradeButton { get { return _upgradeButton; } }

        /// <summary>
        /// Looked up from the garage scene on every access, not kept from whichever panel created
        /// this row.
        /// </summary>
        private ShipPanelBase _upgradeShipPanel
        {
            get
            {
                return Share.GarageScene.upgradeShipPanel;
            }
        }

        private void Start()
        {
            // Links the button back to this row; the button's ParamType and tooltip go through
            // this reference.
            _upgradeButton.ParameterController = this;
        }
        

        private void UpdateAll()
        {
            var ship = _upgradeShipPanel.Ship;

            if (ship != null)
            {
                var upgradeCost = ship.GetUpgradeCost(ParamType);
                // A null cost means no further upgrade exists, so the bar is drawn at full width
                // with no next-level segment and no button.
                if (upgradeCost == null)
                {
                    GUIUtils.SetActive(false, _upgradeButton, _nextLvlProgressBar);
                    GUIUtils.SetActive(true, _currentProgressBar);
                    _currentProgressBar.width = _maxProgressWidth;
                    _currentProgressBar.height = _progressHeight;
                }
                else
                {
                    GUIUtils.SetActive(true, _upgradeButton, _currentProgressBar, _nextLvlProgressBar);
                    _upgradeButton.SetButton(upgradeCost.Value);

                    // The shine changes only once the tutorial is finished; during the tutorial it
                    // is left as it is.
                    if (Share.Client.User.IsTutorialDone)
                    {
                        if (Share.Client.User.Wallet.CanPay(upgradeCost.Value))
                            _upgradeButton.ShineAnimation.StartAnimation();
                        else
                            _upgradeButton.ShineAnimation.StopAnimation();
                    }

                    var curLvl = ship.GetGrade(ParamType);
                    var maxLvl = ship.Template.GetParam(ParamType).maxGrade;

                    // Example: grade 2 of 5 with widths 10..100 gives progress 0.4 and a current
                    // bar of Lerp(10,100,0.4)=46. The next step is 0.2 of the range, so Lerp gives
                    // 28, and 28-10-1=17 becomes the width modifier. On the last step the code
                    // adds 1 instead of subtracting it, so that step gives 19.
                    var curLvlProgress = (float) curLvl/maxLvl;

                    var curProgWidth = (int)Mathf.Lerp(_minProgressWidth, _maxProgressWidth, curLvlProgress);
                    _currentProgressBar.width = curProgWidth;
                    _currentProgressBar.height = _progressHeight;
                    var nextLvlProgress = (float)(curLvl + 1) / maxLvl;
                    int nextProgressRelativeWidth;
                    if (curLvl == maxLvl-1)
                    {
                        nextProgressRelativeWidth = (int) Mathf.Lerp(_minProgressWidth, _maxProgressWidth,
                            nextLvlProgress - curLvlProgress) - _minProgressWidth+1;
                    }
                    else
                    {
                        nextProgressRelativeWidth = (int) Mathf.Lerp(_minProgressWidth, _maxProgressWidth,
                            nextLvlProgress - curLvlProgress) - _minProgressWidth-1;
                    }
                    GUIUtils.ResetAnchor(_nextLvlProgressBar, widthModifier: nextProgressRelativeWidth);
                }
            }
            else
            {
                GUIUtils.SetActive(false, _upgradeButton, _currentProgressBar, _nextLvlProgressBar);
            }
            UpdateLabel();
        }
        
        /// <summary>
        /// Maxed parameters show only the integer value. Otherwise a gain under 1 shows both
        /// numbers with one decimal, as in "12.3+0.5". Larger gains show truncated integers: 120.7
        /// to 135.2 gives "120+15". The gain text is colored with _imprValueColor.
        /// </summary>
        private void UpdateLabel()
        {
            var ship = _upgradeShipPanel.Ship;
            string labelText;
            if (ship != null)
            {
                var value = ArenaUtils.GetParameterValue(ship, ParamType);
                if (ship.IsParameterMaxed(ParamType))
                {
                    labelText = string.Format("{0}: {1}",
                        Unity.Localization.Lang.Instance["ShipParametersCommon", ParamType.ToString()],
                        (int)value);
                }
                else
                {
                    
                    var nextValue = ArenaUtils.GetParameterNextValue(ship, ParamType);

                    if (nextValue - value < 1.0f)
                    {
                        labelText = string.Format("{0}: {1}{2}",
                                                  Unity.Localization.Lang.Instance["ShipParametersCommon", ParamType.ToString()],
                                                  value.ToString("0.0"),
                                                  GUIUtils.TextMeshColoredString(string.Format("+{0}", (nextValue - value).ToString("0.0")), _imprValueColor));
                    }
                    else
                    {
                        labelText = string.Format("{0}: {1}{2}",
                                         Unity.Localization.Lang.Instance["ShipParametersCommon", ParamType.ToString()],
                                         (int)value,
                                         GUIUtils.TextMeshColoredString(string.Format("+{0}", (int)nextValue - (int)value), _imprValueColor));
                    }
                    
                }
            }
            else
            {
                // Unowned ship: shows the template's value with no gain.
                var shipTemplate = _upgradeShipPanel.ShipTemplate;
                labelText = string.Format("{0}: {1}",
                                          Unity.Localization.Lang.Instance["ShipParametersCommon", ParamType.ToString()],
                                          ArenaUtils.GetParameterValue(shipTemplate, ParamType));
            }

            // Weapon parameters get the localized Dps suffix, whichever branch built the text.
            if(ShipParameterTypeUtils.IsWeapon(ParamType))
            {
                labelText += string.Format(" ({0})", Unity.Localization.LangUtils.Lang("ShipParametersCommon.Dps"));
            }

            _label.text = labelText;
        }

        public void UpdateParameter()
        {
            // Rows hidden by the panel for being surplus are skipped here.
            if (gameObject.activeSelf)
            {
                UpdateAll();
            }
        }

        public void SetParameterType(ShipParameterType type)
        {

            // The row is activated before UpdateAll, so a row hidden for a previous ship shows
            // again with fresh values.
            GUIUtils.SetActive(true, this);
            ParamType = type;
            UpdateAll();

            _icon.spriteName = UnityConfigs.SpriteNames.GetShipParameterSpriteName(ParamType);

            
        }
    }
}
