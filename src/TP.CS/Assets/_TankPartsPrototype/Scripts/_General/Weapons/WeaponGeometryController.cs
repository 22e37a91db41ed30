/*
 * Base component for a weapon's scene model. It holds its owning player, grade and fire point, and
 * turns local shots into network ShotInfo messages. Weapons of the local player are live, while
 * any other master makes the weapon blank, which skips cooldown checks and reports no current
 * target. Subclasses need SetParams called before shooting, since CanShot and SendShot read the
 * master. They also implement both Shot overloads, one taking a time and one taking a ShotInfo.
 */
using System;
using System.Diagnostics;
using System.Linq;
using TorriRex.Model.Battle;
using TorriRex.Model.Types;
using UnityClient.Controllers;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using Common.Nexus;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace UnityClient.Weapons
{
    public abstract class WeaponGeometryController : MonoBehaviour
    {
        abstract public WeaponType type { get; }

        [SerializeField] Transform _firePoint;
        public Transform firePoint { get { return _firePoint; } }
        protected Player master;
        protected int grade;
        DateTime _lastTimeSendShoot;

        /// <summary>
        /// Also true while master is still null, because a null reference never matches the is
        /// test.
        /// </summary>
        protected bool IsBlank { get { return !(master is CurrentPlayerController); } }
        protected GameObject currentTarget
        {
            get
            {
                if (IsBlank)
                {
                    return null;
                }
                // The target comes from the game GUI's current selection, and only for the local
                // player's weapon.
                return Share.GameScene.Gui.CurrentTargetObj;
            }
        }
        protected ObjectId currentTargetId
        {
            get
            {
                var ctrl = currentTarget != null ? currentTarget.GetComponent<GamePlayObject>() : null;
                // Gives ObjectId.None when there is no target or the target object has no
                // GamePlayObject.
                return ctrl != null ? ctrl.Id : ObjectId.None;
            }
        }

        protected void PlayParticleSystem(GameObject go)
        {
            if (!go)
            {
                Debug.LogError("try to stop null particles, stack: " + Environment.StackTrace);
                return;
            }

            var pSystem = go.GetComponent<ParticleSystem>();
            if (pSystem && pSystem.isStopped)
            {
                pSystem.Play();
            }
        }

        protected void StopParticleSystem(GameObject go)
        {
            if (!go)
            {
                Debug.LogError("try to stop null particles, stack: " + Environment.StackTrace);
                return;
            }

            var pSystem = go.GetComponent<ParticleSystem>();
            if (pSystem && pSystem.isPlaying)
            {
                pSystem.Stop();
            }
        }

        protected void RotateToPoint(Vector3 point)
        {
            // Flattening the point to the weapon's own height keeps LookAt to a pure turn around
            // the vertical axis.
            point.y = transform.position.y;
            transform.LookAt(point);
        }

        virtual public void SetParams(Player master, int grade)
        {
            this.master = master;
            this.grade = grade;
        }

        virtual public bool CanShot(DateTime when)
        {
            if (IsBlank)
            {
                return true;
            }

            // Any cooldown value for this weapon type at the given time means the weapon is still
            // recharging, so the shot is refused.
            if (master.Model.WeaponCooldownState(type, when).HasValue)
            {
                return false;
            }

            return true;
        }

        virtual public void StopShot()
        {
        }

        /// <summary>Отправить выстрел по сетке всем участникам боя.</summary>
        /// <param name="target">Target or None</param>
        /// <param name="now">current time UTC</param>
        /// <param name="victims">Hit nodes</param>
        /// <returns>Id выстрела</returns>
        protected int SendShot(ObjectId target, DateTime now, ObjectId[] victims = null)
        {
            return SendShot(target, now, TimeSpan.Zero, victims);
        }

        /// <summary>Отправить выстрел по сетке всем участникам боя.</summary>
        /// <param name="target">Target or None</param>
        /// <param name="now">current time UTC</param>
        /// <param name="delay">Send only after this period</param>
        /// <param name="victims">Hit nodes</param>
        /// <param name="param">Параметр выстрела (например, для лазера - продолжительность)</param>
        /// <returns>Id выстрела</returns>
        protected int SendShot(ObjectId target, DateTime now, TimeSpan delay, ObjectId[] victims = null,
            float param = 0)
        {
            int shotId;
            // A non-zero delay turns this into a throttled send with shot id 0, and no new id is
            // taken from the battle. For example, with a 0.2 s delay and the last send at 10.0 s,
            // a call at 10.1 s returns 0 unsent, and one at 10.25 s sends. The first delayed call
            // always sends, because the last send time starts at DateTime.MinValue.
            if (delay != TimeSpan.Zero)
            {
                shotId = 0;
                if (_lastTimeSendShoot + delay > now)
                {
                    return shotId;
                }
            }
            else
            {
                // Zero delay never throttles and takes a fresh id from the battle's NextShotId.
                shotId = Share.CurrentBattle.NextShotId();
            }

            // Each victim id becomes one HitInfo. Null victims leave Hits null rather than empty.
            var hits = victims != null
                ? victims.Select(id => new HitInfo() { Victim = id }).ToArray()
                : null;
            var shotInfo = new ShotInfo()
            {
                ActorId = master.Id,
                WeaponType = type,
                GunRotation = firePoint.rotation.ToNet(),
                Target = target,
                Id = shotId,
                Time = now,
                Param = param,
                Hits = hits,
            };
            Share.BattleActions.Shot(shotInfo);

            // Recorded on both paths, so an undelayed shot also restarts the throttle window for a
            // later delayed one.
            _lastTimeSendShoot = now;

            return shotId;
        }

        abstract public void Shot(DateTime when);
        abstract public void Shot(ShotInfo shootParams);

    }
}
