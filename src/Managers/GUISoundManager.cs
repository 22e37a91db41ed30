/*
 * Plays short GUI sounds on an AudioSource on or under the main camera, picking the clip by
 * GUISoundType from inspector-filled arrays. Play looks up the entry and hands its clip to
 * PlayClipEntry, which may skip it on a busy source, or to ForcePlayClipEntry, which seeks an idle
 * source. The static lastClipPriority is shared by both and holds the priority of the last clip
 * started.
 */
using System;
using System.Linq;
using UnityClient.Configs;
using UnityClient.SoundScripts;
using UnityEngine;

namespace UnityClient.Managers
{
    public class GUISoundManager : MonoBehaviour
    {
        public const int abilityTreeAvailabilitySoundPriority = 10;
        public const int levelAnimationSoundPriority = 5;

        public enum GUISoundType
        {
            /// <summary>
            /// Zero, so an unset serialized value becomes Unknown, which GetGUISound reports and
            /// replaces with Click.
            /// </summary>
            Unknown = 0,
            Click,
            ClickOk,
            ClickFail,
            NewAbility,
            ProgressBar,
            ChangeShip,
            /// <summary>
            /// None means no sound: Play returns true without playing anything.
            /// </summary>
            None,
            StartBattle,
        }

        [Serializable]
        private class GUISound
        {
            [SerializeField] private GUISoundType _type;
            [SerializeField] private ClipEntry _clipEntry;

            public GUISoundType type { get { return _type; } }
            public ClipEntry clipEntry { get { return _clipEntry; } }

            public void Play(int priority, bool forcePlay)
            {
                if(forcePlay)
                    ForcePlayClipEntry(clipEntry, false, priority);
                else 
                    PlayClipEntry(clipEntry, false, priority);
            }
        }

        [SerializeField]
        private GUISound[] guiSounds;

        [Serializable]
        private class ContinuousGUISound
        {
            [SerializeField] private GUISoundType _type;
            [SerializeField] private ClipEntry startClip;
            [SerializeField] private ClipEntry loopClip;
            [SerializeField] private ClipEntry finishClip;

            public GUISoundType type { get { return _type; } }
        }

        [SerializeField]
        private ContinuousGUISound[] continuousGUISounds;

        private GUISound GetGUISound(GUISoundType type, out bool success)
        {
            // An unknown type still plays the Click sound but reports failure, so Play returns
            // false after a click was heard.
            if(type == GUISoundType.Unknown)
            {
                Debug.LogError("not set gui sound, stack: " + Environment.StackTrace);
                type = GUISoundType.Click;
                success = false;
            }
            else success = true;
            return guiSounds.First(entry => entry.type == type);
        }

        private ContinuousGUISound GetContinuousGUISound(GUISoundType type)
        {
            return continuousGUISounds.First(entry => entry.type == type);
        }

        public bool Play(GUISoundType type, int priority, bool forcePlay)
        {
            if(type == GUISoundType.None)
                return true;

            bool success;
            GUISound guiSound = GetGUISound(type, out success);
            if(guiSound != null)
                guiSound.Play(priority, forcePlay);
            else
            {
                Debug.LogError("not found gui sound of Type " + type);
                return false;
            }
            return success;
        }

        public bool Play(GUISoundType type, int priority)
        {
            return Play(type, priority, false);
        }

        static float lastClipPriority = float.MinValue;
        public static void PlayClipEntry(ClipEntry entry, bool loop, float priority)
        {
            AudioSource source = GetCameraSource();

            // A busy source is taken over only by a strictly higher priority. Example: after a
            // priority-10 sound starts, a priority-5 sound is dropped until the source stops,
            // while an idle source accepts any priority.
            if(!source.isPlaying || priority > lastClipPriority)
            {
                entry.Play(MainSoundManager.AudioType.Sound, source, loop);
                lastClipPriority = priority;
            }
        }

        public static void ForcePlayClipEntry(ClipEntry entry, bool loop, float priority)
        {
            // Asks for a non-playing source so the current sound keeps going, and records the
            // priority even when it is lower than the stored one.
            AudioSource source = GetCameraSource(true);
            entry.Play(MainSoundManager.AudioType.Sound, source, loop);
            lastClipPriority = priority;
        }

        public static AudioSource GetCameraSource() { return GetCameraSource(false); }

        private static AudioSource GetCameraSource(bool silentRequired)
        {
            AudioSource[] sources = Camera.main ? Camera.main.GetComponentsInChildren<AudioSource>() : null;

            if(sources != null)
            {
                // A camera without sources gets a new one, so a camera source exists after this
                // call.
                if(sources.Length == 0)
                    return Camera.main.gameObject.AddComponent<AudioSource>();

                if(!silentRequired)
                    return sources[0];

                // Reached only when an idle source is required; if every camera source is playing,
                // the search falls through to the audio object below.
                for(int i = 0; i < sources.Length; i++)
                {
                    if(sources[i].isPlaying)
                        continue;

                    return sources[i];
                }
            }

            // Fallback: an existing GameObject named audio with a source is returned whether or
            // not it is playing; otherwise a new one is created, under the camera when there is
            // one.
            GameObject audioGo = GameObject.Find("audio");
            if(audioGo != null && audioGo.GetComponent<AudioSource>() != null)
                return audioGo.GetComponent<AudioSource>();

            audioGo = new GameObject("audio");

            if(Camera.main)
                audioGo.transform.parent = Camera.main.transform;

            return audioGo.AddComponent<AudioSource>();
        }
    }
}
