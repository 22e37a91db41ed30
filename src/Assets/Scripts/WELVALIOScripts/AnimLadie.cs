/*
 * Runs a looping timed sequence on its own transform: pause, rotate out to MaxAngle about Axis,
 * wait while AnimLavaFall plays, then rotate back. Update measures the time since _startStateTime
 * for the current state. NextState resets that clock, advances _state through NextLoop, and either
 * starts the particles or jitters the next pause.
 */
using Common.Nexus;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Unity.Utils.Animations
{
    public class AnimLadie : MonoBehaviour
    {
        public Vector3 Axis = Vector3.up;
        public float MaxAngle = 55;
        public float RotateTime = 1.0f;
        public float PauseBetweenAnimation = 4.0f;
        public ParticleSystem AnimLavaFall;
        private Transform _target;
        private Vector3 _startAngle;

        private enum States
        {
            Pause, RotateForward, Anim, RotateBack
        }
        private States _state;

        private float _startStateTime;

        public void Start()
        {
            _target = transform;
            _startAngle = _target.localEulerAngles;
            // Starting the clock up to one pause ahead makes the first pause last one to two
            // pauses, e.g. 4 to 8 seconds, so instances start out of step.
            _startStateTime = Time.time + PauseBetweenAnimation * Random.value;
            _state = States.Pause;
        }

        public void Update()
        {
            switch (_state)
            {
                case States.Pause:
                    if (Time.time - _startStateTime >= PauseBetweenAnimation)
                    {
                        NextState();
                    }
                    break;
                case States.RotateForward:
                    float percent = (Time.time - _startStateTime)/RotateTime;
                    if (percent >= 1)
                    {
                        // Clamping before NextState lets Rotate still apply the exact end pose;
                        // percent is shared with RotateBack because switch sections share one
                        // scope.
                        percent = 1;
                        NextState();
                    }
                    Rotate(percent);
                    break;
                case States.Anim:
                    if (AnimLavaFall == null || !AnimLavaFall.isPlaying)
                    {
                        NextState();
                    }
                    break;
                case States.RotateBack:
                    percent = (Time.time - _startStateTime) / RotateTime;
                    if (percent >= 1)
                    {
                        percent = 1;
                        NextState();
                    }
                    Rotate(1 - percent);
                    break;
            }
        }

        private void Rotate(float percent)
        {
            // Angles are set from the saved start, not added, so no error builds up: MaxAngle 55
            // at percent 0.5 gives the start angle plus 27.5 degrees.
            _target.localEulerAngles = _startAngle + Axis * (MaxAngle * percent);
        }

        private void NextState()
        {
            _startStateTime = Time.time;
            _state = _state.NextLoop();
            switch (_state)
            {
                case States.Pause:
                    // Later pauses vary by half a pause either way, so 4 seconds becomes anything
                    // from 2 to 6.
                    _startStateTime += PauseBetweenAnimation * (Random.value - 0.5f);
                    break;
                case States.Anim:
                    if (AnimLavaFall != null)
                    {
                        AnimLavaFall.Clear();
                        AnimLavaFall.Play();
                    }
                    break;
            }
        }
    }
}
