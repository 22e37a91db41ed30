/*
 * Runs a tutorial battle scene. Awake spawns pooled templates with their shadows: either one
 * piranha boss, or a row of attack targets plus three hidden helicopters. It also enables A*
 * pathfinding and records the default fixed timestep. Start tells the battle client to begin the
 * tutorial and registers every spawned object as a precreated bot with a HUD. Public methods then
 * reveal bonuses, activate helicopters, boost the player sideways relative to registered tutorial
 * rockets, point at the ability icon, or pause by easing Time.timeScale along curves in a
 * coroutine. OnDestroy restores the timestep and time scale.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Pathfinding;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Battle.Packet;
using TorriRex.Model.Config;
using TorriRex.Model.Network;
using Unity.Localization;
using UnityClient.Bots;
using UnityClient.Configs;
using UnityClient.Controllers;
using UnityClient.Enviroment;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.Hud;
using UnityClient.Mobs;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using UnityClient.Schemes;
using UnityClient.Tutorial;
using UnityClient.Utility;
using UnityClient.Weapons;
using UnityEngine;
using XftWeapon;
using Rocket = UnityClient.Weapons.RocketScript;
using Share = UnityClient.Share;

namespace UnityClient.Managers
{
    public class TutorialSceneManager : GameSceneManager
    {
        /// <summary>
        /// Keys for the template table in TutorialObjs; InitObjs looks up targets, helicopters and
        /// the boss, each with its shadow, by these values.
        /// </summary>
        public enum TutorialStuffType
        {
            Unknown = 0,
            Target,
            TargetShadow,
            DeadTarget,
            HelicopterGunner,
            HelicopterRocket,
            HelicopterShadow,
            Piranha,
            PiranhaShadow,
            DeadPiranha
        }

        /// <summary>
        /// One inspector row pairing a key with the template object that GetInstance returns for
        /// it.
        /// </summary>
        [Serializable]
        private class TutorialObjEntry
        {
            [SerializeField]
            private TutorialStuffType _type;
            [SerializeField]
            private GameObject _obj;

            public TutorialStuffType Type { get { return _type; } }
            public GameObject Obj { get { return _obj; } }
        }

        /// <summary>
        /// Scene references assigned in the inspector; attackTargets, helicopters and boss are
        /// plain auto-properties that InitObjs fills at runtime with spawned instances.
        /// </summary>
        [Serializable]
        private class TutorialObjs
        {
            [SerializeField]
            private GameObject[] _moveTargets;
            [SerializeField]
            private GameObject[] _attackTargets;
            [SerializeField]
            private Transform[] _attackTargetPlaces;
            [SerializeField]
            private GameObject[] _helicopters;
            [SerializeField]
            private Transform[] _helicopterPlaces;
            [SerializeField]
            private GameObject _boss;
            [SerializeField]
            private Transform _bossPlace;
            [SerializeField]
            private BonusGeometry _healBonus;
            [SerializeField]
            private BonusGeometry _ddBonus;
            [SerializeField]
            private GameObject _tramplinObj;
            [SerializeField]
            private GameObject _boostAreaPrefab;
            [SerializeField]
            private GameObject _moveTargetMapPrefab;
            [SerializeField]
            private GameObject _pointer;
            [SerializeField]
            private ScenarioAvatar _scenarioAvatar;
            [SerializeField]
            private HudController _targetHUD;
            [SerializeField]
            private HudController _helicopterHUD;
            [SerializeField]
            private HudController _piraniaHUD;
            [SerializeField]
            private TutorialObjEntry[] _instances;

            public GameObject[] moveTargets { get { return _moveTargets; } }
            /// <summary>
            /// Holds one spawned target per entry of AttackTargetPlaces, with a null entry wherever
            /// InitObj returned null.
            /// </summary>
            public GameObject[] attackTargets { get; set; }
            public Transform[] AttackTargetPlaces { get { return _attackTargetPlaces; } }
            /// <summary>
            /// Filled with three spawned helicopters only outside the boss fight and left null in
            /// it.
            /// </summary>
            public GameObject[] helicopters { get; set; }
            public Transform[] HelicopterPlaces { get { return _helicopterPlaces; } }
            /// <summary>
            /// Assigned only in the boss fight; Boss() returns null while it is unset.
            /// </summary>
            public GameObject boss { get; set; }
            public Transform BossPlace { get { return _bossPlace; } }
            public BonusGeometry HealBonus { get { return _healBonus; } }
            public BonusGeometry DoubleDamageBonus { get { return _ddBonus; } }
            public GameObject tramplinObj { get { return _tramplinObj; } }
            public GameObject Pointer { get { return _pointer; } }
            public ScenarioAvatar scenarioAvatar { get { return _scenarioAvatar; } }
            public HudController targetHUD { get { return _targetHUD; } }
            public HudController helicopterHUD { get { return _helicopterHUD; } }
            public HudController piraniaHUD { get { return _piraniaHUD; } }

            /// <summary>
            /// Linear search that returns the first entry whose type matches, or null when none
            /// does, so with duplicate types the earlier row wins.
            /// </summary>
            public GameObject GetInstance(TutorialStuffType type)
            {
                for (var i = 0; i < _instances.Length; i++)
                {
                    if (_instances[i].Type == type)
                        return _instances[i].Obj;
                }
                return null;
            }
        }

        /// <summary>
        /// Impulse strength handed to AddImpulse by BoostToDir.
        /// </summary>
        private const float BOOST_POWER = 0.6f;
        /// <summary>
        /// Offset values passed to InterfacePointer.SetPointer when pointing at the ability icon.
        /// </summary>
        private const float iconPointerMinOffset = 65.0f;
        private const float iconPointerOffsetAddition = 25.0f;
        /// <summary>
        /// Speed cap applied after a boost; BoostToDir compares squared values, 20 * 20 = 400
        /// against sqrMagnitude, to avoid a square root.
        /// </summary>
        private const float maxVelocityAfterBoost = 20.0f;

        [SerializeField]
        private TutorialObjs tutorialObjs = null;

        [SerializeField]
        private AnimationCurve _emergeCurve = null;
        [SerializeField]
        private AnimationCurve _pauseCurve = null;
        [SerializeField]
        private AnimationCurve _unpauseCurve = null;

        private List<TutorialRocket> tutorialRockets = new List<TutorialRocket>();
        /// <summary>
        /// Number of frames after the boost impulse during which BoostToDir keeps clamping speed.
        /// </summary>
        private int framesCheckVelocity = 50;
        private IMapElement moveTargetMapElem = null;
        public Action onBoost;

        /// <summary>
        /// Handle of the running pause ease, so SetPause can stop it before starting another.
        /// </summary>
        private Coroutine setPauseCoroutine = null;
        private InterfacePointer pointer = null;
        /// <summary>
        /// Captured in Awake and written back in OnDestroy.
        /// </summary>
        private float _defaultFixedDeltaTime = 0.0f;

        public delegate void CallbackWithFlag(bool flag);
        /// <summary>
        /// Raised at the start of every pause routine with the new pause state.
        /// </summary>
        public event CallbackWithFlag OnPause;

        public ScenarioAvatar scenarioAvatar { get { return tutorialObjs.scenarioAvatar; } }
        public GameObject[] moveTargets { get { return tutorialObjs.moveTargets; } }
        public GameObject[] attackTargets { get { return tutorialObjs.attackTargets; } }
        public GameObject[] helicopters { get { return tutorialObjs.helicopters; } }
        public GameObject boss { get { return tutorialObjs.boss; } }

        public AnimationCurve emergeCurve { get { return _emergeCurve; } }
        public GameObject boostArea { get; private set; }
        /// <summary>
        /// False from Awake on, changed only through SetCanUseAbility.
        /// </summary>
        public bool canUseAbility { get; private set; }
        public override OtherConfigs.PoolType effectsPoolType { get { return OtherConfigs.PoolType.TutorialPool; } }
        public BonusGeometry HealBonus { get { return tutorialObjs.HealBonus; } }
        public BonusGeometry DoubleDamageBonus { get { return tutorialObjs.DoubleDamageBonus; } }
        public bool IsPaused { get; private set; }

        #region unity functions

        protected override void Awake()
        {
            base.Awake();
            // Spawning happens here rather than in Start, so the objects exist before InitBots
            // reads attackTargets or boss.
            InitObjs(TutorialFSM.IsBossFight());
            canUseAbility = false;
            _defaultFixedDeltaTime = Time.fixedDeltaTime;
            InitAStar();
            IsPaused = false;
        }

        /// <summary>
        /// The same boss flag used in Awake picks the battle mode here; Inited is set only after
        /// the bots are registered.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            Gui.ResetBars();

            // The battle is started before InitBots adds precreated bots to Share.CurrentBattle.
            Share.Client.Battle.StartTutorial(TutorialFSM.IsBossFight());
            InitBots();

            Inited = true;
        }

        protected override void Update()
        {
            base.Update();

            var player = CurrentPlayerController.Instance;

            // While paused, re-adds the tutorial double-damage effect each frame. Its start time
            // moves forward by that frame's real duration, e.g. about 0.0167 s per frame at 60
            // fps.
            if (player != null && IsPaused && player.Model.Effects.IsActive(EffectId.TutorialDoubleDamage))
            {
                var startTime = player.Model.Effects[EffectId.TutorialDoubleDamage].StartTime;

                var effect = EffectsConfig.Make(EffectId.TutorialDoubleDamage, startTime + TimeSpan.FromSeconds(Time.unscaledDeltaTime));
                player.Model.Effects.Add(effect);
            }
        }

        private void OnDestroy()
        {
            // The fixed timestep is restored first, then SetPause(false); timeScale is forced to 1
            // afterwards so time is not left scaled down, whether or not the unpause coroutine
            // gets to run.
            Time.fixedDeltaTime = _defaultFixedDeltaTime;

            SetPause(false);
            Time.timeScale = 1.0f;
        }

        #endregion

        /// <summary>
        /// Enables the AstarPath component on the scene object named "A*", logging an error when
        /// that object has no such component.
        /// </summary>
        private void InitAStar()
        {
            var astarObj = GameObject.Find("A*");
            var astar = astarObj.GetComponent<AstarPath>();
            if (astar)
            {
                astar.enabled = true;
            }
            else
            {
                Debug.LogError("not found A* obj");
            }
        }

        /// <summary>
        /// Takes a pooled instance of the template at the place's position and rotation. A pooled
        /// shadow keyed by the shadow template's name is made to follow it, spinning at the given
        /// speed. A missing template logs an error and yields null.
        /// </summary>
        private GameObject InitObj(GameObject objTemplate, GameObject shadowTemplate, Transform place, float shadowPartRotationSpeed = 0)
        {
            if (!objTemplate)
            {
                Debug.LogErrorFormat("try to init null object");
                return null;
            }
            var obj = ArenaUtils.InitFromPool(objTemplate.name, place.position, place.rotation).gameObject;

            var shadow = ArenaUtils.InitFromPool(shadowTemplate.name, place.position, place.rotation);
            if (shadow)
            {
                shadow.GetComponent<MobShadowScript>().SetTarget(obj.transform, shadowPartRotationSpeed);
            }
            return obj;
        }

        /// <summary>
        /// Boss fight spawns only the piranha at BossPlace. Otherwise one target is spawned per
        /// attack target place and parented under it, plus two gunner helicopters and one rocket
        /// helicopter. Move targets are shown only outside the boss fight.
        /// </summary>
        private void InitObjs(bool isBossFight)
        {
            if (isBossFight)
            {
                tutorialObjs.boss = InitObj(Share.TutorialScene.GetObj(TutorialStuffType.Piranha), Share.TutorialScene.GetObj(TutorialStuffType.PiranhaShadow), tutorialObjs.BossPlace);
            }
            else
            {
                var attackTarget = Share.TutorialScene.GetObj(TutorialStuffType.Target);
                var attackTargetShadow = Share.TutorialScene.GetObj(TutorialStuffType.TargetShadow);
                // Sized from the places, e.g. 4 places give 4 entries, even if some spawns fail.
                tutorialObjs.attackTargets = new GameObject[tutorialObjs.AttackTargetPlaces.Length];
                for (var i = 0; i < tutorialObjs.AttackTargetPlaces.Length; i++)
                {
                    var targetObj = InitObj(attackTarget, attackTargetShadow, tutorialObjs.AttackTargetPlaces[i]);
                    if (targetObj)
                    {
                        targetObj.transform.parent = tutorialObjs.AttackTargetPlaces[i];
                    }
                    tutorialObjs.attackTargets[i] = targetObj;
                }

                var helicopter = Share.TutorialScene.GetObj(TutorialStuffType.HelicopterGunner);
                var helicopterShadow = Share.TutorialScene.GetObj(TutorialStuffType.HelicopterShadow);
                // Fixed at three, so HelicopterPlaces needs at least three entries and all
                // helicopter templates must exist, since the loop below calls SetActive on each
                // result.
                tutorialObjs.helicopters = new GameObject[3];
                tutorialObjs.helicopters[0] = InitObj(helicopter, helicopterShadow, tutorialObjs.HelicopterPlaces[0], -675f);
                tutorialObjs.helicopters[1] = InitObj(helicopter, helicopterShadow, tutorialObjs.HelicopterPlaces[1], -675f);
                tutorialObjs.helicopters[2] = InitObj(Share.TutorialScene.GetObj(TutorialStuffType.HelicopterRocket), helicopterShadow, tutorialObjs.HelicopterPlaces[2], -675f);
                for (var i = 0; i < tutorialObjs.helicopters.Length; i++)
                {
                    // Kept hidden until ActivateHelicopter shows and registers them.
                    tutorialObjs.helicopters[i].SetActive(false);
                }
            }

            // Move targets come straight from the inspector; null entries are skipped.
            foreach (var target in tutorialObjs.moveTargets)
            {
                if (target)
                    target.SetActive(!isBossFight);
            }
        }

        /// <summary>
        /// The boss gets a machinegun resistance effect starting now. Each attack target is
        /// registered and its TutorialTarget initialized, which requires every target slot to be
        /// filled.
        /// </summary>
        private void InitBots()
        {
            if (TutorialFSM.IsBossFight())
            {
                var boss = InitBot(tutorialObjs.boss, tutorialObjs.piraniaHUD.gameObject, "Tutorial.PiranhaName".Lang(), BotType.TutorialBoss);
                boss.Effects.Add(EffectsConfig.Make(EffectId.BotMachinegunResistance, DateTime.UtcNow));
            }
            else
            {
                foreach (var attackTarget in tutorialObjs.attackTargets)
                {
                    InitBot(attackTarget, tutorialObjs.targetHUD.gameObject, "Tutorial.TargetName".Lang(), BotType.TutorialTarget);
                    TutorialTarget bot = attackTarget.GetComponent<TutorialTarget>();
                    bot.Init();
                }
            }
        }

        private Vector3 GetBoostDir(bool qPressed)
        {
            // Needs at least one registered tutorial rocket; only the first one is used as the
            // reference point.
            Vector3 rocketsCenterDir = Share.Room.CurrentPlayerController.transform.position - tutorialRockets[0].transform.position; // we think they are all paralled
            if (qPressed)
                VectorUtils.Rotate90Negate(ref rocketsCenterDir);
            else
                VectorUtils.Rotate90(ref rocketsCenterDir);
            return rocketsCenterDir;
        }

        /// <summary>
        /// Zeroes the player's velocity, applies the impulse one frame later, then clamps speed for
        /// framesCheckVelocity frames. E.g. velocity (30, 0, 40) has sqrMagnitude 2500 &gt; 400 and
        /// is rescaled to (12, 0, 16).
        /// </summary>
        private IEnumerator BoostToDir(Vector3 dir)
        {
            var rocketRigidbody = Share.Room.CurrentPlayerController.GetComponent<Rigidbody>();
            rocketRigidbody.velocity = Vector3.zero;

            yield return null;

            Share.Room.CurrentPlayerController.AddImpulse(dir, BOOST_POWER);

            for (var i = 0; i < framesCheckVelocity; i++)
            {
                yield return null;
                if (rocketRigidbody.velocity.sqrMagnitude > maxVelocityAfterBoost * maxVelocityAfterBoost)
                {
                    rocketRigidbody.velocity = rocketRigidbody.velocity.normalized * maxVelocityAfterBoost;
                }
            }
        }

        /// <summary>
        /// IsPaused and OnPause change immediately, and only timeScale is eased. t runs from 0
        /// toward 1 in unscaled time, so the ease is unaffected by the scale it sets.
        /// </summary>
        private IEnumerator SetPauseRoutine(bool state)
        {
            IsPaused = state;
            if (OnPause != null)
                OnPause(state);

            var startTime = Time.unscaledTime;
            // AnimationCurve.length is the number of keys, so the ease lasts that many seconds,
            // e.g. 2 keys give 2 s with t = elapsed / 2; a curve with no keys skips the loop and
            // leaves timeScale unchanged.
            var duration = _pauseCurve.length;
            while (Time.unscaledTime < startTime + duration)
            {
                var t = (Time.unscaledTime - startTime) / duration;
                // The unpause curve is evaluated over the pause curve's duration. timeScale keeps
                // the value from the last frame before the duration ends, because t never reaches
                // exactly 1 inside the loop.
                var timeScale = state ? _pauseCurve.Evaluate(t) : _unpauseCurve.Evaluate(t);
                Time.timeScale = timeScale;
                yield return null;
            }

            // Cleared so SetPause sees that no ease is running.
            setPauseCoroutine = null;
        }

        /// <summary>
        /// Valid only outside the boss fight, where the helicopters array exists; the helicopter is
        /// shown, registered as a bot with the helicopter HUD, and its component is returned.
        /// </summary>
        private TutorialHelicopter1 ActivateHelicopter(int id)
        {
            helicopters[id].gameObject.SetActive(true);
            InitBot(helicopters[id], tutorialObjs.helicopterHUD.gameObject, "Tutorial.HelicopterName".Lang(), BotType.TutorialHelicopter);
            return tutorialObjs.helicopters[id].GetComponent<TutorialHelicopter1>();
        }

        public void StopPlayer()
        {
            var rigidbody = Share.Room.CurrentPlayerController.GetComponent<Rigidbody>();
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
        }

        /// <summary>
        /// Picks the boost side. Web uses whether Q went down this frame. Mobile uses the left
        /// boost button's pressed state when boost controls are active, otherwise the sky swipe's x
        /// sign, otherwise true. Other platforms use true. E.g. swipe x = -0.3 gives
        /// GetBoostDir(true).
        /// </summary>
        public void Boost()
        {
            Vector3 rocketsCenterDir;
            if (DevelopManager.IsWeb)
            {
                var qPressed = Input.GetKeyDown(KeyCode.Q);
                rocketsCenterDir = GetBoostDir(qPressed);
            }
            else if (DevelopManager.IsMobile)
            {
                var isLeft = true;
                if (Gui.MobileControls.BoostActive)
                {
                    isLeft = Gui.MobileControls.LeftBoostButton.state == UIButtonColor.State.Pressed;
                }
                else if (MobileControl.SkySwipeDirection != null)
                {
                    isLeft = MobileControl.SkySwipeDirection.Value.x < 0;
                }
                else
                {
                    this.LogWarn("swipe direction doest not set for boosting frame");
                }

                rocketsCenterDir = GetBoostDir(isLeft);
            }
            else
            {
                this.LogError("unexpected platform for determining boost direction");
                rocketsCenterDir = GetBoostDir(true);
            }

            // Both blocks are cleared because SetPause sets ForceBlocked while paused; the boost
            // must not stay blocked.
            Share.CurrentBattle.Me.ForceBlocked = false;
            Share.CurrentBattle.Me.ForceBoostBlocked = false;

            // Listeners run before the boost coroutine starts, so they see the player unblocked
            // but not yet moved.
            if (onBoost != null)
                onBoost();

            this.StartCoroutine(BoostToDir(rocketsCenterDir));
        }

        /// <summary>
        /// Rockets added here are the reference for GetBoostDir, which reads only the first one
        /// added.
        /// </summary>
        public void AddTutorialRocket(TutorialRocket rocket)
        {
            tutorialRockets.Add(rocket);
        }

        /// <summary>
        /// The bonus object is activated first so its EmergeController can run.
        /// </summary>
        public void HealBonusEmerge()
        {
            tutorialObjs.HealBonus.gameObject.SetActive(true);
            tutorialObjs.HealBonus.GetComponent<EmergeController>().Activate();
        }

        public void DoubleDamageBonusEmerge()
        {
            tutorialObjs.DoubleDamageBonus.gameObject.SetActive(true);
            tutorialObjs.DoubleDamageBonus.GetComponent<EmergeController>().Activate();
        }

        /// <summary>
        /// Unlike the bonuses, the tramplin object is not activated here; only its emerge is
        /// triggered.
        /// </summary>
        public void TramplinEmerge()
        {
            tutorialObjs.tramplinObj.GetComponent<EmergeController>().Activate();
        }

        /// <summary>
        /// Maps the three helicopter types to slots 0, 1 and 2. An empty slot gives null, and any
        /// other type throws ArgumentException.
        /// </summary>
        public TutorialHelicopter1 GetHelicopter(TutorialHelicopter1.TutorialHelicopterType type)
        {
            Func<GameObject, TutorialHelicopter1> getHelicopterComponent = (obj) => obj == null ? null : obj.GetComponent<TutorialHelicopter1>();
            switch (type)
            {
                case TutorialHelicopter1.TutorialHelicopterType.Helicopter1:
                    return getHelicopterComponent(tutorialObjs.helicopters[0]);
                case TutorialHelicopter1.TutorialHelicopterType.Helicopter2:
                    return getHelicopterComponent(tutorialObjs.helicopters[1]);
                case TutorialHelicopter1.TutorialHelicopterType.Helicopter3:
                    return getHelicopterComponent(tutorialObjs.helicopters[2]);
            }
            throw new ArgumentException();
        }

        /// <summary>
        /// Only shows and registers the first helicopter; its attack starts later through
        /// Enemy1Attack, while enemies 2 and 3 attack as soon as they are activated.
        /// </summary>
        public void ActivateEnemy1()
        {
            ActivateHelicopter(0);
        }

        public void Enemy1Attack()
        {
            var helicopter = helicopters[0].GetComponent<TutorialHelicopter1>();
            helicopter.StartAttack();
        }

        public void ActivateEnemy2()
        {
            var helicopter = ActivateHelicopter(1);
            helicopter.StartAttack();
        }

        public void ActivateEnemy3()
        {
            var helicopter = ActivateHelicopter(2);
            helicopter.StartAttack();
        }

        /// <summary>
        /// Showing reparents the pointer under the cannonball ability icon of the mobile attack
        /// joystick or the standalone controls. Hiding destroys the pointer object itself rather
        /// than deactivating it.
        /// </summary>
        public void PointAtAbilityIcon(bool state)
        {
            if (state)
            {

                var icon = DevelopManager.IsMobile ? Share.GameScene.Gui.MobileControls.AttackJoystick.GetAbilityIcon(AbilityId.Cannonball) : Share.GameScene.Gui.StandaloneControls.GetAbilityIcon(AbilityId.Cannonball);
                if (icon == null)
                {
                    Debug.LogError("not found icon for tutorial pointer");
                    return;
                }

                var pointerObj = tutorialObjs.Pointer;
                pointerObj.SetActive(true);
                pointer = new InterfacePointer(pointerObj, null);
                pointerObj.transform.parent = icon.transform;
                // Setting transform.parent keeps world scale, which alters localScale; resetting
                // it to one makes the pointer take the icon's scale.
                pointerObj.transform.localScale = Vector3.one;
                pointer.SetPointer(Vector2.zero, iconPointerMinOffset, iconPointerOffsetAddition);
            }
            else
            {
                if (pointer != null)
                {
                    Destroy(pointer.Obj);
                    pointer = null;
                }
            }
        }

        /// <summary>
        /// Null while no boss was spawned, i.e. outside the boss fight.
        /// </summary>
        public TutorialBoss Boss()
        {
            return tutorialObjs.boss ? tutorialObjs.boss.GetComponent<TutorialBoss>() : null;
        }

        /// <summary>
        /// FindObjectsOfType returns only active rockets, and each receives a destroy with the
        /// minimum time and no object id.
        /// </summary>
        public void DestroyAllRockets()
        {
            var rockets = UnityEngine.GameObject.FindObjectsOfType<Rocket>();
            foreach (var rocket in rockets)
                rocket.ReceiveDestroy(DateTime.MinValue, Common.Nexus.ObjectId.None, null);
        }

        /// <summary>
        /// Cursor is needed while the settings panel is open or the scenario avatar asks for one.
        /// </summary>
        public override bool IsCursorRequired()
        {
            return Gui.SettingsPanel.gameObject.activeSelf || scenarioAvatar.IsCursorRequired();
        }

        /// <summary>
        /// Any running ease is stopped first, so two routines never fight over timeScale. On an
        /// inactive object no routine starts, leaving IsPaused, OnPause and timeScale untouched,
        /// though player control is still blocked or unblocked.
        /// </summary>
        public override void SetPause(bool state)
        {
            if (setPauseCoroutine != null)
                StopCoroutine(setPauseCoroutine);

            if (gameObject.activeInHierarchy)
                setPauseCoroutine = StartCoroutine(SetPauseRoutine(state));

            if (Share.CurrentBattle != null && Share.CurrentBattle.Me != null)
                Share.CurrentBattle.Me.ForceBlocked = state;
        }

        public void SetCanUseAbility(bool value)
        {
            canUseAbility = value;
        }

        #region public functions

        /// <summary>
        /// Returns the first template row with the given type, or null.
        /// </summary>
        public GameObject GetObj(TutorialStuffType type)
        {
            return tutorialObjs.GetInstance(type);
        }
        
        #endregion

        #region private functions

        /// <summary>
        /// Creates a battle mob at the object's position in network coordinates and binds it to the
        /// object's GamePlayObject. It then builds the HUD and stores the controller under its Id,
        /// so a later controller with the same Id replaces it.
        /// </summary>
        private BattleMob InitBot(GameObject obj, GameObject hudPrefab, string botName, BotType botType)
        {
            var mob = Share.CurrentBattle.AddPrecreatedBot(botType, obj.transform.position.ToNet());
            var controller = obj.GetComponent<GamePlayObject>();
            controller.SetObject(mob);

            Gui.CreateHUD(obj, hudPrefab, botName);
            _controllers[controller.Id] = controller;
            return mob;
        }

        #endregion
    }
}
