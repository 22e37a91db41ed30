/*
 * Cannon weapon that fires BulletController shells from the pool and keeps each shell under its
 * shot id. Shot(DateTime) serves the local player: it rolls a hit against the current target,
 * reports the shot through SendShot and launches a shell carrying the resulting hit record.
 * Shot(ShotInfo) replays a shot from the network: it turns the gun to the sent rotation and passes
 * on the first hit only. Both start the muzzle particle system chosen by IsBlank, and StopShot
 * stops it.
 */
using System;
using System.Collections.Generic;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using UnityClient.Controllers;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityEngine;
using ShipItem = TorriRex.Model.Config.ShipItem;
using WeaponType = TorriRex.Model.Types.WeaponType;

namespace UnityClient.Weapons
{
    class CannonController : WeaponGeometryController
    {
        public override WeaponType type { get { return WeaponType.Cannon; } }
        /// <summary>
        /// Keyed by shot id. Dictionary.Add throws if the same id is added twice.
        /// </summary>
        public Dictionary<int, BulletController> Shots { get; private set; }

        [SerializeField] private GameObject sparksCurrentPlayer;                         // ПС выстрела
        [SerializeField] private GameObject sparksAnotherPlayer;                         // ПС выстрела

        /// <summary>
        /// D0 and D1 bound the distance range over which the miss chance grows, and P1 is the
        /// largest miss probability.
        /// </summary>
        const float D0 = 50f;
        const float D1 = 200f;
        const float P1 = 0.2f;

        void Awake()
        {
            Shots = new Dictionary<int, BulletController>();
        }

        GameObject Sparks() { return IsBlank ? sparksAnotherPlayer : sparksCurrentPlayer; }

        void StartSparks()
        {
            var go = Sparks();
            // The particle object is activated on first use before it is played.
            if ( !go.activeSelf ) go.SetActive( true );
            PlayParticleSystem( go );
        }

        BulletController InitBullet(ShellElement bulletShell, Quaternion rot) //объявление нового экземпляра снаряда
        {
            var go = ArenaUtils.InitFromPool(bulletShell.Template().transform,  firePoint.position, rot);
            return go.GetComponent<BulletController>();
        }

        bool Hits(Transform target)
        {
            var dist = Vector3.Distance(target.position, transform.position);
            if (dist < D0) return true;
            // Miss probability grows linearly from 0 at D0 to P1 at D1 and stays at P1 beyond. At
            // 125 m it is (75 / 150) × 0.2 = 0.1, so a hit needs Random.value of at least 0.1,
            // about a 90 % chance.
            return UnityEngine.Random.value >= Mathf.Clamp((dist - D0) / (D1 - D0) * P1, 0, P1);
        }

        public override void Shot(DateTime now)
        {
            StartSparks();
            var target = currentTarget;
            
            Common.Nexus.ObjectId victim;
            Common.Nexus.ObjectId[] hittedIds;
            HitInfo? hitInfo;
            // With no target, or after a missed roll, no hit record is made and the victim is
            // ObjectId.None.
            if (target != null && Hits(target.transform))
            {
                var go = target.GetComponent<GamePlayObject>();
                victim = go.Id;
                hittedIds = new [] {victim};
                hitInfo = new HitInfo()
                {
                    Victim = victim,
                    Damage = Share.MyShip.GetDamageForTarget(WeaponType.Cannon, 0, go.Model),
                };
            }
            else 
            {
                victim = Common.Nexus.ObjectId.None;
                hittedIds = null;
                hitInfo = null;
            }
            
            // The id returned by SendShot links the shell to this shot in Shots.
            int shootId = SendShot(victim, now, hittedIds);

            // Aims straight at the target from the fire point when there is one, otherwise along
            // the fire point's own rotation.
            var rot = target != null ? Quaternion.LookRotation(target.transform.position - firePoint.position) : firePoint.rotation;
            var shell = Share.GameScene.shells.GetShell(WeaponType.Cannon, grade);
            var bullet = InitBullet(shell, rot);
            bullet.SetMasterParams(master, target ? target.transform : null, hitInfo, shootId, 0, shell.Color());
            Shots.Add(shootId, bullet);
        }

        public override void Shot(TorriRex.Model.Battle.ShotInfo shootParams)
        {
            StartSparks();
            var rot = Network.NetworkUtils.FromNet(shootParams.GunRotation);
            transform.rotation = rot;
            var shell = Share.GameScene.shells.GetShell(WeaponType.Cannon, shootParams.Level);
            var bullet = InitBullet(shell, rot);
            // Only the first hit in the message is used. A null or empty list gives a shell
            // without a hit record.
            bullet.SetPuppetParams(master, shootParams.Time, shootParams.Hits == null || shootParams.Hits.Length == 0 ? default(HitInfo?) : shootParams.Hits[0], shell.Color());
            Shots.Add(shootParams.Id, bullet);
        }

        public override void StopShot()
        {
            base.StopShot();
            StopParticleSystem(Sparks());
        }
    }
}
