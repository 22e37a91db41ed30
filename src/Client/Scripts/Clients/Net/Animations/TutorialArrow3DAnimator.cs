/*
 * Sets TargetTransform's local Y from Curve sampled at real time since startup, ignoring time
 * scale; local X and Z stay zero.
 */
using UnityEngine;

namespace Unity.Utils.Animations
{
    public class TutorialArrow3DAnimator : MonoBehaviour
    {
        public AnimationCurve Curve;
        public Transform TargetTransform;
        private Vector3 _position;

        public void Update()
        {
            _position.y = Curve.Evaluate(Time.realtimeSinceStartup);
            TargetTransform.localPosition = _position;
        }
    }
}
