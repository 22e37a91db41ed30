/*
 * Weapon that shows a laser beam for the local user or another player, reusing one pooled beam
 * object under firePoint. Each Shot shows or creates the beam through SetLaser, marks the launcher
 * as shooting and stamps the time; Update stops the beam once no shot has arrived within a short
 * delay, which is longer when IsBlank. The DateTime overload aims at currentTarget and sends the
 * shot, while the ShotInfo overload finds the target from the received shot data. onStartShooting
 * fires only when the beam goes from hidden or new to shown, and onStopShooting fires on every
 * StopShot.
 */
using System;
using UnityClient.Map;
using UnityEngine;
using UnityClient;
using UnityClient.Managers;
using Common;
using TorriRex.Model.Context;
using TorriRex.Model.Types;
using Common.Nexus;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using UnityClient.SoundScripts;
using UnityClient.Configs;
using UnityClient.Utility;

namespace UnityClient.Weapons
{
    class LaserLauncher : WeaponGeometryController
    {
        public event Action onStartShooting;
        public event Action onStopShooting;
        public Laser1Controller laserController { get; private set; }

        [SerializeField] private GameObject sparks;
        private GameObject currentLaser;
        private const float stopShootingDelay = .1f;
        private const float anotherPlayerStopShootingDelay = .4f;
        private bool _isShooting;
        private float _lastShotTime;

        public override WeaponType type { get { return WeaponType.Laser; } }

        private void Update()
        {
            if (_isShooting)
            {
                // With the last shot at 10.0 s, a non-blank launcher stops after 10.1 s and a
                // blank one after 10.4 s.
                if (_lastShotTime + (IsBlank ? anotherPlayerStopShootingDelay : stopShootingDelay) < Time.time)
                {
                    StopShot();
                }
            }
        }

        private void EnableSparks()
        {
            var obj = sparks;
            if (!obj.activeInHierarchy)
                obj.SetActive(true);
            PlayParticleSystem(obj);
        }

        /// <summary>
        /// The first call takes a shell for the current grade from the pool, parents it to
        /// firePoint and sets its master, colors and width; later calls only reactivate it.
        /// startingShoot is true when the beam was hidden or newly created.
        /// </summary>
        private Laser1Controller SetLaser(out bool startingShoot)
        {
            Laser1Controller result;
            if (currentLaser != null)
            {
                startingShoot = !currentLaser.activeInHierarchy;
                if (!currentLaser.activeInHierarchy)
                    currentLaser.SetActive(true);
                result = laserController;
            }
            else
            {
                var shell = Share.GameScene.shells.GetLaserShell(grade);
                var laserTransform = ArenaUtils.InitFromPool(shell.Template().transform, firePoint);
                laserTransform.parent = firePoint;
                currentLaser = laserTransform.gameObject;
                result = laserTransform.GetComponent<Laser1Controller>();
                result.SetMaster(master.gameObject, master.Id);
                result.SetColor(shell.Color(), shell.SecondaryColor(), shell.EffectColor());
                result.SetWidth(shell.Width());
                // Only the beam whose master is the local user deals hits.
                result.CanDamage = master.Id == Share.Client.User.Id;
                startingShoot = true;
            }
            EnableSparks();
            _isShooting = true;
            _lastShotTime = Time.time;
            return result;
        }

        public override void Shot(DateTime now)
        {
            bool startingShoot;
            laserController = SetLaser(out startingShoot);

            if (currentTarget != null)
            {
                laserController.SetTarget(currentTarget);
                laserController.ShootLazer();
                // Every shot renews _lastShotTime in SetLaser, which keeps Update from stopping
                // the beam.
                SendShot(laserController.GetTargetId(), now, WeaponConfig.LaserShootDeltaTime);
            }
            else
            {
                StopShot();
                // The shot is still sent without a target; the id comes from the controller's last
                // ray.
                SendShot(laserController.GetTargetId(), now, WeaponConfig.LaserShootDeltaTime);
                // Turns the sparks back on after StopShot stopped them.
                EnableSparks();
            }
            if (startingShoot && onStartShooting != null)
            {
                onStartShooting();
            }
        }

        public override void Shot(ShotInfo shootParams)
        {
            if (DevelopManager.TestBuild)
                grade = shootParams.Level;

            bool startingShoot;
            laserController = SetLaser(out startingShoot);
            if (laserController)
            {
                var targetObj = Share.GameScene.FindObject(shootParams.Target);
                laserController.SetTarget(targetObj == null ? null : targetObj.gameObject);
                laserController.ShootLazer();
            }
            else
            {
                Debug.LogError("not found laser controller for another player");
            }
            if (startingShoot && onStartShooting != null)
            {
                onStartShooting();
            }
        }

        public override void StopShot()
        {
            base.StopShot();
            if (currentLaser && currentLaser.activeInHierarchy)
            {
                var controller = currentLaser.GetComponentInChildren<Laser1Controller>();
                if (controller != null)
                    controller.StopShooting();
                currentLaser.SetActive(false);
            }
            StopParticleSystem(sparks);
            _isShooting = false;
            if (onStopShooting != null)
            {
                onStopShooting();
            }
        }

        /// <summary>
        /// Re-sends the current target. The base SetTarget ignores an unchanged target, so only
        /// overrides such as Laser4Controller's, which re-aim their entries, react to this call.
        /// </summary>
        public void UpdateRotation()
        {
            if (laserController)
                laserController.SetTarget(laserController.MyTarget);
        }
    }
}
