/*
 * Pooled burst effect that plays its sound on enable. After Lifetime seconds, or after one frame
 * when Lifetime is zero or negative, it releases the sound and returns itself to the pool.
 */
using System.Collections;
using UnityClient.Configs;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Weapons
{
    public class BombBurstController : MonoBehaviour
    {
        private AudioSourceController _audio;

        public float Lifetime { get; set; }

        private void Awake()
        {
            // The audio controller is created once per object, from the configured template, under
            // this transform.
            _audio = UnityClient.Utility.ArenaUtils.InitSubcontroller<AudioSourceController>( UnityConfigs.Audio.BombBurstAudioTemplate, transform);
        }

        private void OnEnable()
        {
            StartCoroutine(OnEnableRoutine());
        }

        private IEnumerator OnEnableRoutine()
        {
            if (_audio) _audio.Play();
            // The wait length is read from Lifetime when the routine starts in OnEnable.
            if (Lifetime <= 0)
            {
                yield return null;
            }
            else
            {
                yield return new WaitForSeconds(Lifetime);
            }
            DestroyThis();
        }

        private void DestroyThis()
        {
            if (_audio) _audio.OnDestroyParent(true);
            ArenaUtils.PoolDespawn(transform);
        }
    }
}
