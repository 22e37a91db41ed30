/*
 * Keeps one instance as a static singleton that other code can attach to a parent transform, with
 * a local offset and rotation, or detach again.
 */
using UnityEngine;

namespace UnityClient.SoundScripts
{
    class AudioListenerController : MonoBehaviour
    {
        public static AudioListenerController instance { get; private set; }

        /// <summary>
        /// A second instance destroys its whole GameObject at once and returns, leaving the first
        /// one as instance.
        /// </summary>
        void Awake()
        {
            if (instance != null)
            {
                Debug.LogError("audio listener controller already exist, destroy this");
                DestroyImmediate(this.gameObject);
                return;
            }
            instance = this;
        }

        /// <summary>
        /// Clears the static only when the live instance goes away, so destroying a duplicate does
        /// not reset it.
        /// </summary>
        void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }

        public void OnParentDestroy()
        {
            // Detaching keeps this object from being destroyed together with its parent.
            transform.parent = null;
        }

        public void SetParent(Transform parent, Vector3 offset, Quaternion rotation)
        {
            transform.parent = parent;
            transform.localPosition = offset;
            transform.localRotation = rotation;
        }

        public void SetParent(Transform parent)
        {
            this.SetParent(parent, Vector3.zero, Quaternion.identity);
        }
    }
}
