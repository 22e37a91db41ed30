/*
 * Places a camera Distance away from Center, raised by elevation Angle and turned by Rotation
 * about the vertical axis, both in radians, and aims it at Center.
 */
using UnityEngine;

namespace Unity.GameEngine
{
    public struct LookAtPlaneCameraSource
    {
        public Vector3 Center;
        public float Angle, Distance, Rotation;

        public void Setup(Camera camera)
        {
            var x = new Vector3();

            float dist = Distance * Mathf.Cos(Angle);
            x.x = -dist * Mathf.Cos(Rotation);
            x.y = -Distance * Mathf.Sin(Angle);
            x.z = -dist * Mathf.Sin(Rotation);

            camera.transform.rotation = Quaternion.LookRotation(x);
            camera.transform.position = Center - x;
        }
    }
}
