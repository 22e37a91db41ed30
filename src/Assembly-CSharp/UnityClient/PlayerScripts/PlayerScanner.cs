/*
 * Shows direction pointers from the current player toward its targets. OnUpdate refreshes the
 * target list at most once every half second, then re-aims the pointers on every call. Targets
 * come from the tutorial state machine, from enemy controllers in battle, or are cleared
 * otherwise. Pointers are taken from the pool only as needed and are never returned; pointers that
 * exceed the current target count are deactivated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityClient.Controllers;
using UnityClient.Tutorial;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.PlayerScripts
{
    /// <summary>
    /// по сути он и есть источник сканера. Хочешь сканер на объекте - используй его.
    /// </summary>
    internal class PlayerScanner
    {
        private const float UpdateTimeInterval = 0.5f; // update active targets every 0.5 seconds

        /// <summary>
        /// Not readonly because UpdateTargets replaces the list with new ones.
        /// </summary>
        private List<Transform> _targets = new List<Transform>();
        /// <summary>
        /// Pointer i always tracks _targets[i]; its length only grows.
        /// </summary>
        private readonly List<GameObject> _pointers = new List<GameObject>();
        private readonly CurrentPlayerController _player;
        private readonly GameObject _pointerTemplate;

        /// <summary>
        /// Starts at zero, so calls in the first 0.5 seconds of game time do not refresh. For
        /// example, a call at Time.time 10.0 refreshes, and the next refresh happens at 10.5 or
        /// later.
        /// </summary>
        private float _lastUpdateTime;

        internal PlayerScanner(CurrentPlayerController player, GameObject pointerTemplate)
        {
            _player = player;
            _pointerTemplate = pointerTemplate;
        }

        private static readonly Vector3 DefaultScale = new Vector3(0.1f, 0.1f, 0.1f);

        private GameObject InitPointer(Player player, GameObject template)
        {
            // Pointers are taken from the pool by template name and centred on the player at scale
            // 0.1.
            GameObject point = Utility.ArenaUtils.InitFromPool(template.name, Vector3.zero, Quaternion.identity).gameObject;
            point.transform.parent = player.transform;
            point.transform.localScale = DefaultScale;
            point.transform.localPosition = Vector3.zero;
            return point;
        }

        private void UpdatePointers()
        {
            for (int i = 0; i < _targets.Count; ++i)
            {
                // A new pointer is created only when the number of targets exceeds the number of
                // pointers created so far.
                if (_pointers.Count <= i)
                    _pointers.Add(InitPointer(_player, _pointerTemplate));

                // Destroyed or null targets keep their slot, and their pointer is hidden.
                if (_targets[i] == null)
                {
                    _pointers[i].SetActive(false);
                    continue;
                }

                _pointers[i].SetActive(true);
                Quaternion rot = Quaternion.LookRotation(_targets[i].position - _player.transform.position);
                // Zeroing x and z keeps only the yaw part of the rotation, so the pointer lies
                // flat however high the target is.
                rot.x = 0;
                rot.z = 0;
                _pointers[i].transform.rotation = rot;
            }

            // Pointers beyond the current target count are hidden rather than destroyed.
            for (int i = _targets.Count; i < _pointers.Count; ++i)
                _pointers[i].SetActive(false);
        }

        private void UpdateTargets()
        {
            if (Time.time - _lastUpdateTime < UpdateTimeInterval)
                return;

            _lastUpdateTime = Time.time;

            if (Share.IsTutorial())
            {
                _targets = TutorialFSM.GetTargetEnemies();
                var moveTarget = TutorialFSM.GetMoveTarget();
                // The move target, when present, is appended after the enemies.
                if (moveTarget != null)
                    _targets.Add(moveTarget);
            }
            else if (Share.IsInBattle())
            {
                // Keeps only controllers that still exist and belong to an enemy team.
                _targets = Share.GameScene.Controllers.Where(controller => controller != null && controller.Team.IsEnemyForPlayer()).Select(controller => controller.transform).ToList();
            }
            else
            {
                // An empty list makes UpdatePointers hide every pointer.
                _targets.Clear();
            }
        }

        public void OnUpdate(float dt)
        {
            UpdateTargets();
            UpdatePointers();
        }
    }
}
