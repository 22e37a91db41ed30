/*
 * Base for objects that burst near enemies. Each physics step, nearby enemy colliders are compared
 * against a burst distance defined by the subclass, and PlayBurst is called when the closest enemy
 * seen is within that distance and no longer getting closer.
 */
using UnityClient.Configs;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Weapons
{
    public abstract class AutoburstableObj : MonoBehaviour
    {
        protected abstract void PlayBurst();
        protected abstract Vector3 GetTargetPosition();
        protected abstract float BurstDist();

        /// <summary>
        /// Starts at MaxValue and is never reset here, so no burst can happen until an enemy has
        /// been seen.
        /// </summary>
        private float lastDist = float.MaxValue;

        protected virtual void FixedUpdate()
        {
            if (CheckBurstConditions()) {
                PlayBurst();
            }
        }

        protected virtual bool CheckBurstConditions()
        {
            // Searches a sphere of 0.75 × BurstDist on the layer mask, skipping non-enemies,
            // colliders on the excluded layer and objects the subclass ignores.
            var cs = Physics.OverlapSphere(transform.position, BurstDist() * 0.75f, 376832);
            foreach (var c in cs) {
                if (TeamUtils.IsEnemyForPlayer(c.Team()) && c.gameObject.layer != LayersMasks.GetLayerNum(1048576) && !IsIgnoringObj(c.transform.root.gameObject)) {
                    float dist = Vector3.Distance(transform.position, c.transform.position);
                    // A new closest distance returns false at once, leaving the remaining
                    // colliders unchecked this step. For example, with BurstDist 10, distances of
                    // 6 then 6.5 burst on the second step.
                    if (dist < lastDist) {
                        lastDist = dist;
                        return false;
                    }
                }
            }
            return lastDist < BurstDist();
        }

        protected virtual bool IsIgnoringObj(GameObject obj)
        {
            return false;
        }
    }
}
