/*
 * Returns the seconds elapsed since a UTC start time, plus an optional extra amount.
 */
using UnityEngine;

namespace UnityClient.Weapons
{
    public static class AccelerateUtils
    {
        public static float Calc(System.DateTime realStartTime, float extra = 0f)
        {
            System.DateTime now = System.DateTime.UtcNow;
            // A start time in the future yields 0. It is logged only when it is at least 20.5 s
            // ahead and the game scene is initialized.
            if (realStartTime > now) {
                if ((realStartTime - now).TotalSeconds >= 20.5 && Share.GameScene.Inited) {
                    Debug.LogFormat("received bullet start time is in future!, received time: {0}, current time: {1}", realStartTime, System.DateTime.UtcNow);
                }
                return 0;
            }
            return (float)((now - realStartTime).TotalSeconds + extra);
        }
    }
}
