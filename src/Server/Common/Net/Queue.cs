/*
 * Each call makes a one-shot timer and keeps it in a static set until it fires, because an
 * unreferenced Timer can be collected before then.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Common.Nexus
{
    /// <summary>Runs a callback once on a pool thread after a delay (the connector's retry timer).</summary>
    public static class Queue
    {
        private static readonly HashSet<Timer> Pending = new HashSet<Timer>();

        public static void Delay(Action<object> callback, object state, int milliseconds)
        {
            Timer timer = null;
            lock(Pending)
            {
                // The timer is created stopped and started only after Add, so its callback cannot
                // run before it is in the set; a negative delay becomes 0.
                timer = new Timer(_ =>
                {
                    lock(Pending)
                    {
                        Pending.Remove(timer);
                    }
                    timer.Dispose();
                    callback(state);
                }, null, Timeout.Infinite, Timeout.Infinite);
                Pending.Add(timer);
                timer.Change(Math.Max(0, milliseconds), Timeout.Infinite);
            }
        }
    }
}
