/*
 * Base behaviour for a ship in the arena scene, built on the BattleShip model held by
 * GamePlayObject. Awake finds the geometry controller, caches its gun place and creates the
 * ability, effect and sound subcontrollers. Start then applies physics values from ShipConfig
 * before base.Start and initializes the geometry. Weapon models are swapped by taking a prefab
 * from the weapons collection out of the pool and parenting it under the gun place. Rockets and
 * ability shells are kept in dictionaries keyed by id, so destroy and burst commands can be routed
 * to the right object. Death refreshes the HUD health, spawns a dead ship and turns off every
 * active effect.
 */
using System;
using System.Collections.Generic;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.Configs;
using UnityClient.Effects.Abilities;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityClient.Weapons;
using UnityEngine;

namespace UnityClient.PlayerScripts
{
    public abstract class Player : Controllers.GamePlayObject, SoundContainer
    {
        /// <summary>
        /// Lifetime passed to the pool when the death effect is spawned in SpawnDeathPlayer.
        /// </summary>
        protected const float DeadPlayerInstLifetime = 10f;

        [SerializeField]
        private DeadPlayerController deadPlayer;

        [SerializeField]
        private WeaponsCollection weaponsCollection;

        [SerializeField]
        private Effects.Abilities.EffectsCollection effectsCollection;
        
        /// <summary>
        /// DestroyRocket looks here before AbilityShells, so an id found in both dictionaries is
        /// handled as a rocket.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, RocketScript> playerRockets = new System.Collections.Generic.Dictionary<int, RocketScript>();

        protected WeaponType CurrentWeaponType;
        protected Transform GunPlace;

        public Action<Player> OnBuyonce;

        /// <summary>
        /// Время предыдущих звуков коллизии
        /// </summary>
        protected float LastTimeCollisionSound;

        /// <summary>
        /// Необходимая скорость игрока для активации звука коллизии
        /// </summary>
        protected readonly float RequiredSpeedForCollisionSound = 0.2f;

        /// <summary>
        /// интервал между воспроизведением каждого звука коллизии игрока
        /// </summary>
        protected readonly float CollisionSoundDelay = 0.3f;

        public BattleShip Model
        {
            // The as-cast gives null when the base model is not a BattleShip, and ShipId and
            // ResetPhysicParams then throw NullReferenceException.
            get { return base.Model as BattleShip; }
        }

        public ShipId ShipId
        {
            get { return Model.Ship.Id; }
        }

        public GameObject CurrentWeaponModel { get; private set; }

        public WeaponGeometryController WeaponController { get; private set; }

        public PlayerSounds_Script PlayerSoundsController { get; private set; }

        public abstract float EnginePower { get; }

        public Dictionary<int, HitableAbility> AbilityShells
        {
            get
            {
                // Usable only after Awake has created ShipAbilitiesController. Until then, reading
                // this property throws.
                return ShipAbilitiesController.AbilityShells;
            }
        }

        public PlayerShipAbilities ShipAbilitiesController { get; protected set; }

        internal PlayerShipEffects ShipEffectsController { get; private set; }

        public ShipGeometryController GeometryController { get; protected set; }

        protected virtual void Awake()
        {
            // GetComponentInChildren also checks this object itself, and returns null if no
            // ShipGeometryController is found.
            GeometryController = GetComponentInChildren<ShipGeometryController>();
            // Must run after GeometryController is assigned. If no geometry was found, GunPlace
            // stays null and SetWeaponModel uses its template fallback.
            SetGunPlace();
            ShipAbilitiesController = new PlayerShipAbilities(this);
            ShipEffectsController = new PlayerShipEffects(this);
            PlayerSoundsController = ArenaUtils.InitSubcontroller<PlayerSounds_Script>(UnityConfigs.Audio.PlayerAudioTemplate, transform);
            PlayerSoundsController.Init(this);
        }
        
        protected override void Start()
        {
            // Physics is configured before base.Start, so the base start-up already sees the
            // configured Rigidbody.
            ResetPhysicParams();
            base.Start();
            GeometryController.Init(this);
        }

        protected void SetGunPlace()
        {
            // The Unity bool conversion is false for both null and destroyed components.
            if (GeometryController)
            {
                GunPlace = GeometryController.GunPlace;
            }
        }

        protected void SpawnDeathPlayer()
        {
            var playerDeath = ArenaUtils.InitFromPool(OtherConfigs.PoolEntry.PlayerDeath, transform.position, transform.rotation, DeadPlayerInstLifetime);
        }

        private void CreateDeadShip()
        {
            if (deadPlayer != null)
            {
                // The dead ship comes from the pool at this ship's transform and takes its name,
                // so the two can be matched.
                var instance = ArenaUtils.InitFromPool(deadPlayer.transform, transform);
                instance.name = this.name;
                var deadPlayerPrefab = instance.GetComponent<DeadPlayerController>();

                if (deadPlayerPrefab)
                {
                    deadPlayerPrefab.SetDeadShip(ShipId);
                }
                else
                {
                    this.LogError("not found dead player controller for instantiated ship, ShipId: {0}", ShipId);
                }
            }
        }
        
        protected virtual void SetIconEffect(Effect effect)
        {
            
        }

        public virtual void SetWeaponModel(WeaponType wt)
        {
            // A model is rebuilt when the type changes or when the previous model is missing or
            // destroyed.
            if (CurrentWeaponType == wt && CurrentWeaponModel != null)
            {
                return;
            }

            // The type is stored before validation. If the model lookup then fails, no model is
            // left, and the next call with the same type tries again.
            CurrentWeaponType = wt;

            if (CurrentWeaponModel != null)
            {
                // The old model is destroyed before the collection is checked, so an unknown type
                // leaves the ship without a visible weapon.
                Destroy(CurrentWeaponModel);
            }

            if (!weaponsCollection || !weaponsCollection.HaveModel(CurrentWeaponType))
            {
                this.LogError("weapons collection wasnt set or doesnt have model for Type {0}", CurrentWeaponType);
                return;
            }

            var model = weaponsCollection.GetModel(CurrentWeaponType).transform;

            if (GunPlace == null)
            {
                this.LogWarn("gun place was not found for ship {0}", ShipId);

                // Fallback position is the geometry origin plus the template gun offset converted
                // from network coordinates, with identity rotation.
                var weaponPosition = GeometryController.transform.position + Network.NetworkUtils.FromNet(Model.Ship.Template.GunPosition);
                var weaponInst = ArenaUtils.InitFromPool(model, weaponPosition, Quaternion.identity);
                weaponInst.parent = GeometryController.transform;
                CurrentWeaponModel = weaponInst.gameObject;
            }
            else
            {
                var weaponInst = ArenaUtils.InitFromPool(model, GunPlace.position, GunPlace.rotation);
                weaponInst.parent = GunPlace;
                CurrentWeaponModel = weaponInst.gameObject;
            }

            // Null if the prefab has no WeaponGeometryController. ChangeWeaponType checks for this
            // before calling StopShot.
            WeaponController = CurrentWeaponModel.GetComponent<WeaponGeometryController>();
        }



        /// <summary>
        /// Сброс физических параметров корабля
        /// </summary>
        public void ResetPhysicParams()
        {
            var sid = Model.Ship.Id;
            var template = ShipConfig.Get(sid);

            var rigidBody = GetComponent<Rigidbody>();

            if (!rigidBody)
            {
                // A Rigidbody is added if none exists, so one is always present before the
                // template values are written.
                rigidBody = gameObject.AddComponent<Rigidbody>();
            }

            rigidBody.mass = (float)template.Mass;
            // Linear drag is always taken from the DragJoystickIsOn template value.
            rigidBody.drag = template.DragJoystickIsOn;
            rigidBody.angularDrag = template.AngularDrag;
            // Centre of mass is moved only along local Y by CogY.
            rigidBody.centerOfMass = new Vector3(0, template.CogY, 0);
            rigidBody.useGravity = true;
            rigidBody.interpolation = RigidbodyInterpolation.Interpolate;
        }

        public void RemoveAbilityShell(int shellId)
        {
            // Removing an unknown id does nothing and does not throw.
            AbilityShells.Remove(shellId);
        }

        public virtual void Blink(GameObject animationObj)
        {
            // Requires a LocalAbility component on animationObj; without one, GetComponent returns
            // null and this line throws.
            animationObj.GetComponent<LocalAbility>().SetOwner(this);
        }

        public override void Death()
        {
            UpdateHudHealth();
            // The dead ship is created before the effects are deactivated.
            CreateDeadShip();
            ShipEffectsController.DeactivateAllEffects();
        }

        public PlayerSounds_Script SoundsSource()
        {
            return PlayerSoundsController;
        }

        public String Name()
        {
            return name;
        }

        public void ChangeWeaponType(WeaponType newWeaponType)
        {
            if (WeaponController)
            {
                // The current weapon stops shooting before SetWeaponModel may destroy its model.
                WeaponController.StopShot();
            }

            SetWeaponModel(newWeaponType);
        }

        public void BurstAbilityShell(int shellId, Vector3 pos)
        {
            this.LogDebug("burst ability shell {0} {1}", shellId, pos);

            // Unknown ids are ignored. The shell is removed after bursting, so a repeated burst
            // command for the same id does nothing.
            if (AbilityShells.ContainsKey(shellId))
            {
                AbilityShells[shellId].BurstCommand(pos);
                AbilityShells.Remove(shellId);
            }
        }

        public void DestroyRocket(int id, DateTime time, Common.Nexus.ObjectId victim, IList<HitInfo> hits)
        {
            if (playerRockets.ContainsKey(id))
            {
                // The rocket entry is not removed here.
                playerRockets[id].ReceiveDestroy(time, victim, hits);
            }
            else if (AbilityShells.ContainsKey(id))
            {
                // Shells receive null in place of the extra argument. An id found in neither
                // dictionary is ignored.
                AbilityShells[id].ReceiveDestroy(time, victim, null, hits);
            }
        }


    }
}
