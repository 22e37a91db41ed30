/*
 * Moves MoveBody back and forth along the BezierSpline's cubic segments at Speed units per second,
 * pausing at each end. Points hold 3k+1 entries and segment i uses points i to i+3, so
 * neighbouring segments share an end point. After each leg DoneAnimation reverses the array, so
 * the next leg is the same forward walk from index 0.
 */
using WELVALIO.Scripts;
using UnityEngine;

namespace Unity.Utils.Animations
{
    [RequireComponent(typeof(BezierSpline))]
    public class AnimSpline : MonoBehaviour
    {
        public float Speed = 10f;
        public Transform MoveBody;
        public bool RotateForward = true;
        public float PauseBegin;
        public float PauseEnd;
        private Vector3[] _points;
        private int _index;
        private float _percentInCurrentCurve;
        private bool _moveBackward;
        private Transform _transform;
        private float _pauseTime;

        public void Start()
        {
            _transform = transform;
            _index = 0;
            _percentInCurrentCurve = 0;
            _points = GetComponentInChildren<BezierSpline>().Points;
            // The first start is delayed by a random fraction of PauseBegin.
            _pauseTime = Time.time + PauseBegin*Random.value;
        }

        public void Update()
        {
            if (Time.time < _pauseTime) return;

            var deltaTime = Time.deltaTime;
            if (deltaTime <= 0) return;
            bool doneAnim = false;
            float dist = Speed*deltaTime;
            // Each pass either lands inside the current segment or, at its end, subtracts the
            // straight-line distance left in it and moves on. One frame can therefore cross
            // several segments.
            while (dist > 0)
            {
                var time = Bezier.GetTimeByDistance(_points[_index], _points[_index + 1], _points[_index + 2], _points[_index + 3], _percentInCurrentCurve, dist);
                if (time >= 1)
                {
                    // With 7 points, index 0 advances to 3, and at index 3 the last segment ends
                    // the leg.
                    if (_index < _points.Length - 4)
                    {
                        dist -= (Bezier.GetPoint(_points[_index], _points[_index + 1], _points[_index + 2], _points[_index + 3], 1) -
                                Bezier.GetPoint(_points[_index], _points[_index + 1], _points[_index + 2], _points[_index + 3], _percentInCurrentCurve)).magnitude;
                        _index += 3;
                        _percentInCurrentCurve = 0;
                    } else
                    {
                        _percentInCurrentCurve = 1;
                        doneAnim = true;
                        break;
                    }
                }
                else
                {
                    _percentInCurrentCurve = time;
                    break;
                }
            }
            var oldPos = MoveBody.position;
            var localPos = Bezier.GetPoint(_points[_index], _points[_index + 1], _points[_index + 2], _points[_index + 3], _percentInCurrentCurve);
            // Points are in the spline object's local space.
            MoveBody.position = _transform.TransformPoint(localPos);
            if (RotateForward)
            {
                var direction = MoveBody.position - oldPos;
                if (direction.sqrMagnitude > 0)
                    MoveBody.rotation = Quaternion.LookRotation(_moveBackward ? -direction : direction);
            }
            if (doneAnim)
                DoneAnimation();
        }

        void DoneAnimation()
        {
            // Finishing the outbound leg uses PauseEnd and the return leg uses PauseBegin, each
            // scaled by 0.5 to 1.5.
            _pauseTime = Time.time + (_moveBackward ? PauseBegin : PauseEnd)*(Random.value + 0.5f);
            _moveBackward = !_moveBackward;
            _index = 0;
            _percentInCurrentCurve = 0;
            System.Array.Reverse(_points);
        }
    }
}
