/*
 * Drives a crank linkage: Wheel turns continuously while a point on a circle around it moves in
 * the local Y–Z plane. Plunger and Forcer are aimed from Forcer's position at that point, with
 * Plunger kept PlungerLength back from it. All three are read in local space, so they need one
 * shared parent frame.
 */
using UnityEngine;

namespace Unity.Utils.Animations
{
    public class SteamPlungerController : MonoBehaviour, IExtraSpeedRotateBehaviour, IRotateBehaviour
    {
        public Transform Wheel;
        public Transform Plunger;
        public Transform Forcer;
        public float SpeedRpm = 1.0f;
        public float ExtraSpeedRpm = 2.4f;
        public float PlungerLength;

        private float _rotateSpeed;
        private Vector3 _anchorPoint;
        private float _radius;
        private float _angle;

        public void Awake()
        {
            _rotateSpeed = SpeedRpm;
        }

        public void Start()
        {
            // The point starts at Plunger's tip, PlungerLength along its forward axis. Its
            // distance from Wheel becomes the radius, and its X stays fixed afterwards.
            _anchorPoint = Plunger.localRotation * Vector3.forward * PlungerLength + Plunger.localPosition;
            _radius = (_anchorPoint - Wheel.localPosition).magnitude;
            _angle = Random.Range(-Mathf.PI, Mathf.PI);
        }

        public void Update()
        {
            // Speed times 60 gives degrees per second, so SpeedRpm 1 turns 60 degrees per second,
            // converted to radians here.
            var deltaAngle = Time.deltaTime * _rotateSpeed * 60 * Mathf.Deg2Rad;
            _angle += deltaAngle;

            var cos = Mathf.Cos(_angle);
            var sin = Mathf.Sin(_angle);
            // Atan2 of sin and cos folds the growing angle back into the range -180 to 180
            // degrees.
            Wheel.localRotation = Quaternion.AngleAxis(Mathf.Rad2Deg * Mathf.Atan2(sin, cos), Vector3.left);
                
            _anchorPoint.z = Wheel.localPosition.z + _radius*cos;
            _anchorPoint.y = Wheel.localPosition.y + _radius * sin;
            var dir = _anchorPoint - Forcer.localPosition;
            Plunger.localRotation = Forcer.localRotation = Quaternion.LookRotation(dir);
            Plunger.localPosition = _anchorPoint - Vector3.Normalize(dir)*PlungerLength;
        }

        public bool ExtraSpeed
        {
            get { return _rotateSpeed.Equals(ExtraSpeedRpm); }
            set { _rotateSpeed = value ? ExtraSpeedRpm : SpeedRpm; }
        }

        bool IRotateBehaviour.enabled { get { return enabled; } set { enabled = value; } }
    }
}
