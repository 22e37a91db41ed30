/*
 * Turns analytics calls into log lines. Both event methods reduce the event to a name string and
 * pass it to Send, which checks the DevelopManager switch before building any text, so nothing is
 * formatted while the switch is off.
 */
using System.Collections.Generic;
using System.Text;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.Network
{
    /// <summary>Sends the game's analytics events. No Flurry agent is linked into this build: an event goes to the log, while DevelopManager allows Flurry.</summary>
    internal static class FlurryStatManager
    {
        public static void InitSession(string appVersion, string userId)
        {
            if (DevelopManager.FlurryEnabled) {
                Debug.LogFormat("flurry session: version {0}, user {1}", appVersion, userId);
            }
        }

        public static void LogEvent(FlurryEventName eventName, Dictionary<FlurryParameterType, string> parameters)
        {
            Send(eventName.ToString(), parameters);
        }

        /// <summary>
        /// The number is folded into the event name by FlurryUtils rather than sent as a parameter.
        /// </summary>
        public static void LogNumericEvent(FlurryEventName eventName, int num, Dictionary<FlurryParameterType, string> parameters)
        {
            Send(FlurryUtils.NumericEventName(eventName, num), parameters);
        }

        private static void Send(string eventName, Dictionary<FlurryParameterType, string> parameters)
        {
            if (!DevelopManager.FlurryEnabled) {
                return;
            }
            var text = new StringBuilder();
            // A null dictionary logs only the name. Each pair appends " key=value" with a leading
            // space, in the dictionary's enumeration order.
            if (parameters != null) {
                foreach (var pair in parameters) {
                    text.AppendFormat(" {0}={1}", pair.Key, pair.Value);
                }
            }
            Debug.LogFormat("flurry event: {0}{1}", eventName, text);
        }
    }
}
