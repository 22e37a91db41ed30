/*
 * Keeps inspector-assigned references to the garage scene's panels and exposes most of them as
 * read-only properties for other code. Awake sets which test panels are visible from
 * DevelopManager flags and shows the loading panel. Start waits one frame and then refreshes the
 * panels through UpdateGui, which can also be called again later. On mobile, Update opens or
 * closes an exit confirmation when Escape is pressed. The public Open methods show either a panel
 * held here or one reached through Share.GarageScene.
 */
using System.Collections;
using System.Linq;
using SharedLibrary;
using Unity.Localization;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Achievements;
using UnityClient.GUI_Scripts.Garage;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityEngine;

namespace UnityClient.Managers
{
    class GarageSceneGui : MonoBehaviour
    {
        [SerializeField]
        private TopGaragePanel _topPanel;

        [SerializeField]
        private UIButton _setingsButton;

        [SerializeField]
        private SettingsPanel _settingsPanel;

        [SerializeField]
        private ShipSummaryPanel _shipSummaryPanel;

        [SerializeField]
        private ShipsListPanelBase _shipsListPanel;

        [SerializeField]
        private BuySlotPanel _buySlotPanel;

        [SerializeField]
        private ShipPanelBase _shipPanel;

        [SerializeField]
        private SellShipPanel _sellShipPanel;

        [SerializeField]
        private ShipDamagedPanel _shipDamagedPanel;

        [SerializeField]
        private LoadingPanelScript _loadingPanel;

        [SerializeField]
        private RectInterfaceBacklighter _backlighter;

        [SerializeField]
        private MessagePanel _focusPanel;

        [SerializeField]
        private AchievesPanel _achievesPanel;

        [SerializeField]
        private MessagePanel _messagePanel;
        
        [SerializeField]
        private MessagePanel _exitPanel;

        [SerializeField]
        private FPSCounter _fpsCounter;

        /// <summary>
        /// Header only draws a labelled divider in the inspector above the test-only fields.
        /// </summary>
        [SerializeField]
        [Header("____________")]
        private GameObject _testButtonsPanel;

        /// <summary>
        /// Each entry's game object is shown or hidden together by the TestPanels flag in Awake.
        /// </summary>
        [SerializeField]
        private TestButtonsPanel [] _testButtonsPanels;

        internal TopGaragePanel TopPanel
        {
            get { return _topPanel; }
        }

        internal UIButton SettingsButton
        {
            get { return _setingsButton; }
        }

        internal SettingsPanel SettingsPanel
        {
            get { return _settingsPanel; }
        }

        internal ShipSummaryPanel ShipSummary
        {
            get { return _shipSummaryPanel; }
        }

        internal ShipsListPanelBase ShipsListPanel
        {
            get { return _shipsListPanel; }
        }

        internal BuySlotPanel BuySlotPanel
        {
            get { return _buySlotPanel; }
        }

        internal ShipPanelBase ShipPanel
        {
            get { return _shipPanel; }
        }

        internal SellShipPanel SellShipPanel
        {
            get { return _sellShipPanel; }
        }

        internal MessagePanel FocusPanel
        {
            get { return _focusPanel; }
        }

        internal RectInterfaceBacklighter Backlighter
        {
            get { return _backlighter; }
        }


        internal AchievesPanel AchievesPanel
        {
            get { return _achievesPanel; }
        }

        internal MessagePanel MessagePanel
        {
            get { return _messagePanel; }
        }

        internal FPSCounter FpsCounter
        {
            get { return _fpsCounter; }
        }

        internal GameObject TestButtonsPanel
        {
            get { return _testButtonsPanel; }
        }

        private void Awake()
        {
            // Two separate flags are used: TestBuild controls the single test panel, and
            // TestPanels controls the whole array, so either can be shown without the other.
            GUIUtils.SetActive(DevelopManager.TestBuild, _testButtonsPanel);

            GUIUtils.SetActive(DevelopManager.TestPanels,
                _testButtonsPanels.Select(panel => panel.gameObject).ToArray());

            // The loading panel is switched on before the first frame, and nothing in this class
            // switches it off again.
            GUIUtils.SetActive(true, _loadingPanel);
        }

        private IEnumerator Start ()
        {
            // Yielding null resumes the coroutine on the next frame, after every Start of the
            // first frame has run, so UpdateGui sees state those objects set up.
            yield return null;

            UpdateGui();
        }

        private void Update()
        {
            // Escape is the key code Unity reports for the Android back button.
            if (DevelopManager.IsMobile)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    // A second press while the dialog is open closes it instead of opening it
                    // again, and confirming the dialog calls Application.Quit.
                    if (_exitPanel.gameObject.activeSelf)
                    {
                        _exitPanel.Disable();
                    }
                    else
                    {
                        _exitPanel.EnableDialog(LangUtils.Lang("Entries.ConfirmExit"), Application.Quit, LangUtils.Lang("Common.Yes"));
                    }
                }
            }
        }

        internal void UpdateGui()
        {
            TopPanel.UpdatePanel(0f);
            // The top and summary panels are used without a null check, so they must be assigned
            // in the inspector; the ships list and achievements panels may be left empty.
            ShipSummary.UpdatePanel();

            if (ShipsListPanel != null)
            {
                ShipsListPanel.UpdatePanel(true);
            }

            // This only turns the damaged panel on, so a call made when the ship is not broken
            // leaves the panel in whatever state it already had.
            if (Share.Client.User.CurrentShip.IsBroken())
            {
                GUIUtils.SetActive(true, _shipDamagedPanel);
            }

            if (_achievesPanel != null)
            {
                _achievesPanel.UpdatePanel();
            }
        }

        internal void UpdateAnchors()
        {
            // Passing false skips inactive children, so widgets that are hidden now keep their old
            // anchors until this is called again after they become active.
            var widgets = GetComponentsInChildren<UIWidget>(false);

            foreach (var widget in widgets)
            {
                widget.ResetAndUpdateAnchors();
            }
        }
        
        public void OpenShop()
        {
            Share.GarageScene.OpenShop();
        }

        public void OpenAchieves()
        {
            // On mobile the achievements panel held here is shown; other platforms ask the garage
            // scene to open its own panel.
            if (DevelopManager.IsMobile)
            {
                GUIUtils.SetActive(true, _achievesPanel);
            }
            else
            {
                Share.GarageScene.OpenAchievePanel();
            }
        }

        public void OpenSettings()
        {
            _settingsPanel.Open();
        }

        public void OpenPremiumShop()
        {
            Share.GarageScene.buyPremiumPanel.Open();
        }

        public void OpenShipsTree()
        {
            GUIUtils.SetActive(true, Share.GarageScene.shipsTree);
        }

        /// <summary>
        /// Takes any GameObject, so one method can open whichever panel the caller passes in.
        /// </summary>
        public void OpenPanel(GameObject panel)
        {
            GUIUtils.SetActive(true, panel);
        }
    }
}
