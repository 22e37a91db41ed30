/*
 * At Start, sets the playback speed of the clip named animationName on this object's Animation,
 * and does nothing when no Animation is attached.
 */
using UnityEngine;

namespace UnityClient.Enviroment
{
    public class AnimationSpeedController : MonoBehaviour
    {
        [SerializeField]
        private float animationSpeed = 1;

        [SerializeField]
        private string animationName = "Idle";

        void Start ()
        {
            var anim = GetComponent<Animation>();
            if (anim)
            {
                anim[animationName].speed = animationSpeed;
            }
        }
    }
}
