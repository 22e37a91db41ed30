/*
 * Each frame copies the followed transform's position, and its rotation unless DontRotate is set.
 * When constantYPos is set, y is replaced by yPos. Until SetFollowTransform supplies a target,
 * every Update logs an error.
 */
using UnityEngine;

namespace UnityClient
{
    class FollowPlayer : MonoBehaviour
    {
        [SerializeField]
        public bool DontRotate = false;

        /// <summary>
        /// Set only through SetFollowTransform; a destroyed target counts as missing through
        /// Unity's null check.
        /// </summary>
        private Transform followTransform;

        public bool constantYPos = false;

        public float yPos = 0;

        public void SetFollowTransform(Transform t)
        {
            followTransform = t;
        }

        void Update()
        {
            if (!DontRotate && followTransform)
            {
                transform.rotation = followTransform.rotation;    
            }
            if (followTransform)
            {
                Vector3 pos = followTransform.position;
                if (constantYPos)
                {
                    pos.Set(pos.x, yPos, pos.z);
                }
                transform.position = pos;
            }
            else
            {
                Debug.LogError("followed transform not set");
            }
        }
    }
}
