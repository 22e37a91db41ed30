/*
 * Turns the object each frame by RotationSpeeds, in degrees per second per axis, times
 * SpeedsMultiplier, in the chosen space.
 */
using UnityEngine;

namespace UnityClient.Effects.Simple
{
    public class Rotater : MonoBehaviour 
    {
        public Vector3 RotationSpeeds = new Vector3(0.0f, 1.0f, 0.0f);
        public Space RotateInSpace = Space.Self;
        public float SpeedsMultiplier = 1.0f;

        void Update ()
        {
            transform.Rotate(RotationSpeeds * SpeedsMultiplier * Time.deltaTime, RotateInSpace);
        }
    }
}
