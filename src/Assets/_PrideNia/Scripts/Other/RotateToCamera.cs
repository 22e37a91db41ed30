/*
 * Turns the object so its forward axis points at a camera: the assigned one, or Camera.main as a
 * fallback. It does this once in Awake and again every frame when rotateByUpdate is set. With
 * rotateOnlyY, the direction is flattened onto the horizontal plane and only the yaw changes,
 * keeping the current pitch and roll.
 */
using UnityEngine;

namespace UnityClient.Other_Scripts
{
    class RotateToCamera : MonoBehaviour
    {
        [SerializeField]
        private bool rotateByUpdate;
        [SerializeField]
        private bool rotateOnlyY;
        
        [SerializeField]
        private Camera _camera;
        
        void Awake() {
            if(_camera == null)
                _camera = Camera.main;
            Rotate();
        }
        
        void Update () {
            if (rotateByUpdate)
                Rotate();
        }

        private void Rotate()
        {
            if (rotateOnlyY)
            {
                var vectorToTarget = _camera.transform.position - transform.position;
                vectorToTarget = new Vector3(vectorToTarget.x, 0, vectorToTarget.z);
                var rotationY = Quaternion.LookRotation(vectorToTarget).eulerAngles.y;
                transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, rotationY, transform.rotation.eulerAngles.z);
            }
            else
                transform.rotation = Quaternion.LookRotation(_camera.transform.position - transform.position);
        }
    }
}
