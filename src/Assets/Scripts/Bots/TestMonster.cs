/*
 * Test dummy that is hostile to every team and ignores network updates and death. It can patrol
 * back and forth between two points and log the damage it receives per second.
 */
using UnityEngine;
using UnityClient.Controllers;
using TorriRex.Model.Battle;
using UnityClient.Utility;
using System;
using UnityClient;

namespace UnityClient.Bots
{
    internal class TestMonster : GamePlayObject
    {
        [SerializeField] private bool patroling = false;
        [SerializeField] private Vector3 patrolPointA;
        [SerializeField] private Vector3 patrolPointB;
        [SerializeField] private float timeForPath;
        [SerializeField] private bool calcDPS;
        private float patrolPos;

        private void Awake()
        {
            InitEnemy();
        }
        
        /// <summary>
        /// While DPS measuring is active, time since the first hit and damage per second are logged
        /// at most every DPS_LOG_DELAY seconds.
        /// </summary>
        protected override void Update()
        {
            if (patroling)
                Patrol(Time.deltaTime);

            if (isCalcDPS)
            {
                var time = Time.time - startTimeCalcDPS;
                if ((Time.time - lastTimeDPSLogged) > DPS_LOG_DELAY)
                {
                    Debug.Log("receive damage: " + receivedDamage + ", time: " + time + ", dps: " + receivedDamage / time);
                    lastTimeDPSLogged = Time.time;
                }
            }
        }
        
        private void InitEnemy()
        {
            SetTeam(Team.EnemyToAll);
        }

        /// <summary>
        /// patrolPos runs from 0 to 2 over two timeForPath periods and koef = |1 - patrolPos| goes
        /// 1, 0, 1, so the dummy moves from A to B and back; patrolPos 0.5 gives koef 0.5, the
        /// midpoint.
        /// </summary>
        private void Patrol(float dt)
        {
            patrolPos = patrolPos + dt / timeForPath;

            var koef = Mathf.Abs(1f - patrolPos);

            transform.position = Vector3.Lerp(patrolPointB, patrolPointA, koef);

            if (patrolPos >= 2f)
                patrolPos = 0f;
        }

        public override bool Enemy
        {
            get
            {
                return true;
            }
        }

        public override void Death()
        {
            //do nothing
        }

        public override void Shot(ShotInfo info)
        {
        }

        public override void Position(ObjectPosition pos)
        {
        }
        
        private const float DPS_LOG_DELAY = 2;
        
        private bool isCalcDPS = false;

        private float receivedDamage = 0;

        private float startTimeCalcDPS = 0;

        private float lastTimeDPSLogged = 0;
        /// <summary>
        /// With calcDPS on, the first hit only starts the clock and its damage is not added; later
        /// hits accumulate.
        /// </summary>
        public override void DamageApplied(HitInfo hit)
        {
            Debug.LogFormat("Got damage: {0}", hit);
            if (calcDPS)
            {
                if (!isCalcDPS)
                {
                    isCalcDPS = true;
                    startTimeCalcDPS = Time.time;
                }
                else
                {
                    receivedDamage += hit.Damage.Amount;
                }
            }
            
            base.DamageApplied(hit);
        }

        public override GameObject GetPlaceForName()
        {
            throw new NotImplementedException();
        }
    }
}
