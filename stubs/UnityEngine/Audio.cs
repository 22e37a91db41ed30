// Stand-in for Unity's audio: AudioSource/AudioClip/AudioListener hold their values and play nothing; a source
// counts as playing for its clip's length (a blank clip has length 0) or while it loops.
using System;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
    }

    public sealed class AudioSource : Behaviour
    {
        bool playing;
        double startTime;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying => playing && (loop || (clip != null && Time.m_Unscaled - startTime < clip.length));
        public void Play() { playing = true; startTime = Time.m_Unscaled; }
        public void Play(ulong delay) => Play();
        public void Stop() { playing = false; }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
