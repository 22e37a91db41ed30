/*
 * Turns the object to face the main camera with LookAt whenever the camera's position changes.
 * With SaveChildsOrientation, each child is put back to the world rotation it had when the camera
 * was first found.
 */
using UnityEngine;

namespace Unity.Utils.Animations
{
    public class RotateToCamera : MonoBehaviour
    {
        public bool SaveChildsOrientation;
        private Transform _cameraTransform;
        private Transform _transform;
        private Quaternion[] _childsRotation;
        private Vector3 _lastCamPos;

        public void Start()
        {
            _transform = transform;
        }

        public void OnEnable()
        {
            // On the first enable Start has not run and _transform is null, so only later
            // re-enables aim at once.
            if (_transform != null)
                Update();
        }

        public void Update()
        {
            if (_cameraTransform == null)
            {
                if (Camera.main == null)
                    return;
                _cameraTransform = Camera.main.transform;
                if (SaveChildsOrientation)
                {
                    var count = _transform.childCount;
                    _childsRotation = new Quaternion[count];
                    // Child rotations are captured once, together with the camera; children added
                    // later are not restored.
                    while (count-- > 0)
                    {
                        _childsRotation[count] = _transform.GetChild(count).rotation;
                    }
                }
            }
            var pos = _cameraTransform.position;
            // Only camera movement triggers re-aiming; moving this object alone does not.
            if (pos != _lastCamPos)
            {
                _lastCamPos = pos;
                _transform.LookAt(pos, Vector3.up);
                if (SaveChildsOrientation && _childsRotation != null)
                {
                    var count = _childsRotation.Length;
                    while (count-- > 0)
                    {
                        _transform.GetChild(count).rotation = _childsRotation[count];
                    }
                }
            }
        }
    }
}
