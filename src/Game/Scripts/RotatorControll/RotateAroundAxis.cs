/*
 * Spins Targets, or its own transform when Targets is empty, about Axis in local space, optionally
 * from a random start angle and ignoring time scale. The speed switches between SpeedRpm and
 * ExtraSpeedRpm through ExtraSpeed. Small per-frame angles are accumulated and applied only once
 * they pass a threshold.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Unity.Utils.Animations
{
    public class RotateAroundAxis : MonoBehaviour, IExtraSpeedRotateBehaviour, IRotateBehaviour
    {
        public Transform[] Targets;
        public Vector3 Axis = Vector3.up;
        public float SpeedRpm = 10;
        public float ExtraSpeedRpm = 20;
        public bool RandomStartAngle = true;
        public bool IgnoreTimeScale;
        private Transform _selfTarget;
        private float _deltaAngle;
        private float _speed;

        public bool ExtraSpeed
        {
            // This is an exact float comparison, so when both speeds are equal it reads true at
            // normal speed too.
            get { return _speed.Equals(ExtraSpeedRpm); }
            set { _speed = value ? ExtraSpeedRpm : SpeedRpm; }
        }

        public void Awake()
        {
            // Initializing in Awake means an ExtraSpeed value set by other components any time
            // after Awake is kept.
            _speed = SpeedRpm;
        }

        public void Start()
        {
            if (Targets == null || Targets.Length == 0)
                _selfTarget = transform;
            if (RandomStartAngle)
            {
                if (_selfTarget != null)
                {
                    _selfTarget.Rotate(Axis, Random.value * 360);
                }
                else
                {
                    foreach (var target in Targets)
                    {
                        target.Rotate(Axis, Random.value*360);
                    }
                }
            }
        }

        public void Update()
        {
            // Degrees per second are speed times 60, so SpeedRpm 10 turns 600 degrees per second.
            _deltaAngle += (IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime) * _speed * 60;

            if (Math.Abs(_deltaAngle) > 0.02)
            {
                if (_selfTarget != null)
                {
                    _selfTarget.Rotate(Axis, _deltaAngle);
                } else
                {
                    foreach (var target in Targets)
                    {
                        target.Rotate(Axis, _deltaAngle);
                    }
                }
                _deltaAngle = 0;
            }

        }

        bool IRotateBehaviour.enabled { get { return enabled; } set { enabled = value; } }
    }
}
