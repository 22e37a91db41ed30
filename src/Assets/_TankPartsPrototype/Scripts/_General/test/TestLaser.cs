/*
 * Drives a Laser4Controller for visual tuning. It aims the laser at the target once at start, then
 * every frame pushes the inspector colours and width to it and fires a test shot.
 */
using UnityClient.Weapons;
using UnityEngine;

namespace UnityClient.test
{
    class TestLaser : MonoBehaviour
    {
        [SerializeField]
        GameObject _target;
        [SerializeField]
        Laser4Controller _laser;
        [SerializeField]
        Color _mainColor = Color.red;
        [SerializeField]
        Color _coreColor = Color.green;
        [SerializeField]
        Color _effectsColor = Color.blue;
        [SerializeField]
        float _width = 0.5f;

        // Use this for initialization
        void Start()
        {
            _laser.SetTarget(_target);
            _laser.transform.LookAt(_target.transform);
        }

        // Update is called once per frame
        void Update()
        {
            // Reapplied every frame so that inspector edits show up while playing.
            _laser.SetColor(_mainColor, _coreColor, _effectsColor);
            _laser.SetWidth(_width);

            _laser.TestShoot();
        }
    }
}
