/*
 * Yaws the object about its local Y so its forward axis points toward the main camera, caching the
 * camera once it is found.
 */
using UnityEngine;

namespace Unity.Utils.Animations
{
    public class RotateToCameraAroundY : MonoBehaviour
    {
        private Transform _cameraTransform;
        private Transform _transform;

        public void Start()
        {
            _transform = transform;
        }

        public void OnEnable()
        {
            if (_transform != null)
                Update();
        }
        public void Update()
        {
            if (_cameraTransform == null)
            {
                _cameraTransform = Camera.main != null ? Camera.main.transform : null;
            }
            if (_cameraTransform == null)
                return;
            Vector3 relative = _transform.InverseTransformDirection(_cameraTransform.position - _transform.position);
            // Atan2 gives the camera's angle from local +X in the XZ plane, and 90 minus it is the
            // turn needed for +Z. A camera on local +X gives 90, and one behind gives 180.
            float angle = 90 - Mathf.Atan2(relative.z, relative.x) * Mathf.Rad2Deg;
            if (Mathf.Abs(angle) > 0.1f)
            {
                var e = _transform.localRotation.eulerAngles;
                e.y += angle;
                _transform.localRotation = Quaternion.Euler(e);
            }
        }
    }
}
