/*
 * Aims and fires the current player's ship weapon every frame. Update rotates gunPlace toward a
 * locked target, the mouse or the attack joystick. It then either uses the selected ability or
 * fires when the ship model allows a shot. When shooting stops, it stops the weapon and drops the
 * target. UpdateWeapon has to run after each weapon change: it caches the weapon type, configures
 * the weapon controller with the weapon's grade and finds the FirePoint. currentTarget,
 * lastShoting and lastTimeUseAbility carry state from frame to frame.
 */
using System;
using System.Collections.Generic;
using TorriRex.Model.Config;
using UnityClient.Animations;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;
using TorriRex.Model.Boat;
using TorriRex.Model.Exceptions;
using TorriRex.Model.Types;
using UnityClient.Management.Resources;
using UnityClient.Weapons;

namespace UnityClient.PlayerScripts
{
    public partial class PlayerShipGuns
    {
        // Const
        private const float FLAMER_ROTATION_FACTOR = 6.0f;
        
        // Components
        private CurrentPlayerController playerShipScript;
        /// <summary>
        /// The transform rotated for aiming, taken from the ship geometry in the constructor.
        /// </summary>
        private Transform gunPlace;
        private Transform firePoint;
        
        // Cache
        private WeaponType currentWeaponType;
        private GameObject currentTarget;
        /// <summary>
        /// Blocks shooting right after an ability is used. An ability used at t = 10.0 s allows
        /// shots only once Time.time passes 10.25 s.
        /// </summary>
        private readonly float shootingAfterUseAbilityDelay = 0.25f;
        private float lastTimeUseAbility = 0.0f;
        /// <summary>
        /// True only when a shot was fired in the current frame. Comparing it with the previous
        /// frame shows when a burst ends.
        /// </summary>
        private bool lastShoting = false;

        // Lists
        List<GameObject> currentFlamers;

        // Objects
        GameObject currentFlamer;
        GameObject currentLaser;
        LauncherController launcherController;
        public AbilityPanelManager AbilityPanelManager;

        public PlayerShipGuns(CurrentPlayerController playerShipScript)
        {
            this.playerShipScript = playerShipScript;
            gunPlace = playerShipScript.GeometryController.GunPlace;
        }

        /// <summary>
        /// Turns joystick coordinates into a world direction on the XZ plane, rotated by the
        /// camera's yaw. With a yaw of 90° and joystick (0, 1), the result is (1, 0, 0).
        /// </summary>
        private static Vector3 MobileAttackDir
        {
            get
            {
                var cameraRotationSpeed = Quaternion.Euler(0, Camera.main.transform.eulerAngles.y, 0);
                return cameraRotationSpeed * new Vector3(Share.GameScene.Gui.MobileControls.AttackJoystick.Coords.x, 0, 
                    Share.GameScene.Gui.MobileControls.AttackJoystick.Coords.y);
            }
        }

        public void Update()
        {
            // Nothing happens while the game is paused through timeScale or while there is no
            // battle.
            if (Time.timeScale <= 0 || Share.CurrentBattle == null)
                return;

            var lastFrameShot = lastShoting;
            lastShoting = false;

            // A target locked by an earlier shot takes priority over cursor or joystick aiming.
            if (currentTarget != null)
            {
                RotateWeaponToTarget();
                
            }
            else
            {
                if (DevelopManager.IsMobile)
                    RotateWeaponToJoystick();
                else
                    RotateWeaponToMouse();
            }

            // While an ability is selected, attack input uses the ability and no weapon shot is
            // fired.
            if (playerShipScript.SelectedAbility != AbilityId.None)
            {
                // On mobile, a plain press of the attack control counts, but not a double press on
                // the joystick. A double release of a sky touch also counts.
                var attackPressed = DevelopManager.IsMobile
                    ? ((Share.GameScene.AttackPressed && !Share.GameScene.Gui.MobileControls.AttackJoystick.DoublePressed) || Controllers.MobileControl.SkyTouchDoubleReleased)
                    : Controllers.MouseControl_Script.AttackPressed;
                
                if (attackPressed)
                {
                    playerShipScript.ShipAbilitiesController.TryUseAbility(playerShipScript.SelectedAbility, true);
                    lastTimeUseAbility = Time.time;;
                }
            }
            else
            {
                if (DevelopManager.IsMobile)
                    ShowAttackPointer(MobileAttackDir);
                
                // On mobile, laser and grenade fire as soon as attacking starts. Other weapons
                // also need a chosen direction.
                var canShot = DevelopManager.IsMobile
                    ? Controllers.MobileControl.Attacking && 
                    (currentWeaponType == WeaponType.Laser || currentWeaponType == WeaponType.Grenade || Controllers.MobileControl.DirectionChosen)
                    : Controllers.MouseControl_Script.AttackPressed;
                
                if (canShot && Time.time - lastTimeUseAbility > shootingAfterUseAbilityDelay)
                {                    
                    var shotTime = DateTime.UtcNow;
                    // The same timestamp goes to the model check and to Shot, so both use one
                    // moment in time.
                    if (playerShipScript.Model.CanShot(playerShipScript.WeaponController.type, shotTime))
                    {
                        // The GUI's current target is taken only when a shot actually fires, and
                        // it steers aiming in later frames.
                        currentTarget = Share.GameScene.Gui.CurrentTargetObj;

                        playerShipScript.WeaponController.Shot(shotTime);

                        lastShoting = true;
                    }
                }
            }

            // A falling edge, where the last frame fired and this one did not. The weapon is
            // stopped and the target cleared, so aiming goes back to the cursor or joystick.
            if (lastFrameShot && !lastShoting)
            {
                StopShooting();

                currentTarget = null;
            }
        }

        /// <summary>
        /// Grenades turn smoothly and only horizontally, using a Lerp step of 6 × deltaTime. At 60
        /// fps that step is 0.1, so the gun closes 10% of the remaining angle per frame. Other
        /// weapons snap with LookAt.
        /// </summary>
        void RotateWeaponToTargetPos(Vector3 pos)
        {
            if (currentWeaponType == WeaponType.Grenade)
            {
                pos.y = gunPlace.position.y;
                var lookRotation = Quaternion.LookRotation(pos - gunPlace.position);
                var step = FLAMER_ROTATION_FACTOR * Time.deltaTime;
                gunPlace.rotation = Quaternion.Lerp(gunPlace.rotation, lookRotation, step);
            }
            else
            {
                gunPlace.LookAt(pos);
            }
        }

        void RotateWeaponToTarget()
        {
            if (currentTarget != null)
            {
                // A target with no Rigidbody among its children is treated as gone.
                var targetRake = currentTarget.GetComponentInChildren<Rigidbody>();
                if (targetRake == null)
                    currentTarget = null;
            }

            if (currentTarget == null)    // target is dead
            {
                // With no target, the gun follows the cursor only while attack is held. On mobile,
                // when no cursor position is obtained, it follows the joystick direction.
                if (Share.GameScene.AttackPressed)    // than rotate gun by last position of cursor
                {
                    Vector3 cursorPosition;
                    if (GetMousePosition(currentWeaponType == WeaponType.Grenade, out cursorPosition))
                    {
                        cursorPosition.y = gunPlace.position.y;
                        RotateWeaponToTargetPos(cursorPosition);
                    }
                    else if (DevelopManager.IsMobile)
                    {
                        var cameraRotationSpeed = Quaternion.Euler(0, Camera.main.transform.eulerAngles.y, 0);
                        var dir = cameraRotationSpeed * new Vector3(Share.GameScene.Gui.MobileControls.AttackJoystick.Coords.x, 0,
                            Share.GameScene.Gui.MobileControls.AttackJoystick.Coords.y);

                        RotateWeaponToTargetPos(gunPlace.position + dir);
                    }
                }
                return;
            }

            Vector3 targetPosition = currentTarget.transform.position;

            // Cannon, rocket and laser aim in full 3D. Grenade keeps the gun's own height. Any
            // other type is logged but still aimed.
            switch (currentWeaponType)
            {
                case WeaponType.Cannon:
                case WeaponType.Rocket:
                case WeaponType.Laser:
                    break;
                case WeaponType.Grenade:
                    targetPosition.y = gunPlace.position.y;
                    break;
                default:
                    playerShipScript.LogError("wrong weapon type for rotate weapon: {0}", currentWeaponType);
                    break;
            }

            gunPlace.LookAt(targetPosition);
        }

        void RotateWeaponToMouse()
        {
            Vector3 cursorPosition;
            if (GetMousePosition(currentWeaponType == WeaponType.Grenade, out cursorPosition))
            {
                // The height is flattened to the gun's own, so the mouse only turns the gun
                // horizontally.
                cursorPosition.y = gunPlace.position.y;
                gunPlace.LookAt(cursorPosition);
            }
            else if (DevelopManager.IsMobile)
            {
                var cameraRotationSpeed = Quaternion.Euler(0, Camera.main.transform.eulerAngles.y, 0);
                var dir = cameraRotationSpeed * new Vector3(Share.GameScene.Gui.MobileControls.AttackJoystick.Coords.x, 0, 
                    Share.GameScene.Gui.MobileControls.AttackJoystick.Coords.y);

                gunPlace.LookAt(gunPlace.position + dir);
            }
        }

        /// <summary>
        /// Turns the gun only while attack is pressed. It prefers the mobile control's target over
        /// the joystick direction.
        /// </summary>
        void RotateWeaponToJoystick()
        {
            if (Share.GameScene.AttackPressed)
            {
                if (Controllers.MobileControl.CurrentTarget != null)
                    gunPlace.LookAt(Controllers.MobileControl.CurrentTarget.transform);
                else
                    gunPlace.LookAt(gunPlace.position + MobileAttackDir);
            }
        }

        /// <summary>
        /// Hides both indicators when attack is released. A laser with no GUI target shows the area
        /// indicator; every other case shows the pointer, in grenade mode for grenades.
        /// </summary>
        void ShowAttackPointer(Vector3 dir)
        {
            if (!Share.GameScene.AttackPressed)
            {
                playerShipScript.AttackPointer.Disable();
                playerShipScript.AttackArea.Disable();
            }
            else
            {
                if (currentWeaponType == WeaponType.Laser && Share.GameScene.Gui.CurrentTarget == null)
                {
                    playerShipScript.AttackPointer.Disable();
                    playerShipScript.AttackArea.PointToDir(dir);
                    return;
                }

                playerShipScript.AttackPointer.PointToDir(dir, currentWeaponType == WeaponType.Grenade);
                playerShipScript.AttackArea.Disable();
            }
        }

        /// <summary>
        /// Stops the old weapon before reading the new type and grade from the ship model. Errors
        /// are only logged, so the method carries on when the controller or FirePoint is missing.
        /// </summary>
        public void UpdateWeapon(bool log)
        {
            StopShooting();
            
            Ship ship = playerShipScript.Model.Ship;

            WeaponType type = ship.WeaponType;
            currentWeaponType = type;
            int grade = ship.GetWeaponGrade(type);

            if (playerShipScript.WeaponController)
            {
                playerShipScript.WeaponController.SetParams(playerShipScript, grade);
            }
            else
            {
                Debug.LogErrorFormat("weapon controller doesn't set for {0}", type);
            }
            
            firePoint = playerShipScript.CurrentWeaponModel.transform.FindChild("FirePoint");
            
            if (firePoint == null)
            {
                Debug.LogError("ShipWeapon missing FirePoint", playerShipScript.CurrentWeaponModel);
            }
        } 
        
        /// <summary>
        /// Null checks let this run before the ship script or its weapon controller exists, as
        /// UpdateWeapon and Update do.
        /// </summary>
        public void StopShooting()
        {
            if (playerShipScript != null && playerShipScript.WeaponController != null)
            {
                playerShipScript.WeaponController.StopShot();
            }
        }
        
        
    }
}
