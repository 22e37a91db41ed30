/*
 * Spins its own transform about Axis, after a random start angle, at a rate driven by how fast the
 * object is moving.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Unity.Utils.Animations
{
    public class RotateBySpeed : MonoBehaviour, IRotateBehaviour
    {
        public Vector3 Axis = Vector3.up;
        public float SpeedRpmMin;
        public float SpeedRpmMax = 15;
        public float MaxMoveSpeed = 1;
        private Transform _selfTarget;
        private float _deltaAngle;
        private Vector3 _lastPosition;
        private float _lastSpeed;
        private bool _inited;

        public void Start()
        {
            _selfTarget = transform;
            _selfTarget.Rotate(Axis, Random.value*360);
        }

        public void Update()
        {
            var pos = _selfTarget.position;
            // The first frame only records the position, so no jump is measured from a zero last
            // position.
            if (!_inited)
            {
                _inited = true;
                _lastPosition = pos;
                return;
            }
            var deltaTime = Time.deltaTime;
            var dist = Vector3.Distance(pos, _lastPosition);
            var speed = dist/deltaTime;
            _lastPosition = pos;
            // Smoothed speed moves toward the measured speed by at most three MaxMoveSpeed per
            // second. Lerp clamps, so at or above MaxMoveSpeed the rate is SpeedRpmMax. With min 0
            // and max 15, half of MaxMoveSpeed gives 7.5, turning 450 degrees per second.
            _lastSpeed = Mathf.MoveTowards(_lastSpeed, speed,  MaxMoveSpeed * deltaTime * 3);
            var speedRpm = Mathf.Lerp(SpeedRpmMin, SpeedRpmMax, _lastSpeed/MaxMoveSpeed);
            _deltaAngle += speedRpm*deltaTime* 60;

            if (Math.Abs(_deltaAngle) > 0.1)
            {
                _selfTarget.Rotate(Axis, _deltaAngle);
                _deltaAngle = 0;
            }

        }

        bool IRotateBehaviour.enabled { get { return enabled; } set { enabled = value; } }
    }
}
