/*
 * Destroys its own GameObject in Awake, so it is gone by the end of its first frame.
 */
using UnityEngine;

namespace Unity.Utils
{
    public class DisableOnStart : MonoBehaviour
    {
        public void Awake()
        {
            Destroy(gameObject);
        }
    }
}
