/*
 * Runs the garage scene. Awake registers the instance as Share.GarageScene, subscribes to the
 * garage reward and payment events and seeds the ship geometry list from the serialized models.
 * Start then places the camera target, shows any pending reward, the nick prompt and the daily
 * bonus, reports connection or client-version problems, instantiates bundled ships if they are
 * loaded, and shows the current ship. UpdateShip hides every ship model, shows the current one,
 * glides the camera target to it through a coroutine, and calls UpdateGUI, which refreshes the
 * panels and fires OnUpdateGUI. The nested TutorialObjs exposes widgets for tutorial steps, and
 * DeveloperObjs holds test-build tools.
 */
using UnityClient.Tutorial;
using UnityEngine;
using UnityClient.GUI_Scripts.Garage;
using UnityClient.GUI_Scripts.UpgradeShip;
using System.Collections;
using System.Collections.Generic;
using UnityClient.GUI_Scripts.Achievements;
using NetworkPacket.RoomPacket;
using TorriRex.Model;
using TorriRex.Model.Config;
using TorriRex.Model.Stat;
using TorriRex.Model.Types;
using TMPro;
using Unity.Localization;
using UnityClient.Configs;
using UnityClient.Controllers;
using UnityClient.GUI_Scripts;
using UnityClient.Network;
using UnityClient.SceneScripts;
using UnityClient.GUI_Scripts.Animal;
using UnityClient.GUI_Scripts.Animation;
using UnityClient.GUI_Scripts.Chat;
using UnityClient.Utility;

namespace UnityClient.Managers {
    public class GarageSceneManager : MonoBehaviour {
        [SerializeField] private GarageSceneGui _gui;
        [SerializeField] private RewardPanel _rewardPanel;
        [SerializeField] private Tutorial.ScenarioAvatar _scenarioAvatar;
        [SerializeField] private ShipsPanel shipsPanel;
        [SerializeField] private ShipTreePanel _shipsTree;
        [SerializeField] private UnityClient.GUI_Scripts.UpgradeShip.UpgradeShipPanel2 _upgradeShipPanel;
        [SerializeField] private AbilityBuyPanel _abilityBuyPanel;
        [SerializeField] private BuySlotPanel _buySlotPanel;
        [SerializeField] private BuyForGoldPanel _buyForGoldPanel;
        [SerializeField] private ShopPanel _shopPanel;
        [SerializeField] private SellShipPanel _sellShipPanel;
        [SerializeField] private Transform _shipsRoot;
        /// <summary>
        /// Ship models already in the scene; Awake copies them into _shipGeometries, and
        /// OnLoadShips appends bundled models after them.
        /// </summary>
        [SerializeField] private GarageShipGeometryController[] _startShipGeometries;
        [SerializeField] private Transform _cameraTarget;
        /// <summary>
        /// Camera target glide speed in world units per second; UpdateShip divides the distance to
        /// the ship by it to get the glide duration.
        /// </summary>
        [SerializeField] private float _moveCameraTargetSpeed;
        /// <summary>
        /// Camera roll applied when a HidingPanel reports any state other than Show; the show
        /// values are further down.
        /// </summary>
        [SerializeField] private float hidePanelCameraRotateZ = 0f;
        [SerializeField] private ShipsControlPanelController _shipsControlPanel;
        [SerializeField] private PlayerParametersPanel _playerParametersPanel;
        [SerializeField] private BuyPremiumPanel _buyPremiumPanel;
        [SerializeField] private NotEnoughMoneyPanel _notEnoughMoneyPanel;
        [SerializeField] private RepairShipPanel _repairShipPanel;
        [SerializeField] private GameObject _shipLightsRoot;
        [SerializeField] private TutorialObjs _tutorialObjs;
        [SerializeField] private DeveloperObjs _developerObjs;
        [SerializeField] private Transform _garageBlackout;
        [SerializeField] private Transform _guiRoot;
        [SerializeField] private TextMeshPro _appVersionLabel;
        [SerializeField] private ChooseNickPanel _chooseNickPanel;
        [SerializeField] private AchievementsPanel _achievementsPanel;
        [SerializeField] private DailyBonusPanel _dailyBonusPanel;
        [SerializeField] private AwaitingGamePanel _awaitingGamePanel;
        [SerializeField] private ChatPanel _chat;
        
        public Transform FogRoot;
        public Transform DustRoot;
        public Transform GlowRoot;
        public Transform SteamRoot;
        public Transform AngarGeometry;
        public Transform AngarService;
        public Transform ShipsRoot;
        public Transform Sky;
        public Transform AchieveNotifications;
        public Transform TapInput;
        public Transform FingerGesturesTr;
        public Transform Lights;
        public Transform Blackout;
        
        /// <summary>
        /// Static, so it survives scene reloads; OnDestroy clears it, so the loading-progress event
        /// is sent only by the first garage Start in the process.
        /// </summary>
        private static bool _isFirstRun = true;
        
        /// <summary>
        /// TBOrbit on the main camera, fetched in Awake; SetCameraForceOffset writes its
        /// forceRotateZ and forceOffset.
        /// </summary>
        private TBOrbit cameraController;
        /// <summary>
        /// Handle of the running camera-target glide, kept so UpdateShip can stop it before
        /// starting a new one.
        /// </summary>
        private Coroutine movingCameraTarget;
        /// <summary>
        /// Handle of the running camera offset transition, stopped before a new one starts so two
        /// never write the camera at once.
        /// </summary>
        private Coroutine changeForceCameraOffset;
        [SerializeField] private float showPanelCameraRotateZ = 2.5f;
        [SerializeField] private Vector3 showPanelCameraOffset = Vector3.forward;
        [SerializeField] private Vector3 hidePanelCameraOffset = Vector3.forward;
        [SerializeField] private float setCameraOffsetDuration = 1.0f;
        
        [SerializeField] private float updateDelay = 1.0f;

        public Tutorial.ScenarioAvatar scenarioAvatar {
            get { return _scenarioAvatar; }
        }

        public ShipTreePanel shipsTree => _shipsTree;
        
        /// <summary>
        /// Uses the GUI's ship panel when there is one, otherwise the serialized UpgradeShipPanel2.
        /// </summary>
        internal GUI_Scripts.Garage.ShipPanelBase upgradeShipPanel
            => Gui.ShipPanel ?? _upgradeShipPanel;

        public AbilityBuyPanel abilityBuyPanel {
            get { return _abilityBuyPanel; }
        }
        
        public RewardPanel rewardPanel {
            get { return _rewardPanel; }
        }
        
        public BuySlotPanel buySlotPanel {
            get { return _buySlotPanel; }
        }
        public BuyForGoldPanel buyForGoldPanel {
            get { return _buyForGoldPanel; }
        }
        internal ShopPanel ShopPanel => _shopPanel;
        
        public SellShipPanel sellShipPanel {
            get { return _sellShipPanel; }
        }
        
        public ShipsControlPanelController shipsControlPanel { get { return _shipsControlPanel; } }

        internal BuyPremiumPanel buyPremiumPanel { get { return _buyPremiumPanel; } }
        
        public RepairShipPanel repairShipPanel { get { return _repairShipPanel; } }

        public TutorialObjs tutorialObjs { get { return _tutorialObjs; } }
        
        public ChooseNickPanel chooseNickPanel 
            => _chooseNickPanel;

        public AwaitingGamePanel AwaitingGamePanel 
            => _awaitingGamePanel;

        public ChatPanel Chat
            => _chat;

        internal GarageSceneGui Gui => _gui;

        /// <summary>
        /// Invoked at the end of every UpdateGUI, after the built-in panels have refreshed.
        /// </summary>
        public System.Action OnUpdateGUI;

        #region instance methods

        /// <summary>
        /// Every garage ship model, searched by shipId to find the one to show.
        /// </summary>
        private List<GarageShipGeometryController> _shipGeometries;

        /// <summary>
        /// Ship changes are blocked while the client waits in the room queue for a fight.
        /// </summary>
        public bool CanChangeShip
        {
            get { return !Share.Room.Rooms.AwaitingFight; }
        }
        
        /// <summary>
        /// Share.GarageScene is set first because UpdateShip, TutorialObjs and DeveloperObjs reach
        /// the scene through it.
        /// </summary>
        private void Awake() {
            Share.GarageScene = this;
            IsValid = true;
            // Both handlers are removed in OnDestroy, so the garage client stops calling into a
            // destroyed scene.
            Share.Client.Garage.OnAfterBattleReward += AfterBattleReward;
            Share.Client.Garage.Payment += this.Payment;
            Share.SetCurrentState(GameState.Garage);
            _developerObjs.OnAwake();

            // Needs a main camera carrying TBOrbit; the offset coroutine relies on this reference.
            cameraController = Camera.main.GetComponent<TBOrbit>();

            // A copy, so the ships appended by OnLoadShips do not change the serialized array.
            _shipGeometries = new List<GarageShipGeometryController>(_startShipGeometries);

            // On mobile the blackout, fog and steam effects are switched off.
            if (DevelopManager.IsMobile) {
                Blackout.gameObject.SetActive(false);
                FogRoot.gameObject.SetActive(false);
                SteamRoot.gameObject.SetActive(false);
            }
        }

        private void Start() {
            UpdateResolution();
            
            // FingerGestures asks this filter before handling each touch, so gestures over UI are
            // dropped.
            FingerGestures.GlobalTouchFilter = TouchFilter;

            // Duration 0 makes MovingCameraTarget skip its loop and place the target on the
            // current ship immediately.
            if (CurrentShipGeometry() != null
                && movingCameraTarget == null) {
                movingCameraTarget = StartCoroutine(MovingCameraTarget(CurrentShipGeometry().targetCameraPosition, 0.0f));
            }

            // The reward is checked first; if its panel is open, the nick prompt is chained to the
            // reward button instead of covering the panel.
            if (Share.Client.User.IsTutorialDone) {
                var hasReward = CheckNonReceivedReward();
                
                if (!chooseNickPanel.ChangedNickBefore()) {
                    if (hasReward) {
                        rewardPanel.SetButtonAction(EnableChangeNickPanel);
                    } else {
                        EnableChangeNickPanel();
                    }
                }
                
                // Show daily bonus
                if (Share.Client.Active
                    && TorriRex.Model.User.IsValidNick(Share.Client.User.NickName)
                    && Share.Client.User.DailyBonus.CanGiveNow(false)) {
                    GUIUtils.SetActive(true, _dailyBonusPanel);
                }
            }

            // The label in the ships list panel is preferred; the serialized 3D label is used only
            // when the first one is missing.
            if (Gui.ShipsListPanel.AppVersionLabel != null) {
                Gui.ShipsListPanel.AppVersionLabel.text = string.Format("v {0}b", GameManager.Instance.AppVersion);
            } else if (_appVersionLabel != null) {
                _appVersionLabel.text = string.Format("v {0}b", GameManager.Instance.AppVersion);
            }

            // If the scene opens while offline, the reconnect message is shown straight away.
            if (!Share.Client.Active) {
                OnLostConnection();
            }
            
            if (Share.IsObsoleteClient) {
                OpenObsoleteClientPanel();
            }

            // If the ship bundle is not loaded yet, only the serialized geometries are available
            // to UpdateShip below.
            if (UnityConfigs.Bundles.Ships.IsLoaded()) {
                OnLoadShips();
            }
            
            // When OnLoadShips ran above, this is a second UpdateShip; the first stopped glide is
            // simply replaced.
            UpdateShip();

            if (_isFirstRun) {
                FlurryUtils.SendLoadingProgressEvent("Garage scene");
            }

            UnityConfigs.Atlases.CheckQuality();
        }

        /// <summary>
        /// In free camera mode, the main camera is driven by CameraUtils every frame in place of
        /// TBOrbit.
        /// </summary>
        private void Update()
        {
            if (FreeCameraMode)
            {
                CameraUtils.HandleFreeCamera(UnityEngine.Camera.main.transform, Time.deltaTime, true, 10f);
            }
        }

        private void OnDestroy()
        {
            Share.Client.Garage.OnAfterBattleReward -= AfterBattleReward;
            Share.Client.Garage.Payment -= this.Payment;

            _isFirstRun = false;
        }
        
        /// <summary>
        /// A queued fight still pending at quit is reported to StatManager as cancelled.
        /// </summary>
        private void OnApplicationQuit() {
            if (Share.Client.Rooms.AwaitingFight) {
                StatManager.OnCancelWaitingFight();
            }
        }

        /// <summary>
        /// Returns true to accept a touch. On mobile it casts a ray from the UI camera against
        /// layer mask 512 and accepts the touch only if nothing on that mask is hit; elsewhere
        /// NGUI's isOverUI decides.
        /// </summary>
        private bool TouchFilter(int index, Vector2 position) {
            if (DevelopManager.IsMobile) {
                return !Physics.Raycast(UICamera.mainCamera.ScreenPointToRay(position), float.MaxValue, 512);
            }
            return !UICamera.isOverUI;
        }

        #endregion instance methods

        #region virtual_methods

        private void InitPrevScenesVariables() {
            if (GameManager.Instance) {
                Debug.Log("set game manager");
                GameManager gm = this.gameObject.AddComponent<GameManager>();
                gm.enabled = true;
            }
        }

        #endregion virtual_methods
        
        /// <summary>
        /// Linear search for the first geometry whose shipId matches the user's current ship;
        /// returns null if none match.
        /// </summary>
        private GarageShipGeometryController CurrentShipGeometry() {
            for (var i = 0; i < _shipGeometries.Count; ++i) {
                if (_shipGeometries[i].shipId == Share.Client.User.CurrentShipId) {
                    return _shipGeometries[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Linear glide from wherever the target is when the coroutine starts. With duration 2,
        /// after 0.5 s t is 0.25, so the target is a quarter of the way. The final assignment snaps
        /// it exactly onto targetPos, and a duration of 0 goes straight to that snap.
        /// </summary>
        IEnumerator MovingCameraTarget(Vector3 targetPos, float duration) {
            float startTime = Time.time;
            Vector3 startPos = _cameraTarget.position;

            while (Time.time < startTime + duration) {
                _cameraTarget.position = Vector3.Lerp(startPos, targetPos, (Time.time - startTime) / duration);
                // One step per frame, taken at the end of the frame.
                yield return new WaitForEndOfFrame();
            }

            _cameraTarget.position = targetPos;
        }

        /// <summary>
        /// Same lerp scheme as MovingCameraTarget, but it yields before each step, so the first
        /// change lands at the end of the next frame. It starts from the camera's current values,
        /// so an interrupted transition continues smoothly.
        /// </summary>
        IEnumerator SetCameraForceOffset(float rotateZ, Vector3 offset, float duration) {
            float startTime = Time.time;
            float startRotateZ = cameraController.forceRotateZ;
            Vector3 startOffset = cameraController.forceOffset;
            while (Time.time < startTime + duration) {
                yield return new WaitForEndOfFrame();
                float t = (Time.time - startTime) / duration;
                cameraController.forceRotateZ = Mathf.Lerp(startRotateZ, rotateZ, t);
                cameraController.forceOffset = Vector3.Lerp(startOffset, offset, t);
            }

            cameraController.forceRotateZ = rotateZ;
            cameraController.forceOffset = offset;
        }

        private void SetPlayableState(bool canPlay) {
            _shipLightsRoot.SetActive(canPlay);
        }
        
        /// <summary>
        /// Puts the scenario avatar with the nick-unset text next to the nick panel and hides the
        /// reward panel. DisableChangeNickPanel unsubscribes itself, so the hookup fires once.
        /// </summary>
        private void EnableChangeNickPanel() {
            GUIUtils.SetActive(true, scenarioAvatar);
            scenarioAvatar.Move(AvatarPosition.OverLeft4);
            GUIUtils.SetActive(false, scenarioAvatar.confirmButton);
            scenarioAvatar.SetText(LangUtils.Lang("Entries.NickUnsetted"));
            GUIUtils.SetActive(true, chooseNickPanel);
            GUIUtils.SetActive(false, rewardPanel);
            // Each call adds one more subscription; the handler removes only one per change.
            chooseNickPanel.onChange += DisableChangeNickPanel;
        }
        
        private void DisableChangeNickPanel() {
            GUIUtils.SetActive(false, scenarioAvatar);
            chooseNickPanel.onChange -= DisableChangeNickPanel;
        }
        
        /// <summary>
        /// Marks the scene usable again and clears the lost-connection message.
        /// </summary>
        public void OnConnect() {
            IsValid = true;
            Gui.MessagePanel.Disable();
        }

        /// <summary>
        /// In the editor the loss is only logged. Elsewhere a message with a reconnect button is
        /// shown, and the button calls Share.TryLogin.
        /// </summary>
        public void OnLostConnection() {
            IsValid = false;
            if (DevelopManager.IsEditor) {
                MonoBehaviourUtils.LogWarn(this, "lost connection");
            }
            else {
                Gui.MessagePanel.Enable(LangUtils.Lang("Entries.LostConnection"),
                                        LangUtils.Lang("Entries.ReconnectButton"), Share.TryLogin);
            }
        }
        
        /// <summary>
        /// IsValid stays true, but the message blocks the garage with the update-required text.
        /// </summary>
        public void OpenObsoleteClientPanel() {
            IsValid = true;
            Gui.MessagePanel.Enable(LangUtils.Lang("Entries.ClientUpdateRequiredText"), false);
        }

        /// <summary>
        /// Empty rewards are ignored; otherwise the reward panel opens and the whole GUI is
        /// refreshed through UpdateShipsPanel.
        /// </summary>
        public void ShowReward(TorriRex.Model.Config.Reward reward) {
            if (!reward.IsEmpty()) {
                NGUITools.SetActive(rewardPanel.gameObject, true);
                rewardPanel.Activate(reward);
                Share.GarageScene.UpdateShipsPanel();
            }
        }

        /// <summary>
        /// uiMode shows or hides the HUD, chat and settings; test panels and the FPS counter appear
        /// only when uiMode is on in a test build. cameraMode turns TBOrbit off and lets Update
        /// drive the camera freely.
        /// </summary>
        internal void SetSpectator(bool uiMode, bool cameraMode)
        {
            GUIUtils.SetActive(uiMode,
                Gui.ShipSummary,
                Gui.TopPanel,
                Gui.TopPanel,
                Gui.SettingsButton);

            GUIUtils.SetActive(uiMode && DevelopManager.TestBuild,
                Gui.TestButtonsPanel, Gui.FpsCounter.gameObject);
            GUIUtils.SetActive(uiMode, Share.GarageScene.Chat.VisibleObjs);
            Share.GarageScene.Chat.BorderSprite.enabled = uiMode;
            this.FreeCameraMode = cameraMode;

            UnityEngine.Camera.main.GetComponent<TBOrbit>().enabled = !cameraMode;
        }

        /// <summary>
        /// Stretches the blackout to the screen size in pixels, then refreshes the GUI.
        /// </summary>
        public void UpdateResolution() {
            if (_garageBlackout != null) {
                _garageBlackout.localScale = new Vector3(Screen.width, Screen.height, 1.0f);
            }
            UpdateGUI();
        }
        
        /// <summary>
        /// Refresh chain for the garage UI. The upgrade panel updates only while it is active in
        /// the hierarchy, ship lights are off while the current ship is broken, and subscribers to
        /// OnUpdateGUI run last.
        /// </summary>
        public void UpdateGUI()
        {
            Gui.UpdateGui();
            shipsTree.UpdatePanel();
            if (shipsControlPanel) {
                shipsControlPanel.UpdateLabels();
            }

            if (upgradeShipPanel.gameObject.activeInHierarchy) {
                upgradeShipPanel.UpdatePanel();
            }

            _shipLightsRoot.SetActive (!Share.Client.User.CurrentShip.IsBroken ());

            buyPremiumPanel.UpdatePanel ();
            
            buyForGoldPanel.UpdatePanel();

            if (OnUpdateGUI != null) {
                OnUpdateGUI();
            }
        }

        /// <summary>
        /// Kept as a separate entry point; it only forwards to UpdateGUI.
        /// </summary>
        public void UpdateShipsPanel() {
            UpdateGUI();
        }

        #region NGUIGarageManager methods

        public void OnFightCancelled () {
            GUIUtils.SetActive (false, (MonoBehaviour)_awaitingGamePanel);
        }

        /// <summary>
        /// Closes the waiting panel and shows a message saying fights are unavailable until
        /// restart.
        /// </summary>
        public void NoFightingBeforeRestart() {
            OnFightCancelled();
            Gui.MessagePanel.Enable(LangUtils.Lang("Entries.NoFightingBeforeRestart"), true);
        }

        /// <summary>
        /// Forwards the matchmaking count and remaining wait time to the waiting panel.
        /// </summary>
        public void UpdateRoomProgress (int count, System.TimeSpan leftToWait) {
            _awaitingGamePanel.UpdateLabels(count, leftToWait);
        }

        /// <summary>
        /// Does nothing before Awake has registered the scene. All models are hidden first, so at
        /// most one ship shows; if the current ship has no model, they all stay hidden and the GUI
        /// is not refreshed.
        /// </summary>
        public void UpdateShip() {
            if (Share.GarageScene == null) {
                return;
            }
            for (var i = 0; i < _shipGeometries.Count; ++i) {
                GUIUtils.SetActive(false, _shipGeometries[i]);
            }

            var currentShipGeometry = CurrentShipGeometry();

            if (!currentShipGeometry) {
                Debug.LogFormat("not found current ship geometry, ship: {0}", Share.Client.User.CurrentShipId);
                return;
            }

            GUIUtils.SetActive(true, currentShipGeometry);
            
            if (movingCameraTarget != null)
                StopCoroutine(movingCameraTarget);
            // The duration scales with distance, so the speed stays constant: 6 units at speed 3
            // gives a 2 s glide.
            float duration = Vector3.Distance(_cameraTarget.transform.position, currentShipGeometry.targetCameraPosition) / _moveCameraTargetSpeed;
            movingCameraTarget = StartCoroutine(MovingCameraTarget(currentShipGeometry.targetCameraPosition, duration));

            UpdateGUI();
        }
        
        /// <summary>
        /// Records where a panel was opened from; it is passed to StatManager with the opening
        /// event.
        /// </summary>
        public enum OpeningSource
        {
            Unknown,
            ShopButton,
            NotEnoughMoneyButton,
            WantToBuyPremium,
            ShipsTree,
            ShipIcon,
            UpgradeButton,
            BuySlot
        }
        
        /// <summary>
        /// Loads the ship into the panel before it becomes active, then logs the opening source.
        /// </summary>
        public void OpenUpgradeShipPanel(ShipId shipId, OpeningSource source)
        {
            upgradeShipPanel.Set(shipId);
            GUIUtils.SetActive(true, upgradeShipPanel);
            StatManager.OnOpenUpgradeShipPanel(source);
        }

        /// <summary>
        /// Show picks the show offset and roll, any other state picks the hide pair; the transition
        /// always lasts setCameraOffsetDuration.
        /// </summary>
        public void OnHidingPanelChangeState(HidingPanel.HideState state) {
            Vector3 cameraOffset = state == HidingPanel.HideState.Show ? showPanelCameraOffset : hidePanelCameraOffset;
            float cameraRotateZ = state == HidingPanel.HideState.Show ? showPanelCameraRotateZ : hidePanelCameraRotateZ;

            if (changeForceCameraOffset != null)
                StopCoroutine(changeForceCameraOffset);
            changeForceCameraOffset = StartCoroutine(SetCameraForceOffset(cameraRotateZ, cameraOffset, setCameraOffsetDuration));
        }

        public void OpenAchievePanel() {
            GUIUtils.SetActive(true, _achievementsPanel);
        }

        /// <summary>
        /// True after Awake, OnConnect or the obsolete-client panel, false after OnLostConnection.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Set only by SetSpectator; Update checks it each frame.
        /// </summary>
        public bool FreeCameraMode { get; private set; }

        /// <summary>
        /// Instantiates a garage model for every ShipId except None and Fisher, skipping ids with
        /// no bundled prefab. Each model is added hidden, and UpdateShip then reveals the current
        /// one.
        /// </summary>
        public void OnLoadShips() {
            foreach (ShipId id in System.Enum.GetValues(typeof(ShipId))) {
                if (id == ShipId.None || id == ShipId.Fisher)
                    continue;

                var prefabSource = UnityConfigs.Bundles.Ships.GetObj(id, BundlesConfig.ShipType.Garage);
                if (!prefabSource) {
                    Debug.LogErrorFormat("not found bundled ship {0}", id);
                    continue;
                }
                
                var shipObj = Instantiate(prefabSource);
                // Setting the parent keeps the world pose, so the prefab's local transform is
                // copied afterwards to place the ship relative to _shipsRoot.
                shipObj.transform.parent = _shipsRoot;
                shipObj.transform.localPosition = prefabSource.transform.localPosition;
                shipObj.transform.localRotation = prefabSource.transform.localRotation;
                shipObj.transform.localScale = prefabSource.transform.localScale;
                _shipGeometries.Add(shipObj.GetComponent <GarageShipGeometryController> ());
                shipObj.SetActive(false);
            }

            UpdateShip();
        }

        public void OpenShop()
        {
            OpenBuyGoldPanel(OpeningSource.ShopButton);
        }

        public void OpenBuyGoldPanel(OpeningSource source)
        {
            GUIUtils.SetActive(true, ShopPanel);
            StatManager.OnOpenShopPanel(source);
        }

        /// <summary>
        /// Grants the reward through the garage client. When show is set, the panel shows the
        /// configured reward for that reason, its shine plays, and onConfirm is bound to the panel
        /// button.
        /// </summary>
        public void GiveReward(RewardReason reason,
                               bool show = false,
                               System.Action onConfirm = null)
        {
            Share.Client.Garage.GiveReward(reason);

            if (show) {
                DoShowReward(RewardConfig.Get(reason).Value, onConfirm);
                rewardPanel.Shine.StartAnimation();
            }
        }

        /// <summary>
        /// The panel is activated before its button action is set.
        /// </summary>
        private void DoShowReward(Reward reward,
                                 System.Action onConfirm = null)

        {
            ShowReward(reward);
            rewardPanel.SetButtonAction(onConfirm);
        }

        /// <summary>
        /// Asks the garage for a reward not yet received and shows it; the return value tells Start
        /// whether the reward panel is now open.
        /// </summary>
        private bool CheckNonReceivedReward()
        {
            var reward = Share.Client.Garage.GiveNonReceivedReward();
            if (reward.HasValue) {
                DoShowReward(reward.Value);
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// The Unity bool check is false once the scene object is destroyed, and returning false
        /// reports that the reward was not shown.
        /// </summary>
        private bool AfterBattleReward(Reward reward) {
            if (this) {
                DoShowReward(reward);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Any payment refreshes the currency-dependent panels.
        /// </summary>
        private void Payment(TorriRex.Model.Payment payment)
        {
            UpdateGUI();
        }
        #endregion NGUIGarageManager methods

        /// <summary>
        /// Serializable holder of widgets and shine animations for tutorial steps to point at;
        /// several properties switch to mobile GUI widgets.
        /// </summary>
        [System.Serializable]
        public class TutorialObjs {
            [SerializeField] private UISprite _openUpgradeShipButtonSprite;
            [SerializeField] private UIWidget _moneysBack;

            [SerializeField]
            private UISprite _buyAbilityPanelSprite;
            [SerializeField]
            private UISprite _buyAbilityButtonSprite;
            [SerializeField]
            private GUI_Scripts.WSAD.FullScreenModeOnOff_Script _fullscreenSwitcher;
            [SerializeField]
            private UISprite _fullscreenSwitchSprite;

            [SerializeField] private UIWidget _premiumWidget;
            [SerializeField] private GameObject _addPremiumButton;
            
            [SerializeField] private ShineAnimation _premiumShine;

            [SerializeField] private ShineAnimation _upgradeShipButtonShine;
            [SerializeField] private ShineAnimation _buyAbilityButtonShine;

            /// <summary>
            /// On mobile this is the upgrade button of the ship summary, otherwise the serialized
            /// sprite.
            /// </summary>
            public UIWidget openUpgradeShipButtonSprite
                => DevelopManager.IsMobile
                       ? Share.GarageScene.Gui.ShipSummary.UpgradeButtonWidget
                       : _openUpgradeShipButtonSprite;
            public UIWidget moneysBack {
                get { return _moneysBack; }
            }

            /// <summary>
            /// Resolved on each access through the scene's current upgrade panel, so it follows
            /// whichever panel upgradeShipPanel picks.
            /// </summary>
            private UnityClient.GUI_Scripts.UpgradeShip.UpgradeShipParameter gunDamageUpgradeParam
                => Share.GarageScene.upgradeShipPanel
                       .GetUpgradeShipParameter(ShipParameterType.GunDamage);

            /// <summary>
            /// On mobile this reads Gui.ShipPanel directly instead of going through
            /// upgradeShipPanel.
            /// </summary>
            public UIWidget GunParameterWidget
                => DevelopManager.IsMobile
                       ? Share.GarageScene.Gui.ShipPanel
                              .GetUpgradeShipParameter(ShipParameterType.GunDamage).Widget
                       : gunDamageUpgradeParam.Widget;

            public UnityClient.GUI_Scripts.UpgradeShip.UpgradeShipParameterButton upgradeGunDamageButton
                => gunDamageUpgradeParam.UpgradeButton;

            internal ShineAnimation upgradeGunDamageButtonShine
                => upgradeGunDamageButton.ShineAnimation;

            public UISprite buyAbilityPanelSprite {
                get { return _buyAbilityPanelSprite; }
            }
            public UISprite buyAbilityButtonSprite {
                get { return _buyAbilityButtonSprite; }
            }
            public GUI_Scripts.WSAD.FullScreenModeOnOff_Script fullscreenSwitcher {
                get { return _fullscreenSwitcher; }
            }
            public UISprite fullscreenSwitchSprite {
                get { return _fullscreenSwitchSprite; }
            }
            public UIWidget premiumWidget {
                get { return _premiumWidget; }
            }
            public GameObject addPremiumButton {
                get { return _addPremiumButton; }
            }

            internal ShineAnimation premiumShine {
                get { return _premiumShine; }
            }

            internal ShineAnimation upgradeShipButtonShine {
                get { return _upgradeShipButtonShine; }
            }

            internal ShineAnimation buyAbilityButtonShine {
                get { return _buyAbilityButtonShine; }
            }
        } //TutorialObjs
    
        /// <summary>
        /// Test-build tools: objects and buttons shown only when state is true, plus shortcuts that
        /// grant slots, ships and upgrades through the admin client.
        /// </summary>
        [System.Serializable]
        class DeveloperObjs
        {
            [SerializeField] private bool _state = false;
            [SerializeField] private GameObject[] _objs;

            [SerializeField] private ActionButton offlineModeButton;
            [SerializeField] private ActionButton buyShipsButton;
            [SerializeField] private ActionButton buyAndUpgradeShipsButton;

            /// <summary>
            /// True only in a test build with the serialized switch on.
            /// </summary>
            private bool state
                => DevelopManager.TestBuild && _state;

            /// <summary>
            /// Last visibility applied by SetActivity, so it only acts when state changes.
            /// </summary>
            bool prevState;

            /// <summary>
            /// Tops up gold to exactly the cost of the missing slots, then buys them. Example:
            /// target 5, 3 slots, slot cost 100, wallet 50 gives 2 slots, cost 200, so 150 gold is
            /// added. If the target is not above the current slot count, nothing is added or
            /// bought.
            /// </summary>
            private void BuySlots(int targetCount)
            {
                var slotCost = TorriRex.Model.Ships.GetNewSlotCost();
                var slotsToAdd = targetCount - Share.Client.User.Ships.ShipSlotsCount;

                var costOfSlots = slotCost[Currency.Gold] * slotsToAdd;
                var goldsToAdd = costOfSlots - Share.Client.User.Wallet[Currency.Gold];
                if (goldsToAdd > 0) {
                    Share.Client.Admin.ForceAddMoney(Currency.Gold, goldsToAdd);
                }
                for (int i = 0; i < slotsToAdd; ++i) {
                    Share.Client.User.BuyNewSlot(true);
                }
            }

            /// <summary>
            /// Test builds only: grows slots to ShipConfig.MaxCount - 1, adds every configured ship
            /// the user lacks, and refreshes the GUI.
            /// </summary>
            private void BuyAllShips() {
                if (!DevelopManager.TestBuild) {
                    return;
                }
                BuySlots(ShipConfig.MaxCount - 1);
                foreach (var ship in ShipConfig.GetValues()) {
                    if (Share.Client.User.Ships[ship.Id] == null) {
                        Share.Client.Admin.ForceAddShip(ship.Id);
                    }
                }
                Share.GarageScene.UpdateGUI();
            }

            /// <summary>
            /// After the admin buy-and-upgrade, every ability of each owned ship is bound to a hot
            /// key in the ship's ordered ability order.
            /// </summary>
            private void BuyAndUpgradeAllShips()
            {
                if (!DevelopManager.TestBuild)
                {
                    return;
                }
                BuySlots(ShipConfig.MaxCount - 1);
                Share.Client.Admin.ForceBuyAndUpgradeAllShips();
                foreach (var ship in Share.Client.User.Ships)
                {
                    foreach (var abilityId in ship.Abilities.MakeOrdered()) {
                        AbilityBuyPanel.SetAbilityHotKey(ship.Id, abilityId);
                    }
                }
                Share.GarageScene.UpdateGUI();
            }

            /// <summary>
            /// prevState is set to the opposite of state so the first SetActivity always applies.
            /// In test builds the buttons are wired, and if the user owns more ships than slots,
            /// slots are bought up to the ship count.
            /// </summary>
            public void OnAwake()
            {
                prevState = !state;
                SetActivity();
                if (DevelopManager.TestBuild)
                {
                    buyShipsButton.SetButton(BuyAllShips);
                    buyAndUpgradeShipsButton.SetButton(BuyAndUpgradeAllShips);

                    if (Share.Client.User.Ships.Count() > Share.Client.User.Ships.ShipSlotsCount) {
                        BuySlots(Share.Client.User.Ships.Count());
                    }
                }
            }

            /// <summary>
            /// Null entries in _objs are skipped, and each shown or hidden object's parent UIPanel
            /// is refreshed so NGUI redraws it.
            /// </summary>
            public void SetActivity() {
                if (prevState != state) {
                    for (int i = 0; i < _objs.Length; ++i) {
                        if (!_objs[i]) {
                            continue;
                        }
                        NGUITools.SetActive(_objs[i], state);
                        _objs[i].GetComponentInParent <UIPanel>().Refresh();
                    }
                    GUIUtils.SetActive(state, offlineModeButton, buyShipsButton, buyAndUpgradeShipsButton);
                    prevState = state;
                }
            }
        } //DeveloperObjs
    }
}
