/*
 * Holds a clip reference and a volume. The clip comes from the sound bundle when the config entry
 * is set and the bundle is loaded, otherwise from the direct clip. Play applies it to a given
 * AudioSource, scaled by the category volume from Share.Sound.
 */
using System;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.SoundScripts
{
    [Serializable]
    public class ClipEntry
    {
        [SerializeField]
        AudioClip _clip;
        [SerializeField]
        AudioConfig.SoundEntry _clipEntry;

        [SerializeField, Range(0, 1)]
        float _volume = 1;

        public AudioClip clip
        {
            get
            {
                if (_clipEntry != default(AudioConfig.SoundEntry) && UnityConfigs.Bundles.Sounds.IsLoaded())
                    return UnityConfigs.Bundles.Sounds.GetClip(_clipEntry);
                return _clip;
            }
        }

        public float volume
        {
            get { return _volume; }
        }

        public void Play(MainSoundManager.AudioType type, AudioSource source, bool loop)
        {
            // With no clip nothing plays; the error is logged only once the sound bundle is
            // loaded, so calls made before loading return silently.
            if (!clip)
            {
                if (UnityConfigs.Bundles.Sounds.IsLoaded())
                    Debug.LogErrorFormat("sound clip doesn't set (sound bundles loaded)! Audio type {0}, source {1}, clip {2}", type.ToString(), source == null ? "null" : source.transform.GetObjName(), _clipEntry);
                return;
            }

            float volume = Share.Sound.GetAudioValue(type);
            // No source, or a category value of zero or less, leaves everything untouched;
            // otherwise entry volume 0.6 with category value 0.5 gives 0.3.
            if (volume > 0 && source != null)
            {
                source.enabled = true;
                source.clip = clip;
                source.volume = this.volume * volume;
                source.loop = loop;
                if (source.gameObject.activeInHierarchy)
                    source.Play();
            }
        }
    }
}
