/*
 * Destroys its GameObject TimeToBeAlive seconds after StartCount first becomes true. The clock
 * starts on the first LateUpdate that sees the flag; clearing the flag later pauses the check but
 * does not restart the clock.
 */
using UnityEngine;

namespace UnityClient.Weapons
{
    /// <summary>
    /// Removes trail after specified period of time
    /// </summary>
    public class PulemetTrailAfterDeathScript : MonoBehaviour
    {
        private float TimerAliveStarter;
        private bool TimerStarted;
        public bool StartCount;
        public float TimeToBeAlive = 2.0f;

        void LateUpdate()
        {
            if (StartCount)
            {
                if (!TimerStarted)
                {
                    TimerAliveStarter = Time.time;
                    TimerStarted = true;
                }
                if (Time.time - TimerAliveStarter >= TimeToBeAlive)
                    Object.Destroy(transform.gameObject);
            }
        }
    }
}
