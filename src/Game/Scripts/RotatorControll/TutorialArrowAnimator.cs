/*
 * Sets TargetTransform's anchored Y from Curve sampled at real time since startup, ignoring time
 * scale; anchored X stays zero.
 */
using UnityEngine;

namespace Unity.Utils.Animations
{
    public class TutorialArrowAnimator : MonoBehaviour
    {
        public AnimationCurve Curve;
        public RectTransform TargetTransform;
        private Vector2 _position;

        public void Update()
        {
            _position.y = Curve.Evaluate(Time.realtimeSinceStartup);
            TargetTransform.anchoredPosition = _position;
        }
    }
}
