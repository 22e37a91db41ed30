/*
 * Moves and animates a ship whose position, shots, damage and death arrive as calls rather than
 * local input. Start computes the top speed, creates the ObjectMovement component and sets up the
 * weapon. After that, Position hands each received position to that component, and Update advances
 * it every frame while the ship is alive. Shot brings the weapon model in line with the incoming
 * weapon type before firing. Death runs the dead-ship steps and then destroys the object.
 */
using TorriRex.Client.Net;
using TorriRex.Model.Battle;
using TorriRex.Model.Types;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityClient.Weapons;
using UnityEngine;
using HudController = UnityClient.GUI_Scripts.InGameGUI.HudController;

namespace UnityClient.PlayerScripts
{
    public class AnotherPlayerController : Player, IAnotherPlayerController
    {
        public float maxSpeed { get; private set; }

        public GameObject hudNamePlace;
        ObjectMovement moveComponent;

        /// <summary>
        /// Speed magnitude divided by 30, so a speed of 15 gives 0.5; this needs Start to have
        /// created moveComponent.
        /// </summary>
        public override float EnginePower { get { return GetSimpleSpeed().magnitude / 30; }  }

        public override bool Enemy { get { return true; } }

        protected override void Start() {
            base.Start();
            // Motor force over mass times the drag factor: force 100, mass 10 and factor 2 give 5.
            // It is used only as the divisor for the collision-sound speed ratio.
            maxSpeed = Model.MotorForce / (Model.Ship.Template.Mass * Model.Ship.Template.DragJoystickIsOn);
            moveComponent = new ObjectMovement(transform, GeometryController.GunPlace);
            // This must come after moveComponent is created, because the laser branch of
            // SetWeaponModel returns early while moveComponent is null.
            SetWeaponModel(CurrentWeaponType);
        }


        protected override void Update()
        {
            base.Update();
            // This skips dead ships and any frame before Start has created the movement component.
            if(!Alive || moveComponent == null)
                return;

            moveComponent.Update();
        }

        void OnTriggerEnter(Collider other)
        {
            if(other.tag == "Level"){
                // The sound plays only when speed as a fraction of maxSpeed passes the threshold
                // and the delay has passed since the last play. For example, speed 4 against max 5
                // is 0.8.
                if(moveComponent.Speed.magnitude / maxSpeed > RequiredSpeedForCollisionSound && 
                   Time.time > LastTimeCollisionSound + CollisionSoundDelay)
                {
                    PlayerSoundsController.collisionSourceController.Play((SoundScripts.SoundContainer)this);
                    LastTimeCollisionSound = Time.time;
                }
            }
        }

        /// <summary>
        /// Once set, this flag stops repeated switches to the laser from stacking extra LockTarget
        /// handlers.
        /// </summary>
        private bool _laserEventsSet;
        public override void SetWeaponModel(WeaponType wt)
        {
            base.SetWeaponModel(wt);
            WeaponController.SetParams(this, 0);

            if (wt == WeaponType.Laser)
            {
                // When this runs before Start, the handlers are not attached yet. Start calls
                // SetWeaponModel again once moveComponent exists.
                if (moveComponent == null)
                    return;

                var laser = WeaponController as LaserLauncher;
                if (_laserEventsSet || laser == null)
                    return;

                // While the laser fires, movement locks onto the laser's target, and stopping
                // clears the lock.
                laser.onStartShooting += () => moveComponent.LockTarget(laser.laserController.MyTarget);
                laser.onStopShooting += () => moveComponent.LockTarget(null);
                _laserEventsSet = true;
            }
        }

        public override GameObject GetPlaceForName()
        {
            return hudNamePlace;
        }

        //nick - только для создания HUD
        public void Init(string nick)
        {
            if (CurrentHudElement)
            {
                HudController hudController = CurrentHudElement.GetComponent<HudController>();
                if (hudController)
                    hudController.SetParams(this, hudNamePlace.transform, nick);                    
            }
            
            AnotherPlayerShipGeometry gp = GetComponent<AnotherPlayerShipGeometry>();
            if (gp)
                gp.InitShip(ShipId);
            else
                Debug.LogError("not found geometry creator");

            // The lookup happens after InitShip, and SetGunPlace then relies on the result.
            GeometryController = GetComponentInChildren<ShipGeometryController>();
            SetGunPlace();
        }

        public Vector3 GetSimpleSpeed()
        {
            return moveComponent.Speed;
        }

        public override void ResetPosition()
        {
            base.ResetPosition();

            if (moveComponent != null)
                moveComponent.Reset();
        }

        public override void Position(ObjectPosition position)
        {
            // Positions that arrive before Start are dropped.
            if (moveComponent != null)
                moveComponent.Add(position);
        }

        //used only for sounds
        public void OnMoveEvent(MoveType type)
        {
            PlayerSoundsController.MoveEvent(type);
        }

        public override void DamageApplied(HitInfo hit)
        {
            base.DamageApplied(hit);

            var snd = PlayerSoundsController.getDamageSoundPool;
            snd.Play(hit.Damage.Type);

        }

        public override void Death()
        {
            base.Death();

            SpawnDeathPlayer();

            SetTeam(Team.Dead);

            if (WeaponController != null)
                WeaponController.StopShot();

            // Destroying the game object comes last, after the team change and the weapon stop.
            DestroyThis();
        }

        public override void DestroyThis()
        {
            Destroy(gameObject);
        }

        public override void Shot(ShotInfo shootParams)
        {
            // The weapon model is rebuilt when the type differs or no controller exists yet.
            if (CurrentWeaponType != shootParams.WeaponType || WeaponController == null)
                SetWeaponModel(shootParams.WeaponType);                    
            if (WeaponController == null)
            {
                Debug.LogError("receive shoot event for player, but weapon controller doesn't set");
                return;
            }

            WeaponController.Shot(shootParams);
            // The type is checked again after firing, and ChangeWeaponType runs if it still
            // differs.
            if(CurrentWeaponType != shootParams.WeaponType)
                ChangeWeaponType(shootParams.WeaponType);
        }
    }
}
