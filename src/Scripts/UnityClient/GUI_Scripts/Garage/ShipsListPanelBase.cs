/*
 * Places a fixed pool of ship elements in a horizontal row, one per owned ship, hides the unused
 * ones, and enables scrolling only when the row does not fit. Awake builds the row, wires the
 * button that opens the ship tree and localizes its text. UpdatePanel either rebuilds the row or
 * just refreshes the shown elements. In both cases it toggles the notification sprite by whether
 * the user can buy new ships.
 */
using TorriRex.Model;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.Managers;
using UnityEngine;
using Unity.Localization;
using UnityClient.Utility;
using Debug = UnityEngine.Debug;

namespace UnityClient.GUI_Scripts.Garage {
    using TMPro;
    using UnityClient;
    

    class ShipsListPanelBase: MonoBehaviour {
        [SerializeField] private UIScrollView _shipsScroll;
        [SerializeField] private MobileShipElement[] _ships;
        /// <summary>
        /// Horizontal spacing between elements, also added to the left edge of the view for the
        /// first element.
        /// </summary>
        [SerializeField] protected float Offset;
        [SerializeField] private UIButton _shipsTreeButton;
        [SerializeField] private UISprite _buttonNotific;
        [SerializeField] private TextMeshPro _shipsTreeButtonLabel;
        [SerializeField] private TextMeshPro _appVersionLabel;
        [InspectorButton("ResetShipElements")] [SerializeField]private bool _resetShipElements;
        /// <summary>
        /// Number of pool elements assigned to owned ships. A rebuild sets it, and the refresh path
        /// reads it.
        /// </summary>
        protected int ShipsNum;

        private bool _animationPlayed;

        /// <summary>
        /// Left edge of the visible area plus one Offset: with an 800-wide view and Offset 100, the
        /// first element sits at -300.
        /// </summary>
        protected virtual float LeftPos {
            get { return -_shipsScroll.GetComponent<UIPanel>().GetViewSize().x / 2 + Offset; }
        }

        internal TextMeshPro AppVersionLabel {
            get { return _appVersionLabel; }
        }

        protected virtual void Awake() {
            UpdatePanel(true);

            _shipsTreeButton.SetOnClickAction(
                () => GUIUtils.SetActive(true, Share.GarageScene.shipsTree)
            );
            
            _shipsTreeButtonLabel.text = Unity.Localization.LangUtils.Lang("Entries.AllShipsButtonText");
        }

        /// <summary>
        /// Element i goes to LeftPos + i * Offset, giving -300, -200 and -100 for three ships with
        /// the numbers above. Elements from ShipsNum on are hidden.
        /// </summary>
        protected virtual void RelocateElements() {
            float left = LeftPos;
            for (int i = 0; i < ShipsNum; i++) {
                GUIUtils.SetActive(true, _ships[i]);
                _ships[i].transform.localPosition = new Vector3(left + i * Offset, 0);
            }
            for (int i = ShipsNum; i < _ships.Length; ++i) {
                GUIUtils.SetActive(false, _ships[i]);
            }
        }
        
        
        /// <summary>
        /// The rebuild path needs the pool to hold at least as many elements as there are owned
        /// ships, since it indexes _ships by the running count. Scrolling turns on only when the
        /// row plus one spare Offset is wider than the view. For example, 7 ships at Offset 100
        /// need 800, so an 800 view stays fixed and a 790 view scrolls.
        /// </summary>
        internal virtual void UpdatePanel(bool rebuildPanel) {
            if(rebuildPanel) {
                ShipsNum = 0;
                foreach(ShipId shipId in Share.Client.User.Ships.Ids()) {
                    _ships[ShipsNum++].Set(shipId);
                }
                RelocateElements();

                float panelWidth = _shipsScroll.GetComponent<UIPanel>().GetViewSize().x;
                _shipsScroll.enabled = (panelWidth < (ShipsNum + 1) * Offset);
            } else {
                // Keeps the current ship assignment and only updates each shown element.
                for(int i = 0; i < ShipsNum; i++) {
                    _ships[i].UpdateElement();
                }
            }
            GUIUtils.SetActive(Share.Client.User.Ships.CanBuyNewShips(), _buttonNotific);
        }
    }
}
