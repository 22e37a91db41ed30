/*
 * Swings Targets, or its own transform when none are given, about Axis by a sine of MaxAngle
 * around the local angles saved in Start. TargetsInverse swing the opposite way. The phase
 * advances SpeedRpm full cycles per minute and may start at a random point.
 */
using UnityEngine;

namespace Unity.Utils.Animations
{
    public class RotateWiggle : MonoBehaviour
    {
        public Vector3 Axis = Vector3.up;
        public float MaxAngle = 15;
        public float SpeedRpm = 4;
        public Transform[] Targets;
        public Transform[] TargetsInverse;
        public bool RandomStartAngle = true;
        private Vector3[] _startAngle;
        private Vector3[] _startAngleInverse;
        private float _deltaAngleRad;
        private const float Pi2 = Mathf.PI*2;

        public void Start()
        {
            if (Targets == null || Targets.Length == 0)
                Targets = new[] { transform };
            var count = Targets.Length;
            _startAngle = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                _startAngle[i] = Targets[i].localEulerAngles;
            }
            if (TargetsInverse != null && (count = TargetsInverse.Length) > 0)
            {
                _startAngleInverse = new Vector3[count];
                for (int i = 0; i < count; i++)
                {
                    _startAngleInverse[i] = TargetsInverse[i].localEulerAngles;
                }
            }
            if (RandomStartAngle)
            {
                // A random phase keeps several wigglers from moving in step.
                _deltaAngleRad = Random.value*Pi2;
            }
        }

        public void Update()
        {
            _deltaAngleRad += Time.deltaTime * SpeedRpm * Pi2 / 60;
            // Wrapping keeps the phase within one turn; a single step is enough while a frame adds
            // less than a full cycle.
            if (_deltaAngleRad >= Pi2)
                _deltaAngleRad -= Pi2;
            else if (_deltaAngleRad <= -Pi2)
                _deltaAngleRad += Pi2;

            // MaxAngle 15 at a quarter cycle adds 15 degrees, and SpeedRpm 4 makes one cycle every
            // 15 seconds. Angles are set, not added, so other changes to them are overwritten.
            var deltaAngle = Axis * (Mathf.Sin(_deltaAngleRad) * MaxAngle);
            var count = Targets.Length;
            for (int i = 0; i < count; i++)
            {
                Targets[i].localEulerAngles = _startAngle[i] + deltaAngle;
            }

            if (_startAngleInverse != null)
            {
                count = TargetsInverse.Length;
                for (int i = 0; i < count; i++)
                {
                    TargetsInverse[i].localEulerAngles = _startAngleInverse[i] - deltaAngle;
                }
            }
        }
    }
}
