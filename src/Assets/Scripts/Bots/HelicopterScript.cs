using System;
using System.Collections.Generic;
using Common.Nexus;
using TorriRex.Model.Battle;
using TorriRex.Model.Types;
using UnityClient.Bots;
using UnityClient.Configs;
using UnityClient.Network;
using UnityClient.Utility;
using UnityClient.Weapons;
using UnityEngine;

namespace UnityClient.Mobs
{
    /// <summary>
    /// A helicopter bot: flies by the monsters' path movement at its height and, when its attack target is in view and
    /// within reach and the weapon has reloaded, fires at it through the battle model: a rocket for AttackType.Rocket,
    /// a cannon bullet (hitting at once) otherwise. Shows the shots the model reports and blows up its rockets on the
    /// model's explosions; dies by leaving the scene.
    /// </summary>
    public class HelicopterScript : Monsters
    {
        /// <summary> Rockets fired by helicopters so far. </summary>
        public static int RocketsLaunched;

        private readonly Dictionary<int, RocketScript> _rockets = new Dictionary<int, RocketScript>();
        private int _firePointIndex;
        private int _burstShots;
        private float _shotDelay;
        private float _burstDelay;
        private int _burstLength;
        private float _reload;

        private void Awake()
        {
            AwakeInit();
        }

        /// <summary> Takes the speed, height and weapon of its kind from the configs. </summary>
        protected virtual void AwakeInit()
        {
            UpdateConfigParameters();
        }

        protected override void SetConfigParameters(WeaponParameters parameters)
        {
            base.SetConfigParameters(parameters);
            _shotDelay = parameters.getFloat(BotsWeaponConfig.ShotDelay);
            _burstDelay = parameters.getFloat(BotsWeaponConfig.BurstDelay);
            _burstLength = Mathf.Max(1, parameters.getInt(BotsWeaponConfig.BurstLength));
        }

        /// <summary> Where the next shot starts: the fire points in turn. </summary>
        protected virtual Vector3 GetFirePoint()
        {
            if (FirePoints == null || FirePoints.Length == 0)
                return transform.position;
            _firePointIndex = (_firePointIndex + 1) % FirePoints.Length;
            return FirePoints[_firePointIndex].position;
        }

        public override bool CanAttack()
        {
            return Alive && AttackStrategy != MonsterStrategy.Null && CurrentAttackTarget != null
                && Time.time - LastAttackTime >= _reload && IsReachAttackTarget();
        }

        public override void AttackTarget()
        {
            var target = CurrentAttackTarget.GamePlayObject();
            var targetId = target != null ? target.Id : ObjectId.None;
            var from = transform.position;
            var isRocket = attackType == AttackType.Rocket;

            // the next shot: after the shot delay, or after the burst delay once a burst is fired
            LastAttackTime = Time.time;
            _burstShots = (_burstShots + 1) % _burstLength;
            _reload = _burstShots == 0 && _burstDelay > 0 ? _burstDelay : _shotDelay;

            var info = new ShotInfo
            {
                ActorId = Id,
                WeaponType = isRocket ? WeaponType.Rocket : WeaponType.Cannon,
                GunRotation = Quaternion.LookRotation(CurrentAttackTarget.position - from).ToNet(),
                Target = targetId,
                Id = Share.CurrentBattle.NextShotId(),
                Time = DateTime.UtcNow,
                Param = isRocket ? Mathf.Max(1f, Vector3.Distance(from, CurrentAttackTarget.position)) : 0f,
                Hits = isRocket || target == null ? null : new[] { new HitInfo { Victim = targetId } },
            };
            if (isRocket)
                RocketsLaunched++;
            Share.BattleActions.Shot(info);
        }

        public override void Shot(ShotInfo info)
        {
            var from = GetFirePoint();
            var rotation = info.GunRotation.FromNet();
            if (info.WeaponType == WeaponType.Rocket)
            {
                var shell = Share.GameScene.shells.GetRocketShell(info.Level);
                var template = Bullet != null ? Bullet.transform : shell.Template().transform;
                var rocket = ArenaUtils.InitFromPool(template, from, rotation).GetComponent<RocketScript>();
                rocket.SetParams(gameObject, Id, shell, info.Id, true, info.Target);
                _rockets[info.Id] = rocket;
            }
            else if (Bullet != null)
            {
                var bullet = ArenaUtils.InitFromPool(Bullet.transform, from, rotation).GetComponent<BulletController>();
                if (bullet != null)
                {
                    var hit = info.Hits != null && info.Hits.Length > 0 ? info.Hits[0] : (HitInfo?)null;
                    bullet.SetPuppetParams(this, info.Time, hit, Share.GameScene.shells.GetShell(WeaponType.Cannon, info.Level).Color());
                }
            }
        }

        public void DestroyRocket(int rocketId, DateTime time, ObjectId victim, IList<HitInfo> hits)
        {
            RocketScript rocket;
            if (_rockets.TryGetValue(rocketId, out rocket))
            {
                _rockets.Remove(rocketId);
                rocket.ReceiveDestroy(time, victim, hits);
            }
        }

        public override void Death()
        {
            base.Death();
            DestroyThis();
        }
    }
}
