/*
 * Drives a particle emitter that stretches along local Z to cover a distance and can be switched
 * off without cutting live particles short. SetEffectActive moves currentState between Enable,
 * Stopping and Disable. Turning the effect off stops emission, waits one particle lifetime, then
 * deactivates the object unless it was re-enabled in the meantime. OnChangeDistance sets position,
 * scale and rate from a distance. The OnDestroyParent pair detaches the effect so its particles
 * can finish, then either destroys it or reparents it for a pool.
 */
using TorriRex.Physics;
using System.Collections.Generic;
using UnityClient.Utility;
using UnityEngine;
using TorriRex;
using System.Collections;
using UnityClient.Managers;

namespace UnityClient.Effects
{
    [RequireComponent(typeof(ParticleSystem))]
    class ParticlesController : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _particleSystem;

        protected const string SHAPE_BOX_Z_PROPERTY_NAME = "ShapeModule.boxZ";

        [SerializeField]
        private float rateDistanceCoef = 0.75f;

        protected enum EmitterState
        {
            Enable,
            Stopping,
            Disable
        }

        private EmitterState currentState;

        [HideInInspector]
        public float XOffset;

        private bool _destroyed;

        /// <summary>
        /// When the inspector field is empty, falls back to the ParticleSystem that
        /// RequireComponent guarantees, and warns only in test builds.
        /// </summary>
        private void Awake()
        {
            if (_particleSystem == null)
            {
                _particleSystem = GetComponent<ParticleSystem>();
                if (DevelopManager.TestBuild)
                {
                    MonoBehaviourUtils.LogWarn(this, "particle system for Obj {0} was not set", MonoBehaviourUtils.Path(transform));
                }
            }
            _destroyed = false;
        }

        protected void ChangeShapeSizeZ(float value)
        {
            // Stretches the whole transform on Z, so the emitter shape and any children scale with
            // it; X and Y are reset to 1.
            transform.localScale = new Vector3(1, 1, value);
        }

        private void EnableParticles()
        {
            gameObject.SetActive(true);

            var emission = _particleSystem.emission;
            emission.enabled = true;
            currentState = EmitterState.Enable;
        }

        private IEnumerator DisableParticles()
        {
            var emission = _particleSystem.emission;
            emission.enabled = false;
            currentState = EmitterState.Stopping;
            // Waiting startLifetime lets the particles already emitted live out before the object
            // is hidden.
            yield return new WaitForSeconds(_particleSystem.startLifetime);
            // If EnableParticles ran during the wait, the state is Enable and the object stays
            // active.
            if (currentState == EmitterState.Stopping)
            {
                DisableSystem();
            }
        }

        private void DisableSystem()
        {
            if (gameObject != null)
            {
                gameObject.SetActive(false);
            }
            currentState = EmitterState.Disable;
        }

        private IEnumerator DespawnRoutine()
        {
            Transform parent = transform.parent;
            transform.parent = null;
            SetRate(0);
            yield return new WaitForSeconds(_particleSystem.startLifetime);
            transform.parent = parent;
        }

        public void SetEffectActive(bool value)
        {
            if (_destroyed)
            {
                return;
            }
            if (value)
            {
                EnableParticles();
            }
            else
            {
                // Coroutines cannot start on an inactive object, so an inactive one is disabled at
                // once.
                if (gameObject != null && gameObject.activeInHierarchy)
                {
                    StartCoroutine(DisableParticles());
                }
                else
                {
                    DisableSystem();
                }
            }
        }

        public void OnChangeDistance(float distance, float yPos)
        {
            // Shortens the span by half the distance a particle travels in its lifetime. For
            // example, distance 10, lifetime 2 and speed 4 give length 6, centred at local z 3,
            // with rate 10 × 0.75 = 7.5.
            float length = distance - _particleSystem.startLifetime * _particleSystem.startSpeed / 2;
            // Adds yPos minus the current world y to the local y, which puts the world y at yPos
            // when the parent has no rotation or scale.
            transform.localPosition = new Vector3(XOffset, transform.localPosition.y - transform.position.y + yPos, length / 2);
            ChangeShapeSizeZ(length);
            SetRate(distance * rateDistanceCoef);
        }

        public void SetRate(float value)
        {
            var emission = _particleSystem.emission;
            emission.rate = new ParticleSystem.MinMaxCurve(value);
        }

        public float GetRate()
        {
            var rate = _particleSystem.emission.rate;
            if (rate.mode == ParticleSystemCurveMode.Constant)
            {
                // Other modes return the mean of constantMin and constantMax, so 2 and 6 give 4.
                return rate.constantMax;
            }
            return (rate.constantMin + rate.constantMax) / 2;
        }

        public void SetColor(Color color)
        {
            _particleSystem.startColor = color;
        }

        public void OnDestroyParent()
        {
            // Detaching keeps the effect alive when the parent is destroyed. Rate 0 stops new
            // particles, and the object is destroyed once the last ones expire; _destroyed then
            // turns later SetEffectActive calls into no-ops.
            transform.parent = null;
            SetRate(0);
            Destroy(gameObject, _particleSystem.startLifetime);
            _destroyed = true;
        }

        public void OnDestroyParent(bool isPoolObj)
        {
            if (isPoolObj)
            {
                // Pooled objects are not destroyed: DespawnRoutine detaches and silences them for
                // one lifetime, then reparents them, leaving the rate at 0 and _destroyed false.
                StartCoroutine(DespawnRoutine());
            }
            else
            {
                OnDestroyParent();
            }
        }
    }
}
