/*
 * Plays a configured audio entry on a chosen AudioSource and can remove its own GameObject once
 * the clip has finished. The public Play resolves the source through GetSource. PlayClip then
 * either waits out the entry's delay in a coroutine or calls the private Play at once. The private
 * Play either loads the clip from streaming assets and re-enters itself, or assigns the clip with
 * its volume scaled by the global setting for audioType. The last source and entry that started
 * are kept so ChangeVolume can rescale them, and the OnDestroyParent overloads detach the object
 * so its sound can outlive or return to its parent.
 */
using System;
using System.Collections;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.Utility;
using UnityEngine;
using System.IO;

namespace UnityClient.SoundScripts
{
    /// <summary>
    /// Unity also runs this component's lifecycle methods in edit mode, not only in play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class AudioSourceController : MonoBehaviour
    {
        /// <summary>
        /// Selects which global volume from Share.Sound.GetAudioValue scales every clip this
        /// component starts.
        /// </summary>
        [SerializeField]
        protected MainSoundManager.AudioType audioType;
        [SerializeField]
        protected bool destroyAfterPlay;

        [SerializeField]
        protected AudioEntry clipEntry;
        AudioSource _currentSource;

        /// <summary>
        /// Lazily caches the AudioSource on this GameObject and adds one if none exists.
        /// </summary>
        public AudioSource CurrentSource
        {
            get
            {
                if (_currentSource)
                    return _currentSource;
                _currentSource = GetComponent<AudioSource>();
                if (!_currentSource)
                    _currentSource = gameObject.AddComponent<AudioSource>();
                return _currentSource;
            }
        }

        protected bool needToDestroy = false;
        /// <summary>
        /// Set by OnDestroyParent(bool); while true, DestroyObjRoutine leaves the GameObject alive.
        /// </summary>
        protected bool isParentPooledObj = false;

        /// <summary>
        /// Recorded only when a clip is actually assigned (global volume above zero), and read by
        /// ChangeVolume.
        /// </summary>
        AudioSource playingSource;
        AudioEntry playingClipEntry;

        #region Lifecycle
        protected virtual void Awake()
        {
        }

        #endregion

        #region SoundPlay
        /// <summary>
        /// WaitForSeconds uses scaled time, so a paused time scale also holds back the delayed
        /// start.
        /// </summary>
        IEnumerator PlayClipRoutine(AudioSource source, AudioEntry clipEntry, bool loop, bool destroyAfterPlay)
        {
            yield return new WaitForSeconds(clipEntry.delay);
            Play(source, clipEntry, loop, destroyAfterPlay);
        }

        IEnumerator DestroyObjRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            if (!isParentPooledObj)
                GameObject.Destroy(gameObject);
        }

        /// <summary>
        /// Null arguments are reported with a stack trace rather than thrown. A source on an
        /// inactive object is configured but not started.
        /// </summary>
        void Play(AudioSource source, AudioEntry clipEntry, bool loop, bool destroyAfterPlay)
        {
            if (clipEntry == null)
            {
                NetworkUtils.ReportObjName(transform, "clip entry doesn't set, stack: " + System.Environment.StackTrace);
                return;
            }
            if (source == null)
            {
                NetworkUtils.ReportObjName(transform, "source entry doesn't set, stack: " + System.Environment.StackTrace);
                return;
            }

            // After a successful download _clip is filled, so NeedDownload is false when Play
            // re-enters. After a failed one Play is not re-entered, so no destroy is scheduled
            // either.
            if (clipEntry.NeedDownload)
                StartCoroutine(WaitBeforeDownloaded(source, clipEntry, loop, destroyAfterPlay));
            else
            {
                // A zero global volume skips assigning the clip entirely but still lets the
                // destroy be scheduled below. Example: entry volume 0.5 and global 0.8 give source
                // volume 0.4.
                float volume = Share.Sound.GetAudioValue(audioType);
                if (volume > 0)
                {
                    source.enabled = true;
                    source.clip = clipEntry.clip;
                    source.volume = clipEntry.volume * volume;
                    source.loop = loop;
                    if (source.gameObject.activeInHierarchy)
                        source.Play();
                    playingClipEntry = clipEntry;
                    playingSource = source;
                }

                if (destroyAfterPlay)
                    CheckDestroyAfterPlay(clipEntry);
            }
        }

        IEnumerator WaitBeforeDownloaded(AudioSource source, AudioEntry audioEntry, bool loop, bool destroyAfterPlay)
        {
            yield return StartCoroutine(audioEntry.StartDownload());
            if (audioEntry.clip)
                Play(source, audioEntry, loop, destroyAfterPlay);
        }

        /// <summary>
        /// The wait counts from when playback starts, after any delay has already elapsed. A 2.5 s
        /// clip destroys the object 2.5 s later, and a missing clip destroys it on the next wait
        /// tick.
        /// </summary>
        void CheckDestroyAfterPlay(AudioEntry entry)
        {
            float duration = entry.clip != null ? entry.clip.length : 0;
            StartCoroutine(DestroyObjRoutine(duration));
        }

        /// <summary>
        /// Describes one clip through several alternative sources, resolved in priority order by
        /// the clip property.
        /// </summary>
        [Serializable]
        protected class AudioEntry
        {
            [SerializeField]
            AudioClip _clip;
            [SerializeField]
            AudioConfig.SoundEntry _clipEntry;
            [SerializeField]
            AudioConfig.MusicEntry _musicEntry;

            [SerializeField]
            string _streamingName;

            [SerializeField]
            MainSoundManager.AudioSourceType _source;
            [SerializeField, Range(0, 1)]
            float _volume = 1;
            [SerializeField, Tooltip("In milliseconds")]
            int _delay;

            public AudioEntry(AudioClip clip, MainSoundManager.AudioSourceType sourceType, float volume, int delay)
            {
                this._clip = clip;
                this._source = sourceType;
                this._volume = volume;
                this._delay = delay;
            }

            /// <summary>
            /// A sound-bundle entry wins when set and its bundle is loaded, then a music-bundle
            /// entry, then the direct or downloaded _clip.
            /// </summary>
            public AudioClip clip
            {
                get
                {
                    if (_clipEntry != default(AudioConfig.SoundEntry) && UnityConfigs.Bundles.Sounds.IsLoaded())
                        return UnityConfigs.Bundles.Sounds.GetClip(_clipEntry);

                    if (_musicEntry != default(AudioConfig.MusicEntry) && UnityConfigs.Bundles.Music.IsLoaded())
                        return UnityConfigs.Bundles.Music.GetClip(_musicEntry);

                    return _clip;
                }
            }

            public MainSoundManager.AudioSourceType sourceType
            {
                get { return _source; }
            }

            public float volume
            {
                get { return _volume; }
            }

            /// <summary>
            /// Converts the serialized milliseconds to seconds: 250 becomes 0.25.
            /// </summary>
            public float delay
            {
                get
                {
                    return ((float)_delay) / 1000f;
                }
            }
            
            /// <summary>
            /// True only when nothing else can supply a clip and a streaming name is set.
            /// </summary>
            public bool NeedDownload
            {
                get
                {
                    return _clip == null && _clipEntry == default(AudioConfig.SoundEntry) && _musicEntry == default(AudioConfig.MusicEntry) && !string.IsNullOrEmpty(_streamingName);
                }
            }

            public IEnumerator StartDownload()
            {
                if (!NeedDownload)
                    yield break;

                string filePath = Path.Combine(Application.streamingAssetsPath, "music");
                filePath = Path.Combine(filePath, _streamingName + ".mp3");

                if (!filePath.Contains("://"))
                    filePath = "file://" + filePath;

                Debug.LogFormat("path: {0}, {1}", filePath, Application.streamingAssetsPath);
                var w = new WWW(filePath);
                yield return w;
                _clip = w.GetAudioClip(false, false);
                // On failure _clip is reset to null, so NeedDownload stays true and the next Play
                // tries again. Errors are logged only in the editor.
                if (_clip == null || _clip.loadState == AudioDataLoadState.Failed || !string.IsNullOrEmpty(w.error))
                {
                    if (DevelopManager.IsEditor)
                        Debug.LogErrorFormat("Music \"{0}\" load error: {1}", _streamingName, w.error);
                    _clip = null;
                }
                else
                    _clip.name = _streamingName;
            }
        }

        #endregion

        #region Player Play

        /// <summary>
        /// The player source types need a container and yield null without one, which the private
        /// Play then reports. Any unlisted type falls back to this object's own source.
        /// </summary>
        protected AudioSource GetSource(SoundContainer audioSourceContainer, MainSoundManager.AudioSourceType sourceType)
        {
            switch (sourceType)
            {
                case MainSoundManager.AudioSourceType.Self:
                    return CurrentSource;
                case MainSoundManager.AudioSourceType.PlayerGun:
                case MainSoundManager.AudioSourceType.PlayerBody:
                case MainSoundManager.AudioSourceType.PlayerAirbag:
                    return audioSourceContainer != null ? audioSourceContainer.SoundsSource().GetPlayerAudioSource(sourceType) : null;
                case MainSoundManager.AudioSourceType.Camera:
                    return GUISoundManager.GetCameraSource();
                default:
                    MonoBehaviourUtils.LogError(this, "wrong audio source Type: {0}, player requested source: {1}, stack: {2}", sourceType, audioSourceContainer.Name(), System.Environment.StackTrace);
                    return CurrentSource;
            }
        }

        /// <summary>
        /// Returns a Coroutine only on the delayed path. An inactive GameObject cannot run
        /// coroutines, so there the delay is dropped and the clip plays immediately. The this !=
        /// null test uses Unity's check for destroyed objects.
        /// </summary>
        protected Coroutine PlayClip(AudioSource source, AudioEntry clipEntry, bool loop, bool destroyAfterPlay)
        {
            if (clipEntry == null || (!clipEntry.clip && !clipEntry.NeedDownload))
            {
                if (destroyAfterPlay && this != null)
                    StartCoroutine(DestroyObjRoutine(0));
                return null;
            }

            if (clipEntry.delay > 0 && gameObject.activeInHierarchy)
                return StartCoroutine(PlayClipRoutine(source, clipEntry, loop, destroyAfterPlay));
            else
            {
                Play(source, clipEntry, loop, destroyAfterPlay);
                return null;
            }
        }

        /// <summary>
        /// DespawnRoutine waits this long before reattaching; subclasses may override it.
        /// </summary>
        protected virtual float FinishClipDuration()
        {
            return clipEntry.clip.length;
        }

        protected float EntryClipDuration(AudioEntry entry)
        {
            return entry != null && entry.clip != null ? entry.clip.length : 0;
        }

        /// <summary>
        /// Passing no container restricts playback to the Self and Camera source types.
        /// </summary>
        public virtual void Play(SoundContainer audioSourceContainer = null)
        {
            AudioSource source = GetSource(audioSourceContainer, clipEntry.sourceType);

            PlayClip(source, clipEntry, false, destroyAfterPlay);
        }

        /// <summary>
        /// Detaching lets the sound keep playing after the parent is destroyed.
        /// </summary>
        public void OnDestroyParent()
        {
            transform.parent = null;
        }

        bool _despawnRoutineRunning = false;

        /// <summary>
        /// The running flag prevents a second DespawnRoutine from overwriting the saved parent with
        /// null.
        /// </summary>
        public void OnDestroyParent(bool isPoolObj)
        {
            isParentPooledObj = isPoolObj;
            if (isPoolObj)
            {
                if (!_despawnRoutineRunning)
                    StartCoroutine(DespawnRoutine());
            }
            else
                OnDestroyParent();
        }

        /// <summary>
        /// Remembers the parent and local position, detaches, and waits one clip length. It then
        /// reattaches at the same offset, or destroys the object if the parent is gone.
        /// </summary>
        IEnumerator DespawnRoutine()
        {
            _despawnRoutineRunning = true;
            Transform parent = transform.parent;
            Vector3 localPos = transform.localPosition;
            transform.parent = null;

            yield return new WaitForSeconds(FinishClipDuration());
            if (gameObject)
            {
                if (parent)
                {
                    transform.parent = parent;
                    transform.localPosition = localPos;
                }
                else
                    Destroy(gameObject);
            }
            _despawnRoutineRunning = false;
        }

        /// <summary>
        /// Example: a 500 ms delay and a 1.2 s clip give 1.7 seconds.
        /// </summary>
        public virtual float Duration()
        {
            return clipEntry.delay + EntryClipDuration(clipEntry);
        }

        /// <summary>
        /// Rescales the last clip that started and restarts it if it has stopped, even when
        /// newValue is zero. If nothing has played yet, it starts a fresh Play without a container
        /// instead.
        /// </summary>
        public void ChangeVolume(float newValue)
        {
            if (playingSource != null && playingClipEntry != null)
            {
                playingSource.enabled = true;
                playingSource.volume = playingClipEntry.volume * newValue;
                if (!playingSource.isPlaying && playingSource.gameObject.activeInHierarchy)
                    playingSource.Play();
            }
            else
                Play();
        }
        #endregion
    }
}
