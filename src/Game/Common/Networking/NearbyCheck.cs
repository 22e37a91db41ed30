/*
 * Throttles events in time and space. An event is refused if any accepted event happened less than
 * GlobalPause seconds ago, or if one within LocalDistance happened less than LocalPause seconds
 * ago. Accepted events are remembered for the local check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Unity.GameEngine
{
    public class NearbyCheck
    {
        private struct EventTime
        {
            public Vector3 Position;
            public float Time;
        }

        private readonly List<EventTime> _events;
        private float _lastTime;

        public NearbyCheck(float localDistance, float localPause, float globalPause)
        {
            LocalDistance = localDistance;
            LocalPause = localPause;
            GlobalPause = globalPause;
            _events = new List<EventTime>();
        }

        public float LocalDistance { get; private set; }
        public float LocalPause { get; private set; }
        public float GlobalPause { get; private set; }

        public bool CanPlayEvent(Vector3 position)
        {
            var time = Time.realtimeSinceStartup;
            if (time - _lastTime < GlobalPause)
                return false;

            var minTime = time - LocalPause;
            var count = _events.Count;
            var sqr = LocalDistance * LocalDistance;
            // Walking backwards lets RemoveAt drop expired entries without skipping any. Returning
            // early on a nearby hit leaves older entries for a later call to prune.
            while (--count >= 0)
            {
                if (_events[count].Time < minTime)
                {
                    _events.RemoveAt(count);
                    continue;
                }

                if ((_events[count].Position - position).sqrMagnitude <= sqr)
                    return false;
            }

            _lastTime = time;
            _events.Add(new EventTime { Time = time, Position = position });
            return true;
        }
    }
}
