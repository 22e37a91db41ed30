/*
 * Finds the ParticleSystem components on this object and its children, and sets their start
 * lifetime to the value passed to SetLiveTime. The list is rebuilt on each call.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityClient.PlayerScripts;

namespace UnityClient.Effects.Abilities.Auras
{
    public class AuraEffect : MonoBehaviour
    {

        private float TimeToLive;
        private List<ParticleSystem> particles;

        void Start()
        {
        }

        private void SetParticles()
        {
            particles = new List<ParticleSystem>();
            ParticleSystem[] childrenParticles = transform.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in childrenParticles)
            {
                particles.Add(particle);
            }

            if (transform.GetComponent<ParticleSystem>())
            {
                particles.Add(transform.GetComponent<ParticleSystem>());
            }
        }

        public void SetLiveTime(float number)
        {
            TimeToLive = number;
            SetParticles();
            // A new start lifetime applies only to particles emitted after this call. When no
            // particle system is found, nothing changes.
            if (particles.Count > 0)
            {
                foreach (var particle in particles)
                {
                    particle.startLifetime = TimeToLive;
                }
            }
        }
    }
}
