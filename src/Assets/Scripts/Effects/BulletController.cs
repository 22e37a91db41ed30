/*
 * Cannon shell that moves along its forward axis each frame and ends in a burst, a hit sound and,
 * when a hit record is attached, damage to the victim. CannonController spawns it from the pool,
 * then calls SetMasterParams for the local player's shots or SetPuppetParams for shots received
 * from the network. Both calls set the color, the owner and either a target transform or a fixed
 * target point. Update either reaches the target, stops at an obstacle or the stored point, or
 * keeps moving until the lifetime routine fires.
 */
using System.Collections;
using UnityClient.Configs;
using UnityClient.Effects;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using Object = UnityEngine.Object;

using UnityEngine;
using TorriRex.Model.Battle;
using DateTimeUtils = Common.Utils.DateTimeUtils;
using UnityClient.Controllers;

namespace UnityClient.Weapons
{
    public class BulletController : MonoBehaviour
    {
        public const float shootDelay = 0;
        const float lifetime = 1.1f; // время жизни снаряда
        const float _defaultSpeed = 7e2f; // 700 м/с
        /// <summary>
        /// Upper bound on the flight time to a target transform. SetTarget raises the speed so the
        /// shell never needs longer than this.
        /// </summary>
        const float _maxFlightDur = .15f;
        const float appearingSpeed = 20f;
        
        [SerializeField] private ShellController shellController; // оболочка снаряда
        [SerializeField] private ParticlesController sparks; // искры
        [SerializeField] private BulletCore bulletCore; // "сердцевина" снаряда, отвечающая за столкновения и пр.
        [SerializeField] private BulletTrailController _trail; // трейл на башне корабля
        [HideInInspector] public int shootId; // id снаряда, передаваемый с сервера
        private GameObject Master; // controller of master ship

        private bool destroyByHit; // объект уничтожился при попадании в объект
        private bool hitOnGround; // попадание было в твердый объект

        private PlayerScripts.Player hittedPlayer; // игрок, в которого попали

        public static System.Action<bool> OnHitAction; // сделано для того, чтобы можно было сохранить колбэк. Пришлось сделать static, так как Action устанавливается в другом месте
        private System.Action<bool> OnHit;

        private BulletAudioSourceController _audioSource;

        private Transform _target;
        private Vector3 _targetPos;
        private float _speed = _defaultSpeed;

        [HideInInspector]
        public HitInfo? Hit;

        /// <summary>
        /// _inited separates the first enable from later pool spawns. _destroyed stops Update
        /// during the frame between a hit and the burst.
        /// </summary>
        bool _inited, _destroyed;

        void Awake()
        {
            _audioSource = ArenaUtils.InitSubcontroller<BulletAudioSourceController>(UnityConfigs.Audio.BulletAudioTemplate, transform);
        }

        void OnEnable()
        {
            _speed = _defaultSpeed;
            destroyByHit = false;
            hitOnGround = false;
            hittedPlayer = null;
            // Stops routines left over from a previous use of this pooled object before new ones
            // start.
            StopAllCoroutines();
            // The first enable only marks the object as initialized. Every later enable starts the
            // 1.1 s lifetime routine and the sound routine.
            if (_inited)
            {
                StartCoroutine(DestroyRoutine(lifetime));
                StartCoroutine(PlaySoundRoutine());
            }
            else
            {
                _inited = true;
            }
            _destroyed = false;
            // The static callback is moved into this bullet and cleared, so each assigned callback
            // goes to exactly one spawned bullet. It is then called with true for a target hit and
            // false otherwise.
            OnHit = OnHitAction;
            OnHitAction = null;
            if (_trail) _trail.Reset();
        }

        void OnDisable()
        {
            _target = null;
        }

        void Update()
        {
            if (_destroyed) return;

            // Distance covered this frame. At the default 700 m/s and 60 fps that is about 11.7 m.
            var frameTimeSpeed = _speed * Time.deltaTime;

            if (_target)
            {
                // Takes the nearer of the target's current position and its position when aimed,
                // so the shell hits whichever of the two points it reaches first.
                var dist = Mathf.Min(Vector3.Distance(_target.position, transform.position), Vector3.Distance(_targetPos, transform.position));
                if (dist <= frameTimeSpeed)
                {
                    hitOnGround = false;
                    if (OnHit != null) OnHit(true);
                    destroyByHit = true;
                    // Moves exactly onto the hit point instead of taking a full step, then bursts
                    // one frame later through DestroyRoutine(0).
                    transform.Translate(0, 0, dist, Space.Self);
                    StartCoroutine(DestroyRoutine(0));
                    _destroyed = true;
                    return;
                }
            }
            else if (Physics.Raycast(transform.position, transform.forward, frameTimeSpeed*frameTimeSpeed, 376832) || ( Vector3.Distance(_targetPos, transform.position) < frameTimeSpeed))// если линия пересекает твердый объект, не являющийся кораблем
            {
                // Without a target transform, the shell stops when the physics ray hits the given
                // layer mask or when it is within one step of _targetPos. In both cases it snaps
                // to _targetPos.
                hitOnGround = true;
                if (OnHit != null) OnHit(false);
                transform.position = _targetPos;
                destroyByHit = true;
                StartCoroutine(DestroyRoutine(0));
                _destroyed = true;
                return;
            }
            transform.Translate(0, 0, frameTimeSpeed, Space.Self);
        }

        IEnumerator DestroyRoutine(float delay)
        {
            // A zero delay still waits one frame before bursting.
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }
            else
            {
                yield return null;
            }

            Burst();
        }

        IEnumerator PlaySoundRoutine()
        {
            // ждем пока контроллер инициализируется в player
            yield return null;

            // Master is set by SetMasterParams or SetPuppetParams after spawning, which is why
            // this check comes after the one-frame wait.
            if (_audioSource && Master)
            {
                var sounds = ArenaUtils.GetSoundContainer(Master);
                if (sounds != null)
                {
                    _audioSource.PlayStart(sounds);
                    _audioSource.PlayLoop(sounds);
                }
                else
                {
                    Debug.LogError("not set master controller, master: " + Master.name);
                }
            }

        }

        void Burst()
        {
            ArenaUtils.InitFromPool(OtherConfigs.PoolEntry.GunHit, transform.position, transform.rotation, 1f);
            DestroyThis();
        }

        void DestroyThis()
        {
            if (sparks)
            {
                sparks.OnDestroyParent(true);
            }

            if (_trail) _trail.OnDestroyParent();

            // A ground hit plays the ground explosion. A target hit plays the hit sound when
            // hittedPlayer is set, and the air explosion otherwise. Lifetime expiry also plays the
            // air explosion.
            if (_audioSource)
            {
                if (destroyByHit)
                {
                    if (hitOnGround)
                    {
                        _audioSource.PlayExplosionOnGround();
                    }
                    else
                    {
                        if (hittedPlayer != null)
                        {
                            _audioSource.PlayExplosionHit(hittedPlayer);
                        }
                        else
                        {
                            _audioSource.PlayExplosionOnAir();
                        }
                    }
                }
                else
                {
                    _audioSource.PlayExplosionOnAir();
                }
                _audioSource.OnDestroyParent(true);
            }

            ArenaUtils.PoolDespawn(transform);

            // Damage is applied after despawning, and the victim is looked up by id, so a victim
            // no longer in the scene takes nothing.
            if (Hit != null)
            {
                var go = Share.GameScene.FindObject(Hit.Value.Victim);
                if (go) go.DamageApplied(Hit.Value);
            }
        }

        void SetTarget(Transform target)
        {
            _target = target;
            if (target)
            {
                _targetPos = _target.position;
                var dist = Vector3.Distance(transform.position, _targetPos);
                // Speed is raised so the flight lasts at most 0.15 s. A target 210 m away gives
                // 1400 m/s. A target 70 m away keeps 700 m/s and is reached in 0.1 s.
                _speed = Mathf.Max(_defaultSpeed, dist / _maxFlightDur);
            }
            else
            {
                RaycastHit hit;
                // Without a target, the aim point is the first ray hit on the given layer mask, or
                // 770 m ahead (700 m/s × 1.1 s) when nothing is hit. Speed stays at the value
                // reset in OnEnable.
                if (Physics.Raycast(transform.position, transform.forward, out hit, float.MaxValue, 65536))
                {
                    _targetPos = hit.point;
                }
                else
                {
                    _targetPos = transform.position + transform.forward * _defaultSpeed*lifetime;
                }
            }
        }

        public void SetMaster(GameObject master, Common.Nexus.ObjectId masterId )
        {
            Master = master;
        }

        void SetColor(Color color)
        {
            if (shellController) shellController.SetAppearingColor(color, appearingSpeed);
            if (sparks) sparks.SetColor(color);
            if (_trail) _trail.SetColor(color);

            // A BackSideTrail child, when the shell has one, takes the same color.
            var cannonWaveTrail = GetComponentInChildren<BackSideTrail>();
            if (cannonWaveTrail) cannonWaveTrail.SetColor(color);
        }

        public void SetMasterParams(GamePlayObject master, Transform target, HitInfo? hit, int shootId, float launchDelay, Color color)
        {
            SetColor(color);
            SetMaster(master.gameObject, master.Id);
            this.shootId = shootId;
            Hit = hit;
            // SetTarget runs from the pose InitBullet gave the shell, so its speed and aim point
            // are measured from the spawn position and direction.
            SetTarget(target);
        }

        public void SetPuppetParams(GamePlayObject master, System.DateTime realStartTime, HitInfo? hit, Color color)
        {
            SetColor(color);
            SetMaster(master.gameObject, master.Id);
            // Remote shots resolve their hit in three ways. A victim present in the scene becomes
            // the target transform. A victim known only to the battle model gives a fixed point at
            // its network position with no transform, so Update takes the no-target path.
            // Otherwise the shell flies forward as a miss.
            if (hit != null)
            {
                var target = Share.GameScene.FindObject(hit.Value.Victim);
                if (target != null) // попадание пушки в игрока
                {
                    transform.LookAt(target.transform);
                    SetTarget(target.transform);
                }
                else
                {
                    var bo = Share.CurrentBattle.FindObject(hit.Value.Victim);
                    if (bo != null)
                    {
                        _target = null;
                        var hitPos = Network.NetworkUtils.FromNet(bo.Pos.Position);
                        transform.LookAt(hitPos);
                        _targetPos = hitPos;
                    }
                    else
                    {
                        SetTarget(null);
                    }
                }
            }
            else
            {
                SetTarget(null);
            }
            // Stored after aiming, so DestroyThis applies this hit's damage when the shell bursts.
            Hit = hit;
        }
    }
}
