using UnityEngine;

namespace UnityClient.Mobs
{
    /// <summary>A shadow on the surface below an object: keeps its own height, follows the target over x/z,
    /// and either turns with the target or spins at the given speed (a rotor's shadow).</summary>
    public class MobShadowScript : MonoBehaviour
    {
        private Transform _target;
        private float _rotationSpeed;

        public void SetTarget(Transform target, float rotationSpeed)
        {
            _target = target;
            _rotationSpeed = rotationSpeed;
            Follow();
        }

        private void LateUpdate()
        {
            if (_target == null || !_target.gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
                return;
            }
            Follow();
        }

        private void Follow()
        {
            if (_target == null)
                return;
            var pos = _target.position;
            pos.y = transform.position.y;
            transform.position = pos;
            if (_rotationSpeed != 0f)
                transform.Rotate(0f, _rotationSpeed * Time.deltaTime, 0f);
            else
                transform.rotation = Quaternion.Euler(0f, _target.eulerAngles.y, 0f);
        }
    }
}
