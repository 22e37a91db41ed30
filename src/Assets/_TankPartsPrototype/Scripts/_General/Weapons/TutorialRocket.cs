/*
 * Rocket used in the tutorial scene. It registers itself with the tutorial scene manager on Awake,
 * takes its speed and acceleration from inspector values on each enable, and follows the manager's
 * pause state. While the manager is paused it skips its whole update. Otherwise it runs the base
 * rocket update and raises OnPlayerNear on every frame that the local player is within 20 units.
 * Pause changes are forwarded to the matching battle rocket model, which is looked up through the
 * master's shot table.
 */
using System;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityEngine;
using TorriRex.Model.Battle;

namespace UnityClient.Weapons
{
    public class TutorialRocket : RocketScript
    {
        /// <summary>
        /// Реагирует на игрока, если он дистанции ниже этой
        /// </summary>
        [SerializeField] 
        float distanceToStartBoostStage;
        /// <summary>
        /// Static event shared by all tutorial rockets. It fires once per frame for each rocket
        /// while the player stays in range, not once per approach.
        /// </summary>
        public static System.Action OnPlayerNear;

        [SerializeField]
        float _speed = 5f;
        [SerializeField] 
        float _acceleration = 20f;
        /// <summary>
        /// This is the range that Update compares against. For example, a player 19.5 units away
        /// raises OnPlayerNear, but one at exactly 20 units does not.
        /// </summary>
        float _distToStartBoostStage = 20f;

        override protected bool IsTutorialRocket { get { return true; } }

        override protected void Awake()
        {
            base.Awake();
            ((TutorialSceneManager)Share.GameScene).AddTutorialRocket(this);
        }

        override protected void OnEnable()
        {
            base.OnEnable();
            Acceleration = _acceleration;
            DriveSpeed = _speed;
            ((TutorialSceneManager)Share.GameScene).OnPause += OnPause;
        }

        protected override void Update()
        {
            // Returning before base.Update freezes the rocket's own movement as well as the
            // proximity check.
            if (((TutorialSceneManager)Share.GameScene).IsPaused)
            {
                return;
            }

            base.Update();

            if (CurrentPlayerController.Instance == null)
            {
                return;
            }

            var dist = Vector3.Distance(transform.position, CurrentPlayerController.Instance.transform.position);

            if (OnPlayerNear != null && dist < _distToStartBoostStage)
            {
                OnPlayerNear();
            }
        }

        BattleRocket Model()
        {
            if (Share.CurrentBattle == null)
            {
                return null;
            }

            // Returns null when there is no battle, when the master is unknown, when the master
            // has no shot under RocketId, or when that shot is not a BattleRocket.
            var master = Share.CurrentBattle.FindObject(_masterId);
            if (master == null || !master.Shots.ContainsKey(RocketId))
            {
                return null;
            }
            return master.Shots[RocketId] as BattleRocket;
        }

        override protected void OnDisable()
        {
            base.OnDisable();
            ((TutorialSceneManager)Share.GameScene).OnPause -= OnPause;
        }

        private void OnPause(bool state)
        {
            var model = Model();
            if (model != null)
            {
                // Passes the pause state together with the current UTC time to the battle model.
                // Nothing happens if no model is found.
                model.OnPause(state, DateTime.UtcNow);
            }
        }
    }
}
