// Stand-in for Unity's animation types: AnimationCurve and Gradient evaluate for real; Animation and Animator hold
// their states and parameters and move nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    [Serializable]
    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys;
        public AnimationCurve(params Keyframe[] keys) { m_Keys = keys.OrderBy(k => k.time).ToArray(); }
        public AnimationCurve() : this(new Keyframe[0]) { }
        public Keyframe[] keys { get => (Keyframe[])m_Keys.Clone(); set => m_Keys = value.OrderBy(k => k.time).ToArray(); }
        public Keyframe this[int index] => m_Keys[index];
        public int length => m_Keys.Length;
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float t = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, t), new Keyframe(timeEnd, valueEnd, t, 0f));
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (m_Keys.Length == 1) return m_Keys[0].value;
            float start = m_Keys[0].time, end = m_Keys[m_Keys.Length - 1].time;
            if (time <= start) return m_Keys[0].value;
            if (time >= end) return m_Keys[m_Keys.Length - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            var a = m_Keys[i - 1]; var b = m_Keys[i];
            float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_Color = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_Alpha = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Keys can't be set in this stub, unlike Unity's Gradient with SetKeys, so every call
        /// returns opaque white.
        /// </summary>
        public Color Evaluate(float time)
        {
            var c = Pick(m_Color.Select(k => (k.time, (Vector4)k.color)).ToArray(), time);
            var a = Pick(m_Alpha.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), time);
            return new Color(c.x, c.y, c.z, a.x);
        }

        Vector4 Pick((float time, Vector4 v)[] keys, float time)
        {
            if (keys.Length == 0) return Vector4.one;
            if (time <= keys[0].time) return keys[0].v;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time)
                {
                    float span = keys[i].time - keys[i - 1].time;
                    return Vector4.Lerp(keys[i - 1].v, keys[i].v, span <= 0f ? 1f : (time - keys[i - 1].time) / span);
                }
            return keys[keys.Length - 1].v;
        }
    }

    public sealed class AnimationState
    {
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
    }

    // Holds a state per animation name that the code asks for; plays nothing.
    public sealed class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public AnimationState this[string name]
        {
            get
            {
                // Unity returns null for a name that has no clip, whereas this stub creates a
                // state for any name.
                if (!states.TryGetValue(name, out var s)) states[name] = s = new AnimationState { name = name };
                return s;
            }
        }
        public bool isPlaying => states.Values.Any(s => s.enabled);
        public bool Play() => Play("");
        /// <summary>
        /// This always returns true and the state stays enabled until Stop or another Play, unlike
        /// Unity, which returns false when there is no such clip and ends a clip that does not
        /// loop.
        /// </summary>
        public bool Play(string animation)
        {
            foreach (var o in states.Values) o.enabled = false;
            this[animation].enabled = true;
            return true;
        }
        public void Stop() { foreach (var s in states.Values) s.enabled = false; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public bool fireEvents { get; set; } = true;
        /// <summary>
        /// The value is only stored here, since no state machine reads it, unlike Unity's Animator.
        /// </summary>
        public void SetBool(string name, bool value) => parameters[name] = value;
    }
}
