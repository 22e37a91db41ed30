// Stand-in for UnityEngine.MonoBehaviour and the coroutine/yield instruction types (Coroutine, WaitForSeconds, ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, started, enabledState;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            World.coroutines.Add(c);
            c.Advance();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in World.coroutines.ToArray()) if (c.owner == this && c.root == routine) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (var c in World.coroutines.ToArray()) if (c.owner == this) c.Stop();
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeAt;
        int yieldFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }

        internal void Stop() { done = true; stack.Clear(); World.coroutines.Remove(this); }

        internal bool Ready(World.Phase phase)
        {
            switch (waitFor)
            {
                case WaitForEndOfFrame _: return phase == World.Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == World.Phase.Fixed;
                case WaitForSeconds _: return phase == World.Phase.Update && yieldFrame < Time.frameCount && Time.time + 1e-5f >= resumeAt;
                case Coroutine c: return phase == World.Phase.Update && c.done;
                case AsyncOperation op: return phase == World.Phase.Update && op.isDone;
                default: return phase == World.Phase.Update && yieldFrame < Time.frameCount;
            }
        }

        internal void Advance()
        {
            waitFor = null;
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                waitFor = y;
                yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        public bool isDone => m_Done;
        public float progress => m_Progress;
        /// <summary>
        /// allowSceneActivation is only stored in this stub and nothing reads it, unlike Unity,
        /// where setting it to false holds a scene load at 0.9 progress until it is set back to
        /// true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
        internal void Complete() { m_Progress = 1f; m_Done = true; }
    }
}
