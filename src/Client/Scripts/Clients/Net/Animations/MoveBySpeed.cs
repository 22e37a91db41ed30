/*
 * Moves the object each frame along the normalized WorldDirection at Speed world units per second,
 * whatever the direction's length.
 */
using UnityEngine;

namespace Unity.Utils.Animations
{
    public class MoveBySpeed : MonoBehaviour
    {
        public float Speed = 1.0f;
        public Vector3 WorldDirection = Vector3.forward;

        public void Update()
        {
            transform.position += WorldDirection.normalized * (Time.deltaTime * Speed);
        }
    }
}
