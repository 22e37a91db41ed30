/*
 * Sets two hands from the local clock on start, on enable and every 15 unscaled seconds, so the
 * hands keep updating when time scale is zero.
 */
using System;
using UnityEngine;

namespace Unity.Utils.Animations
{
    public class ClockFaceController: MonoBehaviour
    {
        private const float UpdatePeriod = 15.0f;
        public Transform FirstHand;
        public Transform SecondHand;
        public Vector3 Axis = Vector3.forward;
        private float _elapsed;

        public void Start()
        {
            SetupHands();
        }

        public void OnEnable()
        {
            SetupHands();
        }

        public void Update()
        {
            _elapsed += Time.unscaledDeltaTime;
            if (_elapsed >= UpdatePeriod)
            {
                SetupHands();
                _elapsed = 0;
            }
        }

        private void SetupHands()
        {
            var now = DateTime.Now;
            // FirstHand takes the hour angle, 30 degrees per hour plus 0.5 per minute, so 3:30
            // gives 105; SecondHand takes 6 degrees per minute.
            FirstHand.localRotation = Quaternion.AngleAxis(now.Hour%12*30.0f + now.Minute*0.5f, Axis);
            SecondHand.localRotation = Quaternion.AngleAxis(now.Minute*6.0f, Axis);
        }
    }
}
