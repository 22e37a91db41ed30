/*
 * Pushes the local player's ship back toward this object's position once the ship leaves this
 * object's trigger volume. OnTriggerStay marks the player as inside, and LateUpdate reads and
 * clears that mark once per frame. When the mark was missing, LateUpdate starts a coroutine that
 * applies an impulse at each fixed update until the player is seen inside again.
 */
using UnityEngine;

namespace UnityClient.SceneScripts
{
    using PlayerScripts;
    using Configs;

    public class BorderHandler2 : MonoBehaviour
    {
        /// <summary>
        /// Scales the ray distance into impulse strength, e.g. 2000 units from the border gives
        /// 0.2.
        /// </summary>
        private const float Coef = 0.0001f;

        private bool _isPlayerOutside;
        private Coroutine _forcingCoroutine;
        private bool _wasPlayerInside = true;

        private Transform _currentPlayer
        {
            get
            {
                return CurrentPlayerController.Instance ==
                       null
                    ? null
                    : CurrentPlayerController.Instance.transform;
            }
        }

        private void LateUpdate()
        {
            if (CurrentPlayerController.Instance)
            {
                // Whether OnTriggerStay set the flag since the previous LateUpdate decides the
                // state; the flag is cleared below, so each frame needs a fresh trigger contact to
                // count as inside.
                _isPlayerOutside = !_wasPlayerInside;

                if (_isPlayerOutside &&
                    _forcingCoroutine == null)
                {
                    // Only one forcing coroutine runs at a time; the routine clears this handle
                    // when it ends, so a later exit can start a new one.
                    _forcingCoroutine =
                        StartCoroutine(
                            ForcingRoutine());
                }

                _wasPlayerInside = false;
            }
        }

        private void OnTriggerStay(Collider other)
        {
            // Only a collider on the player's own transform matches; a collider on a child of the
            // player does not.
            if (other.transform == _currentPlayer)
            {
                _wasPlayerInside = true;
            }
        }

        private Vector3 DirectionToAreaCenter()
        {
            // Not normalized, so its length grows with the player's distance from this object.
            return transform.position -
                   _currentPlayer.position;
        }

        private float DistToArea()
        {
            // Casts from the player toward this object's position against layer mask 256 and
            // returns the distance to the first hit. It returns 0 when nothing is hit, which makes
            // the push zero.
            var ray =
                new Ray(_currentPlayer.position,
                        DirectionToAreaCenter());

            RaycastHit hitInfo;
            return Physics
                .Raycast(ray,
                         out hitInfo,
                         float.MaxValue,
                         256) ?
                Vector3.Distance(_currentPlayer.position,
                                 hitInfo.point) : 0;

        }

        

        private System.Collections.IEnumerator
            ForcingRoutine()
        {
            

            while (_isPlayerOutside &&
                   CurrentPlayerController.Instance !=
                   null)
            {
                // Both the direction vector and the ray distance grow the farther out the ship is,
                // so the push strengthens with distance.
                CurrentPlayerController.Instance.AddImpulse(DirectionToAreaCenter(),
                                                            DistToArea() * Coef,
                                                            false);
                yield return new WaitForFixedUpdate();
            }

            _forcingCoroutine = null;
        }
    }
}
