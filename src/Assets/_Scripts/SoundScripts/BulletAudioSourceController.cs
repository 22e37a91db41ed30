/*
 * Gives a bullet its sequence of sounds: a start clip and a flight clip begin together, and one of
 * three explosion clips ends it. Ending stops any flight clip still waiting out its delay, plays
 * the chosen explosion with the configured destroy-after-play setting and clears isPlaying. The
 * longest explosion clip sets how long a pooled owner's despawn waits.
 */
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.SoundScripts
{
    public class BulletAudioSourceController : AudioSourceController
    {
        [SerializeField]
        AudioEntry loopClipEntry;
        [SerializeField]
        AudioEntry explosionHitClipEntry;
        [SerializeField]
        AudioEntry explosionOnAirClipEntry;
        [SerializeField]
        AudioEntry explosionOnGroundEntry;

        bool _isPlaying;
        public bool isPlaying
        {
            get { return _isPlaying; }
            private set { _isPlaying = value; }
        }

        /// <summary>
        /// Non-null only while the flight clip is waiting out its delay, since PlayClip returns
        /// null for immediate playback.
        /// </summary>
        Coroutine loopCoroutine;

        private void PlayFinish(SoundContainer audioSourceContainer, AudioEntry audioEntry)
        {
            if (loopCoroutine != null)
            {
                StopCoroutine(loopCoroutine);
                loopCoroutine = null;
            }

            AudioSource source = GetSource(audioSourceContainer, audioEntry.sourceType);

            PlayClip(source, audioEntry, false, destroyAfterPlay);
            isPlaying = false;
        }

        /// <summary>
        /// Which explosion will play isn't fixed, so this waits for the longest one: clips of 0.8,
        /// 1.2 and 0.5 seconds give 1.2.
        /// </summary>
        protected override float FinishClipDuration()
        {
            float hitDuration = EntryClipDuration(explosionHitClipEntry),
                onAirDuration = EntryClipDuration(explosionOnAirClipEntry),
                onGroundDuration = EntryClipDuration(explosionOnGroundEntry);
            return Mathf.Max(hitDuration, onAirDuration, onGroundDuration);
        }

        public override void Play(SoundContainer audioSourceContainer)
        {
            PlayStart(audioSourceContainer);

            PlayLoop(audioSourceContainer);
        }

        /// <summary>
        /// Neither the start nor the flight clip destroys the object; only the explosion clip
        /// passes destroyAfterPlay.
        /// </summary>
        public void PlayStart(SoundContainer audioSourceContainer)
        {
            AudioSource source = GetSource(audioSourceContainer, clipEntry.sourceType);
            PlayClip(source, clipEntry, false, false);
        }

        public void PlayLoop(SoundContainer audioSourceContainer)
        {
            AudioSource source = GetSource(audioSourceContainer, loopClipEntry.sourceType);
            loopCoroutine = PlayClip(source, loopClipEntry, false, false);
            isPlaying = true;
        }

        /// <summary>
        /// No container is passed, so a player source type in this entry resolves to no source,
        /// which the base Play reports.
        /// </summary>
        public void PlayExplosionOnAir()
        {
            PlayFinish(null, explosionOnAirClipEntry);
        }

        public void PlayExplosionHit(SoundContainer audioSourceContainer)
        {
            // The hit sound is skipped when the hit container is the current player's controller.
            if (audioSourceContainer != Share.Room.CurrentPlayerController)
                PlayFinish(audioSourceContainer, explosionHitClipEntry);
            else if (destroyAfterPlay && !isParentPooledObj)
                DestroyImmediate(gameObject); // deleting gameobject, cause audio source can't clear, because activeHierarchy is false
        }

        public void PlayExplosionOnGround()
        {
            PlayFinish(null, explosionOnGroundEntry);
        }
    }
}
