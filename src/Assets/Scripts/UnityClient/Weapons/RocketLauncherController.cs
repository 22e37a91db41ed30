/*
 * Fires rockets for this weapon. Shot(DateTime) handles the local shot: a ray from the fire point
 * decides between an instant burst at the muzzle and a flying rocket, and either way the shot is
 * reported with SendShot, whose returned id names the rocket. Shot(ShotInfo) replays a received
 * shot. Rockets come from the pool through Shoot, which registers each in the master's
 * playerRockets map by id. The InitRocket coroutine spawns flying rockets once LaunchDelay has
 * passed.
 */
using Common.Nexus;
using UnityClient.Configs;
using UnityClient.Managers;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Weapons
{
	public class RocketLauncherController : WeaponGeometryController
	{
		[SerializeField]
		private GameObject rocket;

		public override WeaponType type {
			get
			{
				return WeaponType.Rocket;
			}
		}

		private const float _maxShotDistance = 500f;

		internal void Update()
		{
			// Shows the rocket model on the launcher only while the weapon has no cooldown;
			// SetActive runs only when visibility and cooldown disagree.
			var state = master.Model.WeaponCooldownState(type, DateTime.UtcNow);
			if (state.HasValue == rocket.activeSelf)
			{
				rocket.SetActive(!state.HasValue);
			}
		}

		private void SetGrade(int grade)
		{
			this.grade = grade;
		}

		/// <summary>
		/// Keeps one entry per rocket id. A new id is added; an id holding a live rocket is logged
		/// and then overwritten; an entry that is null or destroyed is replaced.
		/// </summary>
		private void SetPlayerRocketById(RocketScript rocketController)
		{
			if (master.playerRockets.ContainsKey(rocketController.RocketId))
			{
				if (master.playerRockets[rocketController.RocketId])
				{
					Debug.LogError("already exist rocket for player " + name + " with id " + rocketController.RocketId);
					master.playerRockets[rocketController.RocketId] = rocketController;
				}
				else
				{
					master.playerRockets[rocketController.RocketId] = rocketController;
				}
			}
			else
			{
				master.playerRockets.Add(rocketController.RocketId, rocketController);
			}
		}

        private RocketScript Shoot(int rocketId, bool model, ObjectId targetId)
        {
            MonoBehaviourUtils.Log(this, Unity.Utils.LogLevel.Debug, "Shoot({0}, {1})", rocketId, model);
            RocketShellElement shell = Share.GameScene.shells.GetRocketShell(grade);
            Transform t = ArenaUtils.InitFromPool(shell.Template().transform, firePoint);
			RocketScript rocketController = t.GetComponent<RocketScript>();
			rocketController.SetParams(master.gameObject, master.Id, shell, rocketId, model, targetId);
			SetPlayerRocketById(rocketController);
            transform.localRotation = Quaternion.identity;
            return rocketController;
		}

		private IEnumerator InitRocket(int rocketId, bool model, DateTime startTime, ObjectId targetId)
		{
            MonoBehaviourUtils.LogDebug(this, "init rocket params: model {0}, target {1}", model, targetId);
            // Seconds left until startTime plus LaunchDelay; for a shot started now that is about
            // 60 ms.
            float delay = (float)(startTime + ShotControllerUtils.LaunchDelay - DateTime.UtcNow).TotalSeconds;
            yield return new WaitForSeconds(delay);
            RocketScript rocketScript = Shoot(rocketId, model, targetId);
            // Moves the rocket forward to make up for the time elapsed since startTime.
            rocketScript.AccelerateForStartTime(startTime);
        }

        public override void Shot(DateTime now)
        {
            float distance;
            RaycastHit hit;
            // Looks for an obstacle on layer 16 along the barrel, up to 500 units away.
            if (Physics.Raycast(firePoint.position, firePoint.forward, out hit, _maxShotDistance, 1 << 16))
            {
                distance = hit.distance;
                MonoBehaviourUtils.Log(this, Unity.Utils.LogLevel.Debug, "found obstacle {0} in distance {1}", hit.collider.name, hit.distance);
            }
            else
            {
                distance = _maxShotDistance;
                MonoBehaviourUtils.Log(this, Unity.Utils.LogLevel.Debug, "obstacle was not found");
            }
            // When BattleRocket.IsInstantlyExploded accepts the free distance, the rocket bursts
            // at once instead of flying.
            if (BattleRocket.IsInstantlyExploded(distance, 20))
			{
				// Enemies within 3 units of the muzzle are the victims. The shot goes out with
				// parameter 0, and a non-model rocket is spawned and told to burst one second
				// later.
				ObjectId[] hitIds = WeaponUtils.EnemiesInArea(firePoint.position, 3);
				int id = SendShot(currentTargetId, now, TimeSpan.Zero, hitIds, 0);
				RocketScript rs = Shoot(id, false, currentTargetId);
				IEnumerable<HitInfo> hits = WeaponUtils.CalcHits(hitIds);
				rs.ReceiveDestroy(DateTime.UtcNow + TimeSpan.FromSeconds(1), currentTargetId, hits == null ? null : hits.ToList());
            }
			else
			{
				// A flying shot sends the free distance as its parameter and spawns the rocket
				// after the launch delay.
				int id = SendShot(currentTargetId, now, TimeSpan.Zero, null, distance);
                MonoBehaviourUtils.Log(this, Unity.Utils.LogLevel.Info, "shot id: {0}, time {1}", id, now);
                StartCoroutine(InitRocket(id, true, DateTime.UtcNow, currentTargetId));
			}
		}

		public override void Shot(ShotInfo shootParams)
		{
			if (DevelopManager.TestBuild)
			{
				SetGrade(shootParams.Level);
			}
			// A non-zero Param marks a flying model rocket, matching the local path, where the
			// instant burst sends 0.
			StartCoroutine(InitRocket(shootParams.Id, !shootParams.Param.IsZero(), shootParams.Time, shootParams.Target));
		}
	}
}
