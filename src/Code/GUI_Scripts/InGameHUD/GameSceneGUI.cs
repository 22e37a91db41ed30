/*
 * Runs the in-game HUD. It holds serialized references to the scene's panels, bars and controls
 * and exposes most of them through read-only properties. Start shows either the mobile or the
 * standalone controls and shows or hides the test panels. Update polls the keyboard each frame to
 * show the stats panel and open or close the settings panel. CreateHUD builds a HUD element and a
 * radar icon for each player or tower and keeps its controller in a list that ChangeHUDState
 * walks. Spectator mode hides the HUD and stops Update's input handling, and a small console
 * command set acts only on the "all" group of objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityClient.Configs;
using UnityClient.Controllers;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Achievements;
using UnityClient.GUI_Scripts.Chat;
using UnityClient.GUI_Scripts.Garage;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.GUI_Scripts.WSAD;
using TorriRex.Model;
using UnityClient.Hud;
using UnityClient.Utility;
using Unity.Utils;

namespace UnityClient.Managers
{
    /// <summary>
    /// Disable, Enable, Destroy, Info and Help below form the console command set that Help prints.
    /// </summary>
    internal class GameSceneGUI : MonoBehaviour, ICustomizable
    {
        public const KeyCode StatsPanelShortcut = KeyCode.Tab;
        public const KeyCode GameMenuShortcut = KeyCode.Escape;

        public InGameLabels Labels
        {
            get { return this._labels; }
        }

        public EffectsPanelController EffectsPanel
        {
            get { return this._effectsPanel; }
        }

        public ShipParameterSlider HealthBar
        {
            get { return this._healthBar; }
        }

        public ShipParameterSlider EnergyBar
        {
            get { return this._energyBar; }
        }

        public GameStatHandler StatPanel
        {
            get { return this._statPanel; }
        }

        public SettingsPanel SettingsPanel
        {
            get { return this._gameSettings; }
        }

        public MessagePanel ErrorPanel
        {
            get { return this._errorPanel; }
        }

        public GameObject HudRootObj
        {
            get { return this._hudRoot.gameObject; }
        }

        public ChatPanelSky ChatPanel
        {
            get { return this._chatPanel; }
        }

        public MeshRenderer AimMesh
        {
            get { return this._aimMesh; }
        }

        public MessagePanel FocusPanel
        {
            get { return this._focusPanel; }
        }

        public WeaponAbilityPanelManager WeaponAbilityPanel
        {
            get { return this._weaponAbilityPanel; }
        }

        public RadarIconsManager RadarIconsManager
        {
            get { return this._radarManager; }
        }

        public FPSCounter FpsCounter
        {
            get { return this._fpsCounter; }
        }

        public LogPanelScript LogPanel
        {
            get { return this._logPanel; }
        }

        public GUI_Scripts.Garage.ShopPanel ShopPanel
        {
            get { return this._shopPanel; }
        }

        public StandaloneSceneControls StandaloneControls
        {
            get { return this._standaloneControls; }
        }

        public MobileSceneControls MobileControls
        {
            get { return this._mobileControls; }
        }

        public bool StatButtonPressed
        {
            get
            {
                // A missing button counts as not pressed. The button is only active on mobile, so
                // on standalone this is false unless the button's state is set some other way.
                return this._statButton != null && this._statButton.state == UIButtonColor.State.Pressed;
            }
        }

        public GamePlayObject CurrentTarget
        {
            get
            {
                // The target comes from the touch controls on mobile and from the cursor manager
                // elsewhere, so the two sources are never mixed.
                return DevelopManager.IsMobile ? MobileControl.CurrentTarget : CursorManager.Instance.CurrentTarget;
            }
        }

        public GameObject CurrentTargetObj
        {
            // Returns null when there is no target, so callers can test the result without
            // touching CurrentTarget first.
            get { return this.CurrentTarget == null ? null : this.CurrentTarget.gameObject; }
        }

        public Transform CurrentTargetTransform
        {
            get { return this.CurrentTarget == null ? null : this.CurrentTarget.transform; }
        }

        [SerializeField] private InGameLabels _labels;
        [SerializeField] private EffectsPanelController _effectsPanel;
        [SerializeField] private ShipParameterSlider _healthBar;
        [SerializeField] private ShipParameterSlider _energyBar;
        [SerializeField] private GameStatHandler _statPanel;
        [SerializeField] private SettingsPanel _gameSettings;
        [SerializeField] private MessagePanel _errorPanel;
        [SerializeField] private Transform _hudRoot;
        [SerializeField] private OnDeathPanel _onDeathPanel;
        [SerializeField] private ChatPanelSky _chatPanel;
        [SerializeField] private MeshRenderer _aimMesh;
        [SerializeField] private MessagePanel _focusPanel;
        [SerializeField] private WeaponAbilityPanelManager _weaponAbilityPanel;
        [SerializeField] private GameObject _systemButtonsObj;
        [SerializeField] private FullScreenModeOnOff_Script _fullScreenButton;
        [SerializeField] private UIButton _standaloneMenuButton; 
        [SerializeField] private UIButton _mobileMenuButton; 
        [SerializeField] private RadarIconsManager _radarManager;
        [SerializeField] private AchieveNotificationPanel _achieveNotificPanel;
        [SerializeField] private FPSCounter _fpsCounter;
        [SerializeField] private LogPanelScript _logPanel;
        [SerializeField] private GUI_Scripts.Garage.ShopPanel _shopPanel;
        [SerializeField] private StandaloneSceneControls _standaloneControls;
        [SerializeField] private MobileSceneControls _mobileControls;
        [SerializeField] private UIButton _statButton;

        /// <summary>
        /// These panels are shown only when DevelopManager.TestPanels is set, and Start hides them
        /// again in non-test builds.
        /// </summary>
        [SerializeField] private TestButtonsPanel[] _testButtonsPanels;
        [SerializeField] private UIButton _disableTestButtonsButton;

        /// <summary>
        /// Filled by CreateHUD and trimmed only by RemoveHUD. An entry can point to a destroyed or
        /// missing controller, which is why ChangeHUDState checks each one before use.
        /// </summary>
        private readonly List<HudController> _hudControllers = new List<HudController>();

        /// <summary>
        /// Exists only to show an inspector button that calls FindElements. Nothing in this class
        /// reads its value.
        /// </summary>
        [SerializeField, Header("_______________________________________")]
        [InspectorButton("FindElements")]
        private bool _findElements;

        /// <summary>
        /// Sets the verbosity of the LogInfo and LogWarn calls in DoForObj.
        /// </summary>
        private LogLevel _logLevel = LogLevel.Info;
        private bool _spectatorMode = false;

        /// <summary>
        /// Built lazily on first use and cached for the rest of the run. The choice made from
        /// GameManager.QeForBusts at that moment stays fixed.
        /// </summary>
        private static HashSet<KeyCode> _notAllowedKeyCodes;

        private static HashSet<KeyCode> NotAllowedHotKeys
        {
            get
            {
                // None is always reserved, so an unset key is never allowed. Q and E are reserved
                // only when QeForBusts is true. For example, IsHotKeyAllowed(KeyCode.Q) returns
                // true when the flag was false at first access and false when it was true.
                return _notAllowedKeyCodes ?? (_notAllowedKeyCodes = GameManager.QeForBusts
                    ? new HashSet<KeyCode>
                      {
                          KeyCode.None,
                          KeyCode.W,
                          KeyCode.A,
                          KeyCode.S,
                          KeyCode.D,
                          KeyCode.Q,
                          KeyCode.E,
                          KeyCode.LeftControl,
                          KeyCode.Tab,
                          KeyCode.Escape
                      }
                    : new HashSet<KeyCode>
                      {
                          KeyCode.None,
                          KeyCode.W,
                          KeyCode.A,
                          KeyCode.S,
                          KeyCode.D,
                          KeyCode.LeftControl,
                          KeyCode.Tab,
                          KeyCode.Escape
                      }
                    );
            }
        }

        private void Start()
        {
            // The touch controls, the stat button and the mobile menu button are active only on
            // mobile. The next line shows the standalone counterparts only off mobile.
            GUIUtils.SetActive(DevelopManager.IsMobile, MobileControls, this._statButton, this._mobileMenuButton);
            GUIUtils.SetActive(!DevelopManager.IsMobile, WeaponAbilityPanel, StandaloneControls, this._standaloneMenuButton, this._fullScreenButton);

            // The test panels and their disable button follow the TestPanels flag here. A later
            // step can still hide them.
            GUIUtils.SetActive(DevelopManager.TestPanels, this._testButtonsPanels.Select(panel=>panel.gameObject).ToArray());
            GUIUtils.SetActive(DevelopManager.TestPanels, this._disableTestButtonsButton);

            // Only the menu button that matches the platform gets the handler, because the other
            // one was deactivated above.
            if (DevelopManager.IsMobile)
                GUIUtils.SetOnClickAction(_mobileMenuButton, SettingsPanel.Open);
            else
                GUIUtils.SetOnClickAction(_standaloneMenuButton, SettingsPanel.Open);

            // This runs after the TestPanels step, so a non-test build hides the test panels even
            // when TestPanels is set.
            if (!DevelopManager.TestBuild)
                this.DisableTestButtons();

            // The death panel is initialised only when a game scene exists.
            if (Share.GameScene != null && this._onDeathPanel != null)
                this._onDeathPanel.Init();
        }

        private void Update()
        {
            // In spectator mode the stats panel and Escape handling are frozen, matching the HUD
            // that SetSpectatorMode hid.
            if (this._spectatorMode)
                return;

            if (Share.IsInMultiplayerGame())
            {
                // This is recomputed every frame, so the panel stays visible only while the
                // deathmatch has ended, Tab is held or the mobile stat button is pressed.
                // Releasing the key hides the panel again.
                var state = Share.CurrentState == GameState.EndDeathmatch || Input.GetKey(StatsPanelShortcut) || this.StatButtonPressed;
                this.SetActiveStatPanel(state );
            }

            // Escape toggles the settings panel. When closing on standalone, the camera mode is
            // set back with SetCameraMode(true).
            if (this._gameSettings && Input.GetKeyDown(GameMenuShortcut))
            {
                if (this._gameSettings.gameObject.activeSelf)
                {
                    this._gameSettings.Close();
                    if (!DevelopManager.IsMobile)
                        ArenaSettings.SetCameraMode(true);
                }
                else
                {
                    GUIUtils.SetActive(true, this._gameSettings);
                }
            }
        }
        
        /// <summary>
        /// Adds a radar icon for the object. When AddIcon returns an icon, it is also stored on the
        /// object's GamePlayObject so the object can reach its own icon. A null icon, or an object
        /// without that component, leaves the object unchanged.
        /// </summary>
        private void AddMapPointer(GameObject obj, RadarTypeElement type)
        {
            if (this._radarManager == null)
            {
                Debug.LogError("RadarIconsManager is null");
                return;
            }

            var iconObj = this._radarManager.AddIcon(obj, type);
            if (iconObj != null)
            {
                var curPlayer = obj.GetComponent<GamePlayObject>();
                if (curPlayer != null)
                    curPlayer.CurrentMapElement = iconObj;
            }
        }

        internal void UpdateAnchors()
        {
            // GetComponentsInChildren is called without includeInactive, so widgets under inactive
            // objects are not re-anchored.
            var widgets = this.GetComponentsInChildren<UIWidget>();
            foreach (var widget in widgets)
            {
                widget.ResetAndUpdateAnchors();
            }
        }

        /// <summary>
        /// Update calls this every frame. Comparing with activeInHierarchy first means the panel is
        /// toggled and the cursor state rechecked only when visibility actually changes.
        /// </summary>
        public void SetActiveStatPanel(bool state)
        {
            if (this.StatPanel != null)
                if (this.StatPanel.gameObject.activeInHierarchy != state)
                {
                    GUIUtils.SetActive(state, this.StatPanel);
                    CursorManager.Instance.CheckCursorState();
                }
        }

        public void ResetBars()
        {
            this.HealthBar.Reset();
            this.EnergyBar.Reset();
        }

        /// <summary>
        /// The prefab is instantiated under the HUD root and named after the object; an object
        /// named "Ship" gives "ShipHudName". The object must carry a GamePlayObject, because goc is
        /// used without a null check both in SetParams and in SetCurrentHudElement.
        /// </summary>
        public void CreateHUD(GameObject obj, GameObject hudPrefab, string objName)
        {
            var hud = NGUITools.AddChild(HudRootObj, hudPrefab);
            hud.name = obj.name + "HudName";

            GamePlayObject goc = obj.GetComponent<GamePlayObject>();

			// When the prefab has no HudController, the error is logged but the HUD is still
			// assigned to the object. The list entry added at the end comes from the same lookup,
			// so ChangeHUDState skips it.
			HudController hudController = hud.GetComponent<HudController>();

            if (hudController)
            {
	            hudController.SetParams(goc, goc.GetPlaceForName().transform, objName);
            }
            else
				Debug.LogError("not found hud controller for obj "+obj.name);

            goc.SetCurrentHudElement(hud);

            this._hudControllers.Add(hud.GetComponent<HudController>());
        }

        public void CreateCurrentPlayerGuiObjs(GameObject playerObj)
        {
            var tempNick = User.IsValidNick(Share.Client.User.NickName) ? Share.Client.User.NickName : string.Empty; // проверка установлен ли ник у игрока или ему выдали дефолтный
            // A player without a valid nick gets an empty name on their own HUD.
            CreateHUD(playerObj, UnityClient.Configs.UnityConfigs.UnityInstances.PlayerHudObj, tempNick);

            AddMapPointer(playerObj, RadarTypeElement.Player);
        }

        public void CreateAnotherPlayerGuiObjs(GameObject playerObj, string nick)
        {
            CreateHUD(playerObj, UnityClient.Configs.UnityConfigs.UnityInstances.PlayerHudObj, nick);

            AddMapPointer(playerObj, RadarTypeElement.Enemy);
        }

        public void CreateTowerGuiObjs(GameObject obj, string towerName, bool isEnemy)
        {
            CreateHUD(obj, UnityClient.Configs.UnityConfigs.UnityInstances.TowerHudObj, towerName);

            // The radar icon type depends only on isEnemy, which selects an enemy or an ally tower
            // icon.
            AddMapPointer(obj, isEnemy ? RadarTypeElement.EnemyTower : RadarTypeElement.AllyTower);
        }

        /// <summary>
        /// Only stops tracking the controller for zoom updates. The HUD object itself is left in
        /// place.
        /// </summary>
        public void RemoveHUD(HudController hud)
        {
            this._hudControllers.Remove(hud);
        }
        
        /// <summary>
        /// Passes the zoom value to every tracked controller that still exists.
        /// </summary>
        public void ChangeHUDState(float state)
        {
            for (var i = 0; i < this._hudControllers.Count; i++)
                if (this._hudControllers[i])
                    this._hudControllers[i].ChangeZoomStyle(state);
        }
        
        public void DisableTestButtons()
        {
            // The serialized array is used when one is assigned. Otherwise the scene is searched
            // for TestButtonsPanel objects, and an empty result changes nothing.
            if (this._testButtonsPanels != null)
            {
                GUIUtils.SetActive(false, this._testButtonsPanels.Select(panel => panel.gameObject).ToArray());
            }
            else
            {
                var panels = FindObjectsOfType<TestButtonsPanel>();

                if (panels != null && panels.Length > 0)
                    GUIUtils.SetActive(false, panels.Select(panel => panel.gameObject).ToArray());
            }

            GUIUtils.SetActive(false, this._disableTestButtonsButton);
        }

        /// <summary>
        /// Passing false only clears the flag so Update resumes. It does not show again anything an
        /// earlier call hid.
        /// </summary>
        public void SetSpectatorMode(bool state)
        {
            this._spectatorMode = state;
            if (!state)
                return;

           // Components are passed straight to GUIUtils.SetActive. The plain GameObject and the
           // Transform and MeshRenderer fields are handled one by one below with their own null
           // checks.
           GUIUtils.SetActive(
                    false,
                    _labels,
                    _effectsPanel,
                    _healthBar,
                    _energyBar,
                    _statPanel,
                    _gameSettings,
                    _errorPanel,
                    _onDeathPanel,
                    _chatPanel,
                   _focusPanel,
                    _weaponAbilityPanel,
                    _fullScreenButton,
                    _logPanel,
                    _standaloneMenuButton,
                    _mobileMenuButton,
                    _radarManager,
                    _achieveNotificPanel,
                    _fpsCounter,
                    _shopPanel,
                    _standaloneControls,
                    _mobileControls,
                    _statButton,
                    _disableTestButtonsButton
                );

            if (_systemButtonsObj != null)
                _systemButtonsObj.SetActive(false);

            if (_hudRoot != null)
                _hudRoot.gameObject.SetActive(false);

            if (_aimMesh != null)
                _aimMesh.gameObject.SetActive(false);

            GUIUtils.SetActive(false, this._testButtonsPanels.Select(p=>p.gameObject).ToArray());
        }

        /// <summary>
        /// This is the fixed group of eleven objects that the "all" console parameter refers to.
        /// </summary>
        GameObject[] GetAll()
        {
            return new[]
            {
                this._labels.gameObject,
                this._effectsPanel.gameObject,
                this._healthBar.gameObject,
                this._energyBar.gameObject,
                this._hudRoot.gameObject,
                this._weaponAbilityPanel.gameObject,
                this._radarManager.gameObject,
                this._systemButtonsObj,
                this._achieveNotificPanel.gameObject,
                this._chatPanel.gameObject,
                this._mobileControls.gameObject
            };
        }
        /// <summary>
        /// "all" is the only accepted value. Any other string logs a warning and leaves every
        /// object as it is.
        /// </summary>
        void DoForObj(string type, Action<GameObject> action, bool fogState = false)
        {
            MonoBehaviourUtils.LogInfo(this, _logLevel, "handle destroy {0}", type);

            if (type == "all")
            {
                GameObject[] allObjects = GetAll();

                foreach (var obj in allObjects)
                {
                    // Null or destroyed objects in the group are skipped, so one command still
                    // reaches the rest.
                    if (obj)
                        action(obj);
                }
            }
            else
            {
                MonoBehaviourUtils.LogWarn(this, _logLevel, "wrong param: {0}, supported only (all)", type);
            }
        }

        public void Disable(string type, string param = null)
        {
            DoForObj(type, obj => { obj.SetActive(false); });
        }

        public void Enable(string type, string param = null)
        {
            DoForObj(type, obj => { obj.SetActive(true); }, true);
        }

        public void Destroy(string type, string param = null)
        {
            // The method group resolves to Unity's Object.Destroy, because this class's own
            // Destroy(string, string) does not fit Action<GameObject>. Unity destroys the objects
            // at the end of the current frame.
            DoForObj(type, Destroy);
        }

        public void Info()
        {
            ChatConsoleBase.AddConsoleMessage( "-" );
        }

        public void Help()
        {
            // The listed commands and the "all" parameter match the methods above and the only
            // value DoForObj accepts.
            var helpMessage = string.Format("available commands: disable, enable, destroy, info\navailable params: all");
            ChatConsoleBase.AddConsoleMessage(helpMessage);
        }

        /// <summary>
        /// Returns false for any key in the reserved set, including None, and true for every other
        /// key.
        /// </summary>
        public static bool IsHotKeyAllowed(KeyCode key)
        {
            return !NotAllowedHotKeys.Contains(key);
        }
    }
}
