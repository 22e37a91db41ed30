/*
 * Moves one local coordinate of Target, its own transform by default, between MinPos and MaxPos
 * along a sine wave of SpeedRpm cycles per minute. The other two coordinates are left as they are.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Unity.Utils.Animations
{
    public class TranslateWiggle : MonoBehaviour
    {
        public enum TranslateAxis
        {
            X, Y, Z
        }
        public TranslateAxis Axis = TranslateAxis.Y;
        public float MinPos = -1;
        public float MaxPos = 1;
        public float SpeedRpm = 4;
        public Transform Target;
        public bool RandomStartPos = true;
        private float _deltaAngleRad;
        private const float PI2 = Mathf.PI * 2;

        public void Start()
        {
            if (Target == null)
                Target = transform;            
            if (RandomStartPos)
            {
                _deltaAngleRad = Random.value * PI2;
            }
            // Placing the target in Start avoids one frame at the old position.
            UpdatePos();
        }

        public void Update()
        {
            _deltaAngleRad += Time.deltaTime * SpeedRpm * PI2 / 60;
            while (_deltaAngleRad >= PI2)
                _deltaAngleRad -= PI2;
            while (_deltaAngleRad <= -PI2)
                _deltaAngleRad += PI2;
            UpdatePos();
        }

        private void UpdatePos()
        {
            var pos = Target.localPosition;
            // Sine -1 maps to MinPos and 1 to MaxPos; with -1 and 1 at phase 0 the value is 0.
            var value = MinPos + (((Mathf.Sin(_deltaAngleRad) + 1) * (MaxPos - MinPos)) / 2);
            switch (Axis)
            {
                case TranslateAxis.X:
                    pos.x = value;
                    break;
                case TranslateAxis.Y:
                    pos.y = value;
                    break;
                case TranslateAxis.Z:
                    pos.z = value;
                    break;
                default:
                    // Reached only for an enum value outside X, Y and Z.
                    throw new ArgumentOutOfRangeException();
            }
            Target.localPosition = pos;
        }
    }
}
