/*
 * Plays its configured entry looping, on a source picked without any player container, so player
 * source types resolve to none.
 */
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.SoundScripts
{
    class MusicSourceController : AudioSourceController
    {
        public override void Play(SoundContainer audioSourceContainer = null)
        {
            AudioSource source = GetSource(null, clipEntry.sourceType);

            PlayClip(source, clipEntry, true, destroyAfterPlay);
        }
    }
}
