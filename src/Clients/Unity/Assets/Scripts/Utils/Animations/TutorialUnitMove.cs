/*
 * Slides its transform each frame along LocalDirection in local space at Speed units per second,
 * and snaps it back to the local origin whenever the component is disabled.
 */
using UnityEngine;

namespace Unity.Utils.Animations
{
    public class TutorialUnitMove : MonoBehaviour
    {
        public float Speed = 1.5f;
        public Vector3 LocalDirection = Vector3.forward;

        public void Update()
        {
            transform.localPosition += LocalDirection.normalized*(Time.deltaTime*Speed);
        }

        public void OnDisable()
        {
            transform.localPosition = Vector3.zero;
        }
    }
}
