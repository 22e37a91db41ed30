/*
 * Pooled bomb projectile that bursts either when it starts moving away from its target or when it
 * touches the sky surface collider. Bursting applies the hit records from SetParams to victims
 * found in the scene, spawns a burst effect from the template given to SetVisualParams, releases
 * its sound, stops the Rigidbody and returns to the pool. Without a target, only the trigger ends
 * its flight.
 */
using UnityClient.Configs;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using Object = UnityEngine.Object;

using UnityEngine;
using TorriRex.Model.Config;
using TorriRex.Model.Battle;

namespace UnityClient.Weapons
{
    public class BombController : MonoBehaviour
    {
        private const float DefaultBurstLifetime = 5f;

        [SerializeField] private AudioSourceController audioSource;

        Damage _damage;
        GameObject _burstTemplate;
        HitInfo[] _hits;

        private Transform _target;
        private Material _material;

        /// <summary>
        /// Closest distance seen so far. It is reset on every enable so a reused bomb does not
        /// compare against its previous flight.
        /// </summary>
        private float _prevDistToTarget = float.MaxValue;

        void Awake()
        {
            _material = GetComponent<MeshRenderer>().material;
        }

        void OnEnable()
        {
            if (audioSource) audioSource.Play();
            _prevDistToTarget = float.MaxValue;
        }

        void Update()
        {
            if (_target != null)
            {
                var dist = Vector3.Distance(transform.position, _target.position);
                // A growing distance means the bomb passed its closest approach. For example,
                // distances of 4 m, then 3 m, then 3.5 m trigger the burst on the third frame, at
                // the bomb's current position.
                if (dist > _prevDistToTarget)
                {
                    DestroyThis(transform.position);
                }
                else
                {
                    _prevDistToTarget = dist;
                }
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (Share.GameScene.SceneService.SkySurfaceTransform == other.transform)
            {
                DestroyThis(transform.position);
            }
        }

        void OnDestroy()
        {
            // Reading renderer.material in Awake gives this object its own material copy, which is
            // destroyed here.
            Object.Destroy(_material);
        }

        void InitBurst(Vector3 pos)
        {
            if (_burstTemplate)
            {
                var burst = ArenaUtils.InitFromPool(_burstTemplate.name, pos, _burstTemplate.transform.rotation);
                var ps = burst.GetComponent<ParticleSystem>();
                // The burst lifetime covers the whole particle run, duration plus start lifetime,
                // for example 2 + 1.5 = 3.5 s. Without a ParticleSystem it falls back to 5 s.
                var lifetime = ps ? ps.duration + ps.startLifetime : DefaultBurstLifetime;

                var bomb = burst.GetComponent<BombBurstController>();
                if (bomb) bomb.Lifetime = lifetime;
            }
        }

        void DestroyThis(Vector3 burstPosition)
        {
            if (_hits != null)
            {
                // Each victim is looked up by id, so victims no longer in the scene are skipped.
                foreach (var h in _hits)
                {
                    var go = Share.GameScene.FindObject(h.Victim);
                    if (go) go.DamageApplied(h);
                }
            }
            InitBurst(burstPosition);

            if (audioSource != null) audioSource.OnDestroyParent(true);

            var rigid = GetComponent<Rigidbody>();
            // Zeroing velocity makes the pooled object come back at rest when spawned again.
            if (rigid != null) rigid.velocity = Vector3.zero;

            ArenaUtils.PoolDespawn(transform);
        }

        public void SetVisualParams(GameObject burstObj, Color color)
        {
            _burstTemplate = burstObj;
            if (_material != null) _material.color = color;
        }

        public void SetParams(Controllers.GamePlayObject master, Transform target, HitInfo[] hits)
        {
            _target = target;
            _hits = hits;
        }
    }
}
