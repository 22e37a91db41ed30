/*
 * Holds the player's sound and music volumes, loaded from PlayerPrefs with a default of 0.3 and
 * saved back whenever a setter runs. Changing the music volume is also passed on to the current
 * scene's MusicLevelManager, which registers itself in SceneMusic while its scene exists.
 */
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityEngine;

namespace UnityClient.Managers
{
    public class MainSoundManager
    {
        public enum AudioSourceType
        {
            Self,
            PlayerGun,
            PlayerBody,
            PlayerAirbag,
            Camera
        }

        public const bool PlayExplosionAudioOnCurrentPlayer = false;

        public enum AudioType
        {
            Sound,
            Music
        }

        public MainSoundManager()
        {
            SoundValue = PlayerPrefs.GetFloat("SoundValue", 0.3f);
            MusicValue = PlayerPrefs.GetFloat("MusicValue", 0.3f);
        }

        public float SoundValue { get; private set; }
        public float MusicValue { get; private set; }
        internal MusicLevelManager SceneMusic { get; set; }

        public float GetAudioValue(AudioType type)
        {
            switch (type)
            {
                case AudioType.Sound:
                    return SoundValue;
                case AudioType.Music:
                    return MusicValue;
                // Any value outside the two enum members is logged and reads as volume 0.
                default:
                    Debug.LogError(string.Format("unexpected audio Type {0}", type));
                    break;
            }
            return 0;

        }

        public void SetSoundValue(float value)
        {
            SoundValue = value;
            PlayerPrefs.SetFloat("SoundValue", SoundValue);
        }

        public void SetMusicValue(float value)
        {
            MusicValue = value;
            // Null when no scene with music is loaded; then only the stored value changes.
            if (SceneMusic != null)
                SceneMusic.UpdateMusicVolume(value);
            PlayerPrefs.SetFloat("MusicValue", MusicValue);
        }
    }
}
