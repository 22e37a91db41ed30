/*
 * Presents a networked arena battle in a Unity scene. The manager registers itself as the battle
 * client's listener and turns each server event into work on per-object controllers kept in one
 * dictionary keyed by object id. UpsertObject creates a controller the first time an id appears
 * and re-places it on each later event. Most other events look the controller up, cast it to the
 * type the event needs, and do nothing when the id is unknown or the type differs. Coroutines
 * report battle progress and sample ping, and every exit path goes through Exit, which leaves the
 * room and loads the garage scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Geometry;
using Common.Nexus;
using PathologicalGames;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityClient.Bots;
using UnityClient.Configs;
using UnityClient.Controllers;
using UnityClient.Effects.Abilities;
using UnityClient.Effects.Controller.Debuff;
using UnityClient.GUI_Scripts;
using UnityClient.Mobs;
using UnityClient.Network;
using UnityClient.Objects;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Structs;
using UnityClient.Utility;
using UnityClient.Weapons;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Dictionary = Common.Nexus.Dictionary;
using Random = System.Random;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

namespace UnityClient.Managers
{
    /// <summary>
    /// Scene-level hub for one battle. Awake publishes the instance through Share.GameScene, and
    /// OnDestroy clears it again.
    /// </summary>
    public class GameSceneManager : MonoBehaviour, IBattleListener
    {
        [SerializeField] private ShellManager _shells;
        [SerializeField] private SpawnPool _effectsPool;
        [SerializeField] private UnityInstancesConfig _instancesConfig;
        [SerializeField] private GameSceneGUI _guiManager;
        [SerializeField] private SceneEnviromentManager _enviromentManager;
        [SerializeField] private SceneServiceManager _serviceManager;
        [SerializeField] private GameSceneGeometry _geometryManager;
        [SerializeField] private GameScene _gameScene;
        /// <summary>
        /// Incremented by NextRocketId, so ids issued by this instance start at 1.
        /// </summary>
        private int _rocketCounter;

        /// <summary>
        /// Live controllers by object id. The create methods and UpsertObject add entries; Removed,
        /// Died and Finished take them out.
        /// </summary>
        protected readonly Dictionary<ObjectId, GamePlayObject> _controllers = new Dictionary<ObjectId, GamePlayObject>();

        public event Action OnCreateCurrentPlayerEvent;
        public event Action OnCurrentPlayerDieEvent;

        void IBattleListener.PlayerRespawned(PlayerInfo info, int where, float hp, float mp, float ox, float oz)
        {
            // Outside the tutorial, respawns that arrive before StartDeathmatchGame sets Inited
            // are dropped.
            if (!IsTutorial && !Inited)
                return;
            // An out-of-range spawn index is reported through the garage error call and then
            // replaced with point 0, so the lookup below cannot go out of bounds.
            if (where < 0 || where >= SceneService.SpawnPoints.Length)
            {
                Share.Client.Garage.UserErr(string.Format("incorrect spawn point {0} on scene {1}", where, SceneManager.GetActiveScene().name), string.Empty);
                where = 0;
            }
            Transform point = SceneService.SpawnPoints[where];
            Vector3 position = point.position;
            // Offsets are fractions of the spawn point's scale, measured from its centre. With
            // localScale.x 10 and ox 0.3, x moves by -5 + 3 = -2; an ox of 0.5 keeps the point's
            // own x.
            position.x += -point.localScale.x * 1f / 2 + point.localScale.x * ox;
            position.z += -point.localScale.z * 1f / 2 + point.localScale.z * oz;
            // Creates the player's controller if it is missing, or moves the existing one to the
            // spawn pose.
            UpsertObject(info.Id, position, point.rotation);
            StatManager.OnSpawn(info, position.ToNet());
        }

        void IBattleListener.PlayerState(PlayerInfo info, ObjectState state)
        {
            this.LogInfo("PlayerState({0}, {1})", info, state);
            // UpsertObject can return null when the battle object is neither a ship nor an ability
            // tower with a known owner.
            var controller = UpsertObject(info.Id, state.Position.Position.FromNet(), state.Position.Rotation.FromNet());
            // The controller is first snapped to the state's pose by UpsertObject, then handed the
            // full position data.
            controller.Position(state.Position);
        }

        void IBattleListener.BotCreated(MobInfo info)
        {
            // Mobs start at their creation point with no rotation. The upsert creates a controller
            // only for ability towers whose owner is already registered.
            UpsertObject(info.Id, info.CreationPos.FromNet(), Quaternion.identity);
        }

        void IBattleListener.BotState(MobInfo info, ObjectState state)
        {
            var controller = UpsertObject(info.Id, state.Position.Position.FromNet(), state.Position.Rotation.FromNet());
            controller.Position(state.Position);
        }

        void IBattleListener.Removed(ObjectId id)
        {
            GamePlayObject obj;
            // Unknown ids are ignored. Known ones are unregistered before DestroyThis runs.
            if (_controllers.TryGetValue(id, out obj))
            {
                _controllers.Remove(id);
                obj.DestroyThis();
            }
        }

        void IBattleListener.Shot(ShotInfo info)
        {
            GamePlayObject controller;
            // The shooter's controller plays the shot if it exists. Statistics record the shot
            // either way.
            if (_controllers.TryGetValue(info.ActorId, out controller))
                controller.Shot(info);
            StatManager.OnShot(info);
        }

        void IBattleListener.DamageApplied(HitInfo hit)
        {
            // Statistics see every hit, including ones filtered out below.
            StatManager.OnHit(hit);

            // Hits with an unset damage type, and grenade hits, never reach the victim's
            // controller.
            if (hit.Damage.Type == default(DamageType) || hit.Damage.Type == DamageType.Grenade)
                return;

            if (hit.Damage.Type == DamageType.Rocket)
            {
                // A rocket hit is skipped when the shooting player still tracks that shot id in
                // playerRockets.
                var player = _controllers.FindOrDefault(hit.Actor) as Player;
                if (player && player.playerRockets.ContainsKey(hit.ShootId)) //Player has own control on self-ded
                    return;
            }
            else if (!HitableAbility.DamageableOnClientAbils(hit.AbilityId))
            {
                var player = _controllers.FindOrDefault(hit.Actor) as Player;
                if (player && player.AbilityShells.ContainsKey(hit.ShootId))
                    return;
            }

            GamePlayObject controller;
            // All remaining hits go to the victim's controller, if it is registered.
            if (_controllers.TryGetValue(hit.Victim, out controller))
                controller.DamageApplied(hit);
        }

        void IBattleListener.Died(ObjectId victimId, ObjectId id, DateTime respawnTime, Cost forceRespawnCost)
        {
            var controller = _controllers.FindOrDefault(victimId);
            if (controller != null)
            {
                // The kill log only records deaths of Player controllers, and only when a log
                // panel exists.
                if (controller is Player && Share.GameScene.Gui.LogPanel != null)
                    Share.GameScene.Gui.LogPanel.SetLog(id, victimId);
                controller.Death();
            }

            // Compares the victim with the local user id, so the current player's ability
            // selection is cleared even if its controller was not found.
            if (victimId == Share.Client.User.Id)
                CurrentPlayerController.Instance.DeselectAbility();

            // Unregisters the victim after Death, without calling DestroyThis as Removed does.
            _controllers.Remove(victimId);

            StatManager.OnDeath(victimId, id);
        }

        void IBattleListener.Finished()
        {
            // Every controller gets Death before the dictionary is emptied, which leaves nothing
            // behind for a later battle.
            foreach (var controller in _controllers.Values)
                controller.Death();
            _controllers.Clear();
        }

        void IBattleListener.Collision(ObjectId id1, ObjectId id2, float force)
        {
            // Only collisions where the second id is the local user are handled. The force is
            // passed to the current player's reflect logic.
            if (id2 == Share.Client.User.Id)
            {
                var player = _controllers.FindOrDefault(id2) as CurrentPlayerController;
                if (player != null)
                    player.CollisionReflect(force);
            }
        }

        void IBattleListener.Explosion(ObjectId objId, int rocketId, ObjectId victim, DateTime time, IList<HitInfo> hits)
        {
            // Rockets normally belong to a Player. Only in the tutorial is a HelicopterScript
            // tried as the owner.
            var bomber = _controllers.FindOrDefault(objId) as Player;
            if (bomber != null)
                bomber.DestroyRocket(rocketId, time, victim, hits);
            else if (IsTutorial)
            {
                var objController = _controllers.FindOrDefault(objId) as HelicopterScript;
                if (objController)
                    objController.DestroyRocket(rocketId, time, victim, hits);
            }
        }

        void IBattleListener.ShellExplosion(ObjectId playerId, int shellId, Vector3Net pos)
        {
            // Only remote players get the burst through this path. Other controller types ignore
            // shell explosions.
            var player = _controllers.FindOrDefault(playerId) as AnotherPlayerController;
            if (player != null)
                player.BurstAbilityShell(shellId, pos.FromNet());
        }

        void IBattleListener.BotStateChanged(ObjectId id, TowerState state)
        {
            // Server state changes are applied only to ability tower controllers.
            var controller = _controllers.FindOrDefault(id) as AbilityTowerController;
            if (controller != null)
                controller.SetStateFromServer(state);
        }

        void IBattleListener.BonusPicked(ObjectId actorId, int index, Bonus bonus)
        {
            // controller is null when the actor is not a registered Player, and PickUp still
            // receives it.
            var controller = _controllers.FindOrDefault(actorId) as Player;
            // The bonus index selects a scene bonus. Indexes past the end are logged only when
            // this instance is the current game scene.
            if (index < SceneService.Bonuses.Length)
                SceneService.Bonuses[index].PickUp(controller);
            else if (Share.GameScene == this)
                Debug.LogErrorFormat("try to pick up bonus with wrong num: {0}, Scene: {1}", index, SceneManager.GetActiveScene().name);
            // The bonus label and sound side apply only when the local user picked the bonus.
            if (actorId == Share.Client.User.Id)
                Gui.Labels.ActivateBonusLabel(bonus.Type);
            StatManager.OnTakeBonus(actorId, bonus.Type);
        }

        void IBattleListener.BonusRecovered(int index)
        {
            // Respawns the bonus at that index with Reset(true). An out-of-range index is logged
            // instead.
            if (index < SceneService.Bonuses.Length)
                SceneService.Bonuses[index].Reset(true);
            else
                Debug.LogErrorFormat("Try to recover bonus with wrong num: {0}, Scene: {1}", index, SceneManager.GetActiveScene().name);
        }

        void IBattleListener.EffectAdded(ObjectId id, Effect effect)
        {
            // Effects are shown only on Player controllers, through their ship effects controller.
            var player = _controllers.FindOrDefault(id) as Player;
            if (player != null)
                player.ShipEffectsController.ActivateEffect(effect);
        }

        void IBattleListener.EffectRemoved(ObjectId id, EffectId effectId)
        {
            var player = _controllers.FindOrDefault(id) as Player;
            if (player != null)
                player.ShipEffectsController.RemoveEffect(effectId);
        }

        void IBattleListener.AbilityUsed(ObjectId id, ShotInfo info)
        {
            // The ability controller of the acting player replays the use.
            var player = _controllers.FindOrDefault(id) as Player;
            if (player != null)
                player.ShipAbilitiesController.AbilityUsed(info);
        }

        void IBattleListener.UseAbilityFailed(ObjectId objectId, AbilityId ability, int shellId)
        {
            // A failed ability only matters to the local player, who drops the pending shell with
            // that id.
            var controller = _controllers.FindOrDefault(objectId) as CurrentPlayerController;
            if (controller != null)
                controller.CancelAbilityShell(shellId);
        }

        void IBattleListener.BarsChanged(ObjectId objectId, float hp, float mp, BarsChangeReason reason)
        {
            // The reason is not used here. Any registered controller receives the new hp and mp.
            var controller = _controllers.FindOrDefault(objectId);
            if (controller != null)
                controller.BarsChanged(hp, mp);
        }

        void IBattleListener.Moved(ObjectId id, MoveType type)
        {
            // Only remote players animate move events. Statistics record the move type for every
            // id.
            var player = _controllers.FindOrDefault(id) as AnotherPlayerController;
            if (player != null)
                player.OnMoveEvent(type);
            StatManager.OnUseMoving(id, type);
        }

        void IBattleListener.Positioned(ObjectPosition position)
        {
            // Unknown ids are still passed to statistics.
            var controller = _controllers.FindOrDefault(position.Id);
            if (controller != null)
                controller.Position(position);
            StatManager.OnMove(position.Id, position.Position);
        }

        void IBattleListener.WeaponTypeChanged(ObjectId id, WeaponType weaponType)
        {
            var player = _controllers.FindOrDefault(id) as Player;
            if (player != null)
                player.SetWeaponModel(weaponType);
        }

        /// <summary>
        /// On mobile the input comes from the on-screen move joystick, otherwise from the mouse
        /// control script. The next two properties follow the same split.
        /// </summary>
        public Vector2 MoveCoords
        {
            get
            {
                return DevelopManager.IsMobile ? Gui.MobileControls.MoveJoystick.Coords : MouseControl_Script.MoveCoords;
            }
        }

        public bool AttackPressed
        {
            get
            {
                return DevelopManager.IsMobile ? Gui.MobileControls.AttackJoystick.Pressed : MouseControl_Script.AttackPressed;
            }
        }

        public bool AccelerationPressed
        {
            get
            {
                return DevelopManager.IsMobile ? Gui.MobileControls.MoveToggle.State : MouseControl_Script.AccelerationPressed;
            }
        }

        /// <summary>
        /// Set true one frame after a deathmatch starts. Until then PlayerRespawned ignores events
        /// outside the tutorial.
        /// </summary>
        public bool Inited { get; protected set; }
        public IEnumerable<GamePlayObject> Controllers { get { return _controllers.Values; } }
        public ShellManager shells { get { return _shells; } }
        internal GameSceneGUI Gui { get { return _guiManager; } }
        internal SceneEnviromentManager Enviroment { get { return _enviromentManager; } }
        internal SceneServiceManager SceneService { get { return _serviceManager; } }
        internal GameSceneGeometry Geometry { get { return _geometryManager; } }
        internal UnityInstancesConfig InstancesConfig { get { return _instancesConfig; } }
        /// <summary>
        /// Name of the effects pool object that Awake searches for before creating one. Subclasses
        /// may override it.
        /// </summary>
        public virtual Configs.OtherConfigs.PoolType effectsPoolType { get { return Configs.OtherConfigs.PoolType.PoolEffects; } }
        public GameScene Scene { get { return _gameScene; } }
        public bool IsTutorial { get { return _gameScene == GameScene.Tutorial; } }
        /// <summary>
        /// Fixed map extent of 250 by 250, whatever the scene.
        /// </summary>
        internal Vector2 MapSize { get { return new Vector2(250, 250); } }
        public bool SpectatorMode { get; private set; }
        /// <summary>
        /// Whole-millisecond running mean kept by PingCounter. It is static, so every instance
        /// shares it.
        /// </summary>
        internal static int AveragePing { get; private set; }

        protected virtual void Awake()
        {
            // Registers this manager before any battle events arrive, so listener calls reach this
            // instance.
            Share.GameScene = this;
            Share.Client.Battle.Listener = this;
            // The effects pool is instantiated only when no scene object with the pool type's name
            // exists, which avoids a second pool.
            if (!GameObject.Find(effectsPoolType.ToString()))
                Instantiate(_effectsPool, Vector3.zero, Quaternion.identity);
            Enviroment.SetGraphicsHD(ArenaSettings.GraphicsMode == GraphicsMode.Hd);
            Inited = false;
            // Tutorials do not report battle entry, ping or progress statistics.
            if (!IsTutorial)
                StatManager.OnEnterInBattle();
        }

        protected virtual void Start()
        {
            if (DevelopManager.IsMobile)
                MobileControl.OnStartScene();
            // In deathmatch, readiness is signalled after a one-frame delay.
            if (Share.IsDeathmatch())
                StartCoroutine(StartDeathmatchGame());

            if (Application.platform == RuntimePlatform.OSXWebPlayer)
                GameManager.Instance.FullscreenManager.ResetFullscreenState();

            if (!IsTutorial)
            {
                // The send interval is read once here. The loop then runs until StopAllCoroutines
                // in OnDestroy.
                StartCoroutine(SendBattleProgressRoutine(StatManager.BattleProgressDelaySending()));
                StartCoroutine(PingCounter());

                this.LogInfo("garage fps: {0}", ArenaSettings.AverageFps);
                // When the garage measured low fps, external geometry is turned off for the
                // battle.
                if (ArenaSettings.IsLowFps)
                    Geometry.DisableExternalGeometry();
            }

            // A listener is created and attached to the main camera only when none exists yet.
            if (AudioListenerController.instance == null)
            {
                AudioListenerController listener = Instantiate(UnityConfigs.UnityInstances.AudioListener);
                listener.SetParent(Camera.main.transform);
                listener.transform.localPosition = Vector3.zero;
            }
        }

        protected virtual void Update()
        {
            // The battle client advances once per frame from here.
            Share.Client.Battle.Tick();
        }

        /// <summary>
        /// Input is read in LateUpdate, after every Update. Spectators skip input entirely.
        /// </summary>
        private void LateUpdate()
        {
            if (SpectatorMode)
                return;
            if (DevelopManager.IsMobile)
                MobileControl.OnUpdate(Time.deltaTime);
            else
                MouseControl_Script.OnUpdate();
        }

        private void OnDestroy()
        {
            // Stops the progress, ping and exit coroutines before the shared scene reference is
            // cleared.
            StopAllCoroutines();
            Share.GameScene = null;
        }

        private void OnApplicationQuit()
        {
            // Quitting during a real battle is reported as an AppQuit leave.
            if (!IsTutorial)
                StatManager.OnEndBattle(LeaveReason.AppQuit);
        }

        private IEnumerator SendBattleProgressRoutine(float delay)
        {
            while (true)
            {
                yield return new WaitForSeconds(delay);
                StatManager.SendBattleProgress();
            }
        }

        private IEnumerator StartDeathmatchGame()
        {
            // Waits one frame so the other Start methods have run before readiness is sent.
            yield return null;
            Inited = true;
            Share.Client.Rooms.Ready();
        }

        private static int _pingCounter;
        private IEnumerator PingCounter()
        {
            _pingCounter = 0;
            AveragePing = 0;

            // Samples every 10 seconds until the state becomes EndDeathmatch. Example: a mean of
            // 40 over 3 samples plus a new 80 gives (40*3+80)/4 = 50. Integer division truncates.
            while (Share.CurrentState != GameState.EndDeathmatch)
            {
                AveragePing = (AveragePing * _pingCounter + Share.Client.Battle.LastPing.Milliseconds) / (_pingCounter + 1);
                _pingCounter++;

                yield return new WaitForSeconds(10f);
            }
        }

        private AnotherPlayerController CreateAnotherPlayer(BattleShip obj)
        {
            this.LogInfo("create another player: {0}", obj);

            // The new remote player is named after its object id and put on a fixed layer.
            var player = Instantiate(UnityConfigs.UnityInstances.AnotherPlayerObj);
            player.name = obj.Id.ToString();
            var iLayer = LayersMasks.GetLayerNum(32768);
            player.layer = iLayer;

            var control = player.GetComponent<AnotherPlayerController>();
            control.SetObject(obj);
            // Remote players start with the EnemyToAll team.
            control.SetTeam(Team.EnemyToAll);
            // Registered before the GUI objects and Init run, so lookups by id already succeed
            // during setup.
            _controllers[obj.Id] = control;
            Gui.CreateAnotherPlayerGuiObjs(player, obj.Info.Nick);
            control.Init(obj.Info.Nick);

            return control;
        }

        private CurrentPlayerController CreateCurrentPlayer(BattleShip obj)
        {
            var player = Instantiate(UnityConfigs.UnityInstances.CurrentPlayerObj);
            player.name = obj.Id.ToString();

            var control = player.GetComponent<CurrentPlayerController>();
            control.SetObject(obj);
            _controllers[obj.Id] = control;
            // Mobile or standalone controls are set up from the ship data, matching the input
            // split of MoveCoords.
            if (DevelopManager.IsMobile)
                Gui.MobileControls.Setup(obj.Ship);
            else
                Gui.StandaloneControls.Setup(obj.Ship);
            control.SetWeaponAbilityPanelManager(Gui.WeaponAbilityPanel);
            Gui.CreateCurrentPlayerGuiObjs(player);
            // Subscribers are notified only after the controller is registered and its GUI exists.
            if (OnCreateCurrentPlayerEvent != null)
                OnCreateCurrentPlayerEvent();

            return control;
        }

        private GamePlayObject UpsertObject(ObjectId id, Vector3 position, Quaternion rotation)
        {
            GamePlayObject controller;
            // Creation happens only for ids not yet registered. Existing controllers go straight
            // to repositioning.
            if (!_controllers.TryGetValue(id, out controller))
            {
                var obj = Share.CurrentBattle.FindObject(id);
                var ship = obj as BattleShip;
                if (ship != null)
                {
                    // A ship becomes the current player when its id matches the logged-in user,
                    // and a remote player otherwise.
                    if (ship.Id == Share.Client.User.Id)
                    {
                        controller = CreateCurrentPlayer(ship);
                        Gui.SetActiveStatPanel(Gui.StatButtonPressed);
                    }
                    else
                    {
                        controller = CreateAnotherPlayer(ship);
                    }
                }
                else
                {
                    var mob = obj as BattleMob;
                    if (mob != null)
                    {
                        switch (mob.Info.Type)
                        {
                            // Ability towers are built only when their master is already a
                            // registered Player. Other bot types leave controller null.
                            case BotType.AbilityTower:
                                var owner = _controllers.FindOrDefault(mob.Info.MasterId) as Player;
                                if (owner != null)
                                {
                                    controller = AbilityTowerController.Make(owner, mob);
                                    // Add throws on a duplicate key, but the id was just confirmed
                                    // absent.
                                    _controllers.Add(id, controller);
                                }
                                break;
                        }
                    }
                }
            }

            if (controller != null)
            {
                this.LogInfo("Upsert at: {0}, {1}", position.ToNet(), rotation.ToNet());
                // Each upsert, new or existing, sets the transform directly and then calls
                // ResetPosition so the controller starts from the new pose.
                controller.gameObject.transform.position = position;
                controller.gameObject.transform.rotation = rotation;
                controller.ResetPosition();
            }

            return controller;
        }

        private IEnumerator ExitRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            Exit(LeaveReason.Unknown);
        }

        /// <summary>
        /// End-of-battle statistics are sent only while still in Deathmatch. The room is left, the
        /// state set to Garage and the garage scene requested, in that order.
        /// </summary>
        private void Exit(LeaveReason reason)
        {
            if (Share.CurrentState == GameState.Deathmatch)
                StatManager.OnEndBattle(reason);
            Share.Client.Rooms.Exit();
            Share.SetCurrentState(GameState.Garage);

            LoadLevelManager.SetSceneToLoad(GameScene.Garage);
        }

        internal void SetSpectatorMode(bool state)
        {
            // Spectator mode is applied to input (via LateUpdate), the main camera and the GUI
            // together.
            SpectatorMode = state;
            SceneService.MainCamera.SpectatorMode = state;
            Gui.SetSpectatorMode(state);
        }

        public float GetSkyDownSurfaceY(Vector3 worldPosition)
        {
            // Height is sampled from the active terrain and raised by the scene's sky offset.
            // Without a terrain the result is a constant 1.
            if (Terrain.activeTerrain)
                return Terrain.activeTerrain.SampleHeight(worldPosition) + SceneService.SkyYOffset;
            return 1f;
        }

        public GamePlayObject FindObject(ObjectId id)
        {
            return _controllers.FindOrDefault(id);
        }

        public IEnumerable<GamePlayObject> GetEnemies(Team team)
        {
            // Filtered lazily, so the dictionary is read when the sequence is enumerated.
            return _controllers.Values.Where(controller => TeamUtils.IsEnemies(team, controller.Team));
        }

        public virtual void SetPause(bool state)
        {
            // A time scale of 0 also stops WaitForSeconds coroutines, since they run on scaled
            // time.
            Time.timeScale = state ? 0 : 1;
        }

        public void ResetGameForCurrentState()
        {
            switch (Share.CurrentState)
            {
                // Deathmatch and loading both reset the scene service and restore the stat panel
                // to the button's state.
                case GameState.Deathmatch:
                    SceneService.Reset();
                    Gui.SetActiveStatPanel(Gui.StatButtonPressed);
                    break;
                // At battle end the stat panel is forced open and the end is reported as
                // BattleEnd. Other states change nothing.
                case GameState.EndDeathmatch:
                    Gui.SetActiveStatPanel(true);
                    StatManager.OnEndBattle(LeaveReason.BattleEnd);
                    break;
                case GameState.LoadingDeathmatch:
                    SceneService.Reset();
                    Gui.SetActiveStatPanel(Gui.StatButtonPressed);
                    break;
            }
        }

        public int NextRocketId()
        {
            // Pre-increment: the first call returns 1.
            return _rocketCounter += 1;
        }

        public void OnLostConnection()
        {
            // Test runs stay in the scene after a disconnect.
            if (GameManager.IsTestRun)
                return;

            if (Gui && Gui.ErrorPanel)
                Gui.ErrorPanel.Enable(LangUtils.Lang("Entries.LostConnection"), true);
            if (CursorManager.Instance)
                CursorManager.Instance.CheckCursorState();
            // Leaves for the garage one second after the error panel is shown.
            StartCoroutine(ExitRoutine(1));
        }

        public void SetGameStats(GameStatistic gameStat, bool showWindow)
        {
            if (showWindow && !Gui.StatPanel.gameObject.activeInHierarchy)
                GUIUtils.SetActive(true, Gui.StatPanel);
            // The player stats are copied into a new list before being handed to the panel.
            var playersStat = new System.Collections.Generic.List<BattleStatsShort>(gameStat.PlayersStat);
            Gui.StatPanel.SetPlayersStat(playersStat);
            StatManager.OnGetStat(gameStat);
            if (CursorManager.Instance)
                CursorManager.Instance.CheckCursorState();
            // After the final stats arrive, the exit is scheduled at the room's TimeForGame.
            // Example: 15 seconds remaining gives a 15-second delay.
            if (Share.CurrentState == GameState.EndDeathmatch)
            {
                var delay = (float)(Share.Client.Rooms.TimeForGame - DateTime.UtcNow).TotalSeconds;
                StartCoroutine(ExitRoutine(delay));
            }
        }

        public void OnCurrentPlayerDie()
        {
            if (OnCurrentPlayerDieEvent != null)
                OnCurrentPlayerDieEvent();
        }

        public virtual bool IsCursorRequired()
        {
            // A cursor is needed whenever the settings, stat or error panel is active.
            return Gui.SettingsPanel.gameObject.activeSelf || Gui.StatPanel.gameObject.activeSelf || Gui.ErrorPanel.gameObject.activeSelf;
        }

        public void MenuExit()
        {
            Exit(LeaveReason.GameMenuExit);
        }

        public void StatisticExit()
        {
            Exit(LeaveReason.StatisticExit);
        }

    }
}
