// Stand-in for Unity's particle systems: ParticleSystem holds its settings and play state and emits nothing.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool playing;
        double startTime;
        internal bool emissionEnabled = true;
        internal MinMaxCurve emissionRate = new MinMaxCurve(10f);
        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        /// <summary>
        /// Always 0 in this stub, because nothing is emitted; Unity returns the number of live
        /// particles.
        /// </summary>
        public int particleCount => 0;
        public float time { get => playing ? (float)(Time.m_Time - startTime) : 0f; set => startTime = Time.m_Time - value; }
        public bool isPlaying => playing && (loop || Time.m_Time - startTime < duration + startLifetime);
        public bool isStopped => !playing;
        public EmissionModule emission => new EmissionModule(this);

        ParticleSystem[] Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Tree(withChildren)) { p.playing = true; p.startTime = Time.m_Time; } }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Tree(withChildren)) p.playing = false; }
        /// <summary>
        /// Does nothing here, unlike Unity, where Clear removes the system's particles and, by
        /// default, those of its children.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }

        public struct MinMaxCurve
        {
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public ParticleSystemCurveMode mode { get; set; }
            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; constantMax = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rate { get => ps.emissionRate; set => ps.emissionRate = value; }
        }
    }

    public enum ParticleSystemCurveMode { Constant }
}
