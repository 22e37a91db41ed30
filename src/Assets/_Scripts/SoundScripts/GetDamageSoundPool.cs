/*
 * Plays damage sounds for one player from a fixed set of AudioSources, where a source counts as
 * free while its clip is null. Play maps the damage type to a sound category and picks the
 * matching entry. It reuses the entry's current source or takes a free one, places it relative to
 * the player and runs the entry's coroutine on this component. Simple entries play one clip;
 * continuous entries play start, loop and finish clips and keep looping while hits keep arriving.
 * Afterwards the source's clip is cleared and it is put back under this pool, which frees it
 * again.
 */
using System;
using System.Collections;
using System.Linq;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityEngine;

namespace UnityClient.SoundScripts
{
    public class GetDamageSoundPool : MonoBehaviour
    {
        [SerializeField]
        SimpleDamageSoundEntry[] simpleDamageSounds;
        [SerializeField]
        ContinuousDamageSoundEntry[] continuousDamageSounds;
        /// <summary>
        /// A null clip marks a source as free.
        /// </summary>
        [SerializeField]
        AudioSource[] sources;

        Player player;

        public enum DamageSoundType
        {
            Default,
            Machinegun,
            Granades,
            Rockets,
            Laser,
            Abilities
        }

        enum Behavior
        {
            FollowPlayer,
            Stay
        }

        #region Lifecycle

        /// <summary>
        /// Clears every clip so all sources start free, whatever the inspector assigned.
        /// </summary>
        void Awake()
        {
            for (int i = 0; i < sources.Length; i++)
                sources[i].clip = null;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Cannon maps to Machinegun; the four ability types and Effect share Abilities; Nature and
        /// unknown types give Default, and unknown ones are also logged.
        /// </summary>
        DamageSoundType GetDamageSoundType(TorriRex.Model.Config.DamageType dt)
        {
            switch (dt)
            {
                case TorriRex.Model.Config.DamageType.Cannon:
                    return DamageSoundType.Machinegun;
                case TorriRex.Model.Config.DamageType.Grenade:
                    return DamageSoundType.Granades;
                case TorriRex.Model.Config.DamageType.Laser:
                    return DamageSoundType.Laser;
                case TorriRex.Model.Config.DamageType.Rocket:
                    return DamageSoundType.Rockets;
                case TorriRex.Model.Config.DamageType.DamageAbility:
                case TorriRex.Model.Config.DamageType.ArmorAbility:
                case TorriRex.Model.Config.DamageType.EnergyAbility:
                case TorriRex.Model.Config.DamageType.SpeedAbility:
                case TorriRex.Model.Config.DamageType.Effect:
                    return DamageSoundType.Abilities;
                case TorriRex.Model.Config.DamageType.Nature:
                    return DamageSoundType.Default;
                default:
                    Debug.LogError("unexpected damage Type: " + dt);
                    return DamageSoundType.Default;
            }
        }

        AudioSource GetAvailableSource()
        {
            for (int i = 0; i < sources.Length; i++)
                if (sources[i] != null && sources[i].clip == null)
                    return sources[i];
            return null;
        }

        /// <summary>
        /// Continuous entries are searched before simple ones, so if both define a category the
        /// continuous one wins; the result is null when neither does.
        /// </summary>
        DamageSoundEntry GetSoundEntry(DamageSoundType type)
        {
            Func<DamageSoundEntry, bool> EntryByType = (DamageSoundEntry entry) => { return entry.damageType == type; };

            DamageSoundEntry result = continuousDamageSounds.FirstOrDefault(EntryByType)
                ?? (DamageSoundEntry)simpleDamageSounds.FirstOrDefault(EntryByType);
            return result;
        }

        /// <summary>
        /// FollowPlayer parents the source to the player at its origin so the sound moves along;
        /// Stay drops it at the player's current position and detaches it, so it stays where the
        /// damage happened. Without a source or a player it only logs.
        /// </summary>
        void SetAudioSourceBehavior(AudioSource source, Behavior behavior)
        {
            if (!source || !player)
            {
                Debug.LogError("source of player is null: " + (source == null) + " " + (player == null));
                return;
            }
            switch (behavior)
            {
                case Behavior.FollowPlayer:
                    source.transform.parent = player.transform;
                    source.transform.localPosition = Vector3.zero;
                    break;
                case Behavior.Stay:
                    source.transform.position = player.transform.position;
                    source.transform.parent = null;
                    break;
                default:
                    throw new ArgumentException();
            }
        }

        #endregion

        #region Public Methods

        public void Init(Player player)
        {
            this.player = player;
        }

        /// <summary>
        /// A continuous entry in use reports its own source, so repeated hits keep feeding that
        /// source instead of taking another. The behaviour is applied only while the entry isn't
        /// playing, so a running loop isn't moved. Entries are plain objects, so their coroutine
        /// runs on this component, and transform tells them where to return the source.
        /// </summary>
        public void Play(TorriRex.Model.Config.DamageType dt)
        {
            DamageSoundType soundType = GetDamageSoundType(dt);
            DamageSoundEntry entry = GetSoundEntry(soundType);
            AudioSource source = entry.Source();

            if (source == null)
                source = GetAvailableSource();
            if (source)
            {
                if (!entry.IsPlaying())
                    SetAudioSourceBehavior(source, entry.audioSourceBehavior);
                if (gameObject.activeInHierarchy)
                    StartCoroutine(entry.Play(source, transform));
            }
        }

        #endregion

        #region DamageSoundEntries

        /// <summary>
        /// Inspector-configured entry keyed by damage category; by default it reports no running
        /// playback and no held source, and only continuous entries override that.
        /// </summary>
        abstract class DamageSoundEntry
        {
            [SerializeField]
            DamageSoundType _damageType;
            [SerializeField]
            Behavior _audioSourceBehavior;

            public abstract IEnumerator Play(AudioSource source, Transform parent);

            public MainSoundManager.AudioType audioType
            {
                get { return MainSoundManager.AudioType.Sound; }
            }

            public DamageSoundType damageType
            {
                get { return _damageType; }
            }

            public Behavior audioSourceBehavior
            {
                get { return _audioSourceBehavior; }
            }

            public virtual bool IsPlaying()
            {
                return false;
            }

            public virtual AudioSource Source()
            {
                return null;
            }
        }

        [Serializable]
        class SimpleDamageSoundEntry : DamageSoundEntry
        {
            [SerializeField]
            ClipEntry _clipEntry;


            /// <summary>
            /// Plays once without looping, waits the clip length, then frees the source by clearing
            /// its clip and reparenting it under the pool; if the pool transform is gone, the
            /// source object is destroyed instead.
            /// </summary>
            public override IEnumerator Play(AudioSource source, Transform parent)
            {
                _clipEntry.Play(audioType, source, false);
                yield return new WaitForSeconds(_clipEntry.clip.length);
                if (source)
                {
                    if (parent == null)
                        Destroy(source.gameObject);
                    else
                    {
                        source.clip = null;
                        source.transform.parent = parent;
                    }
            }
            }
        }

        [Serializable]
        class ContinuousDamageSoundEntry : DamageSoundEntry
        {
            [SerializeField]
            ClipEntry _startClip;
            [SerializeField]
            ClipEntry _loopClip;
            [SerializeField]
            ClipEntry _finishClip;
            /// <summary>
            /// Seconds without a new Play call after which the loop ends.
            /// </summary>
            [SerializeField]
            float checkDamageDelay = 0.2f;

            /// <summary>
            /// Kept across calls so IsPlaying and Source can hand the running source back to the
            /// pool.
            /// </summary>
            AudioSource _source;
            bool isPlaying = false;
            float lastTimePlayCommand;

            /// <summary>
            /// Every call refreshes lastTimePlayCommand, but only a call made while not playing
            /// runs the sequence; the others just extend the loop.
            /// </summary>
            public override IEnumerator Play(AudioSource source, Transform parent)
            {
                lastTimePlayCommand = Time.time;
                if (!isPlaying)
                {
                    _source = source;
                    isPlaying = true;
                    _startClip.Play(audioType, _source, false);
                    yield return new WaitForSeconds(_startClip.clip.length);
                    _loopClip.Play(audioType, _source, true);
                    float delay = checkDamageDelay;
                    // Keeps waiting until checkDamageDelay passes with no new call: with 0.2, a
                    // call at 10.1 checked at 10.2 gives 10.1 + 0.2 − 10.2 = 0.1 more to wait.
                    while (delay > 0)
                    {
                        yield return new WaitForSeconds(delay);
                        delay = lastTimePlayCommand + checkDamageDelay - Time.time;
                    }
                    // Cleared before the finish clip, so a hit during it starts a new sequence on
                    // the same held source.
                    isPlaying = false;
                    // If the source was destroyed meanwhile, the sequence ends without a finish
                    // clip.
                    if (!_source)
                        yield break;
                    _finishClip.Play(audioType, _source, false);
                    yield return new WaitForSeconds(_finishClip.clip.length);

                    if (_source)
                    {
                        if (parent == null)
                            Destroy(_source.gameObject);
                        else
                        {
                            _source.clip = null;
                            _source.transform.parent = parent;
                        }
                    }
                }
            }

            public override bool IsPlaying()
            {
                return isPlaying;
            }

            public override AudioSource Source()
            {
                return _source;
            }
        }

        #endregion
    }
}
