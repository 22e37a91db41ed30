/*
 * Drives one laser beam that a launcher aims at a target: the launcher calls SetMaster once, then
 * SetTarget and ShootLazer on each shot, and StopShooting when fire ends. FireRay casts a ray
 * toward MyTarget, stores the beam length and the hit object in CurrentTarget, passes the length
 * to the overridable UpdateScale, and places or removes a single hit effect. For a damaging
 * instance, Update reports a hit through Share.BattleActions whenever CurrentTarget is an enemy
 * and the shot interval has passed since the last hit or target change. Each frame the beam also
 * turns about a world axis to face the main camera.
 */
using System;
using Common.Nexus;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.Configs;
using UnityClient.Effects;
using UnityClient.Managers;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Weapons
{
    public class Laser1Controller : MonoBehaviour
    {
        public const float StartSize = 3.31f;

        /// <summary>
        /// When true, the beam deals hits and casts its ray only through ShootLazer; when false, it
        /// only renders and casts its ray from Update. Start reads it once to choose the layer
        /// mask, so it has to be set before Start runs.
        /// </summary>
        [HideInInspector] public bool CanDamage = true;

        [SerializeField] private GameObject _hitEffectTemplate;
        private Team _myTeam;
        private GameObject _myMaster;
        private ObjectId _myMasterId;
        private GameObject _hitEffect;
        /// <summary>
        /// Root object hit by the last ray, or null when nothing attackable was hit; MyTarget is
        /// only the point the beam aims at.
        /// </summary>
        protected GameObject CurrentTarget;
        private float _currentDistance;
        /// <summary>
        /// Last absolute camera-facing angle, kept so that RotateToCamera applies only the change
        /// since the previous call.
        /// </summary>
        protected float PrevAngle;
        /// <summary>
        /// Limits FireRay to one ray per frame; Update clears it at the start of each frame.
        /// </summary>
        private bool _isUpdated;
        /// <summary>
        /// Time of the last hit or target change; MinValue lets a hit happen at once until
        /// SetTarget first stamps it.
        /// </summary>
        private DateTime _laserTimer = DateTime.MinValue;
        /// <summary>
        /// Layer mask used by both raycasts; Start replaces it with one of two masks depending on
        /// CanDamage.
        /// </summary>
        private int _currentLayermask = 376832;
        /// <summary>
        /// Beam length from the latest ray, sent as HitInfo.Distance.
        /// </summary>
        private float _distance;
        private TripleAudioSourceController _audio;

        protected VectorUtils.DefaultVector RotateToCameraAxisType = VectorUtils.DefaultVector.left;
        protected readonly float RotateToCameraAddition = 90f;

        public GameObject MyTarget { get; private set; }
        protected Vector3 RotateToCameraAxis { get { return VectorUtils.GetDefaultVector(RotateToCameraAxisType); } }

        protected virtual void Awake()
        {
            _audio = ArenaUtils.InitSubcontroller<TripleAudioSourceController>(UnityConfigs.Audio.LaserAudioTemplate, transform);
        }

        protected virtual void OnEnable()
        {
            RotateToCamera();
        }

        protected virtual void Start()
        {
            // The mask is picked only once, so changing CanDamage later does not change which
            // layers the ray sees.
            _currentLayermask = CanDamage ? 376832 : 507904;
        }

        protected virtual void Update()
        {
            _isUpdated = false;

            // Hits are rate-limited by WeaponConfig.LaserShootDeltaTime: with a delta of 0.2 s and
            // the last hit at time t, the next HitTarget comes at t + 0.2 s at the earliest.
            if (CanDamage && CurrentTarget && DateTime.UtcNow >= _laserTimer + WeaponConfig.LaserShootDeltaTime)
            {
                var enemy = CurrentTarget.GetComponent<UnityClient.Controllers.GamePlayObject>();
                // Allies and objects without a GamePlayObject are skipped and do not reset the
                // timer.
                if (enemy && TeamUtils.IsEnemies(enemy.Team, _myTeam))
                {
                    HitTarget(enemy);
                    _laserTimer = DateTime.UtcNow;
                }
            }

            RotateToCamera();

            // Only non-damaging instances refresh their ray here; damaging ones rely on
            // ShootLazer.
            if (!CanDamage)
                FireRay();
        }

        /// <summary>
        /// Keeps at most one hit effect: the first call takes one from the pool at the hit point,
        /// and later calls only move, turn and re-parent it. Nothing is created when no template is
        /// set.
        /// </summary>
        private void CreatePopadenie(Vector3 point, Transform parent)
        {
            if (!_hitEffect)
            {
                if (_hitEffectTemplate != null)
                {
                    var effect = ArenaUtils.InitFromPool(_hitEffectTemplate.transform, point, transform.rotation);
                    effect.parent = parent;
                    _hitEffect = effect.gameObject;
                }
            }
            else
            {
                _hitEffect.transform.position = point;
                _hitEffect.transform.rotation = transform.rotation;
                _hitEffect.transform.parent = parent;
            }
        }

        /// <summary>
        /// After Destroy the field compares as null, so the next CreatePopadenie spawns a fresh
        /// effect.
        /// </summary>
        private void RemovePopadenie()
        {
            if (_hitEffect)
                Destroy(_hitEffect);
        }

        /// <summary>
        /// Recomputes the beam length and CurrentTarget from scratch. Without MyTarget both stay
        /// cleared, which gives a zero-length beam and no hit effect.
        /// </summary>
        private void FireRay()
        {
            if (_isUpdated)
                return;
            _isUpdated = true;

            CurrentTarget = null;
            _currentDistance = 0;
            RaycastHit hit;
            var hitPoint = new Vector3();

            if (MyTarget != null)
            {
                var success = true;

                var ws = GameManager.WsadMode;
                var config = ClientParameters.WeaponParameters(TorriRex.Model.Types.WeaponType.Laser);
                var range = config.AttackRange(ws);

                var beamOrigin = transform.position;
                var aimVector = MyTarget.transform.position - transform.position;
                var _aimVector = MyTarget.transform.position - _myMaster.transform.position;

                // The first ray starts at the beam itself. A hit nearer than SectorCloseDistance
                // counts as being at the beam origin: with SectorCloseDistance 1 and a hit at 0.6,
                // hitPoint becomes transform.position and the length is 0.
                if (Physics.Raycast(beamOrigin, aimVector, out hit, range, _currentLayermask))
                {
                    hitPoint = hit.distance > config.SectorCloseDistance ? hit.point : transform.position;
                }
                else if (Physics.Raycast(_myMaster.transform.position, _aimVector, out hit, range, _currentLayermask))
                {
                    hitPoint = transform.position;
                }
                else
                {
                    success = false;
                }

                if (success)
                {
                    _currentDistance = (hitPoint - transform.position).magnitude;
                    if (ArenaUtils.IsAttackable(hit.transform))
                    {
                        // The root of the hit collider is taken, so hitting any child part of an
                        // attackable object targets the whole object.
                        CurrentTarget = hit.collider.transform.root.gameObject;
                    }
                }
            }
            _distance = _currentDistance;
            // Errors in the visuals are logged and swallowed, so the hit state set above is kept.
            try
            {
                UpdateScale(_currentDistance);
                if (_currentDistance > 0 && CurrentTarget)
                {
                    CreatePopadenie(hitPoint, transform);
                }
                else
                {
                    RemovePopadenie();
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("exception while updating visual effects for laser: " + ex);
            }
        }

        /// <summary>
        /// Takes the angle between the beam's sideways vector (its direction crossed with world up)
        /// and the direction to the camera, then rotates by the difference from PrevAngle so that
        /// repeated calls do not add up. Without a CurrentTarget the last orientation stays.
        /// </summary>
        protected virtual void RotateToCamera()
        {
            if (CurrentTarget)
            {
                var dir = CurrentTarget.transform.position - transform.position;
                var cross = Vector3.Cross(dir, Vector3.up);
                var point = Camera.main.transform.position - transform.position;
                var angle = VectorUtils.AngleBetweenVectors(cross, point) + RotateToCameraAddition;
                transform.Rotate(RotateToCameraAxis, angle - PrevAngle, Space.World);
                PrevAngle = angle;
            }
        }

        /// <summary>
        /// Height of the target above the beam, or 0 when there is no target.
        /// </summary>
        protected float TargetYOffset()
        {
            return CurrentTarget ? CurrentTarget.transform.position.y - transform.position.y : 0f;
        }

        /// <summary>
        /// Hook that lets subclasses stretch their visuals to the beam length; the base class draws
        /// nothing.
        /// </summary>
        protected virtual void UpdateScale(float distance)
        {
        }

        /// <summary>
        /// Reports the hit with the master as actor; only the damage type is set here, not an
        /// amount.
        /// </summary>
        private void HitTarget(UnityClient.Controllers.GamePlayObject obj)
        {
            if (CanDamage)
            {
                var hit = new HitInfo
                {
                    Actor = _myMasterId,
                    Victim = obj.Id,
                    Damage = new Damage() { Type = DamageType.Laser },
                    Distance = _distance
                };
                Share.BattleActions.Hit(hit);
            }
        }

        /// <summary>
        /// Must be called before any shot, because FireRay, ShootLazer and StopShooting all read
        /// _myMaster. A master without a GamePlayObject falls back to Team.Default.
        /// </summary>
        public void SetMaster(GameObject master, ObjectId masterId)
        {
            _myMaster = master;
            _myMasterId = masterId;
            var pl = master.GetComponent<UnityClient.Controllers.GamePlayObject>();
            _myTeam = pl ? pl.Team : Utility.Team.Default;
        }

        /// <summary>
        /// Returns ObjectId.None when the last ray hit nothing attackable.
        /// </summary>
        public ObjectId GetTargetId()
        {
            if (CurrentTarget != null)
                return CurrentTarget.transform.root.GetComponent<UnityClient.Controllers.GamePlayObject>().Id;
            return ObjectId.None;
        }

        /// <summary>
        /// Ignores an unchanged target and the master itself. A new target restarts the hit timer,
        /// so the first hit on it comes one LaserShootDeltaTime later.
        /// </summary>
        public virtual void SetTarget(GameObject target)
        {
            if (target != MyTarget && target != _myMaster)
            {
                _laserTimer = DateTime.UtcNow;
                MyTarget = target;
                if (target == null)
                {
                    RemovePopadenie();
                }
            }
        }

        public virtual void ShootLazer()
        {
            FireRay();

            if (!_audio.isPlaying)
                _audio.Play(_myMaster.GetComponent<UnityClient.PlayerScripts.Player>());
        }

        /// <summary>
        /// Clearing the target through SetTarget(null) also removes the hit effect.
        /// </summary>
        public virtual void StopShooting()
        {
            if (_audio)
                _audio.PlayFinish(_myMaster.GetComponent<UnityClient.PlayerScripts.Player>());
            SetTarget(null);
        }

        /// <summary>
        /// Draws the beam straight to MyTarget without a raycast and without touching
        /// CurrentTarget; MyTarget must be set, because its position is read before the null check.
        /// </summary>
        public void TestShoot()
        {
            _currentDistance = Vector3.Distance(transform.position, MyTarget.transform.position);
            UpdateScale(_currentDistance);
            _distance = _currentDistance;
            if (_currentDistance > 0 && MyTarget)
            {
                CreatePopadenie(MyTarget.transform.position, transform);
            }
            else
            {
                RemovePopadenie();
            }
        }

        public virtual void SetColor(Color mainColor, Color coreColor, Color effectColor)
        {
        }

        public virtual void SetWidth(float value)
        {
        }
    }
}
