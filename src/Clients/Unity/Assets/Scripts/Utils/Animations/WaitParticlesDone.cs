/*
 * Hides an effect gracefully: Hide deactivates the listed objects and stops emission on the listed
 * particle systems, then Update polls every frame until none of those systems has live particles
 * and sets Done. OnEnable turns the objects and emission back on but leaves Done and the wait flag
 * as they were.
 */
using System.Linq;
using UnityEngine;

namespace Unity.Utils.Animations
{
    public class WaitParticlesDone : MonoBehaviour, ISmothHideAnimation
    {
        public GameObject[] Disable;
        public ParticleSystem[] ParticlesWait;
        private bool _doWait;

        public bool Done { get; private set; }

        public void Hide()
        {
            DoEnable(enable: false);
            _doWait = true;
            Done = false;
        }

        public void Update()
        {
            if (_doWait)
            {
                // With an empty ParticlesWait array Any returns false, so Done is set on the first
                // Update after Hide.
                var anyParticles = ParticlesWait.Any(p => p.particleCount > 0);
                if (!anyParticles)
                {
                    _doWait = false;
                    Done = true;
                }
            }
        }

        public void OnEnable()
        {
            DoEnable(enable: true);
        }

        private void DoEnable(bool enable)
        {
            foreach (var go in Disable)
            {
                go.SetActive(enable);
            }
            foreach (var ps in ParticlesWait)
            {
                var emission = ps.emission;
                emission.enabled = enable;
            }
        }
    }
}
