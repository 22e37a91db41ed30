/*
 * Fires bombs on a ballistic arc. Shot(DateTime) handles the local player's shot: it picks an aim
 * point, turns the gun, works out the horizontal impulse with CalcRequiredImpulse, reports the
 * shot through SendShot and launches a pooled bomb via InitBomb. The aim point is the locked
 * target, clamped to 50 units, or else the mouse or joystick point. Shot(ShotInfo) replays a shot
 * received from the network. It recomputes the impulse when the target is known here, and
 * otherwise uses the received rotation and Param. grade picks the shell visuals and is set through
 * SetParams or SetGrade.
 */
using Common.Nexus;
using UnityClient.Configs;
using UnityClient.Controllers;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using System;
using System.Linq;

namespace UnityClient.Weapons
{
	/// <summary>
	/// Launcher weapon controller.
	/// </summary>
	public class LauncherController : WeaponGeometryController
	{
		/// <summary>
		/// Farthest aim distance for a locked target; a target 80 units away is aimed at the point
		/// 50 units along the line to it.
		/// </summary>
		private const float _maxDistanceToTarget = 50;
		/// <summary>
		/// Radius around the aim point in which enemies are collected as predicted hits.
		/// </summary>
		private const float _burstRadius = 2.0f;
		[SerializeField]
		private float startImpulseY = 3.0f;
		[SerializeField]
		private float maxImpulseXZ = 120.0f;

		public override WeaponType type { get { return WeaponType.Grenade; } }

        /// <summary>
        /// Gets the flight time by solving the vertical motion down to the surface height under the
        /// target, then returns horizontal distance over that time, capped at maxImpulseXZ.
        /// </summary>
        private float CalcRequiredImpulse(GameObject shellObj, Vector3 targetPos, float yForce)
        {
            float gravity = Physics.gravity.y;
            ConstantForce constForce = shellObj.GetComponent<ConstantForce>();
            if (constForce)
            {
                // A ConstantForce on the shell prefab changes the effective vertical acceleration.
                gravity += constForce.force.y;
            }

            float ceilingY = Share.GameScene.GetSkyDownSurfaceY(targetPos);
            // Later root of y0 + yForce*t + gravity*t*t/2 = ceilingY, with gravity negative and
            // the discriminant clamped at zero. Example: gravity -9.81, yForce 3 and the launcher
            // level with the surface give t = -6 / -9.81 ≈ 0.61 s, so a target 30 units away needs
            // 30 / 0.61 ≈ 49, under the 120 cap.
            float time = (-yForce - Mathf.Sqrt(Mathf.Max(0.0f,
                yForce * yForce - 2.0f * gravity * (transform.position.y - ceilingY)))) / gravity;
            if (float.IsNaN(time))
            {
                Debug.Log("nan");
                // With no usable flight time the strongest throw is used.
                return maxImpulseXZ;
            }

            Vector3 diff = targetPos - transform.position;
            // Only horizontal distance is divided by the time; height is already accounted for in
            // the time.
            diff.y = 0.0f;
            float distance = diff.magnitude;
            return Mathf.Min(maxImpulseXZ, distance / time);
        }

        private BombController InitBomb(LauncherShellElement shell, float forcePower)
        {
            Transform t = ArenaUtils.InitFromPool(shell.Template().name, firePoint.position, firePoint.rotation, 5.0f);
            BombController bombController = t.GetComponent<BombController>();
            bombController.SetVisualParams(shell.BurstPrefab(), shell.Color());

            Rigidbody body = t.GetComponent<Rigidbody>();
            // Zeroing both velocities makes the impulse the bomb's only motion, whatever the
            // pooled body carried before.
            body.velocity = Vector3.zero;
            body.angularVelocity = Vector3.zero;
            // The horizontal part goes along firePoint.forward, so the gun must already face the
            // aim point.
            Vector3 forceVector = firePoint.forward * forcePower + Vector3.up * startImpulseY;
            body.AddForce(forceVector, ForceMode.Impulse);

            return bombController;
        }

		private Vector3 GetTargetPosition()
		{
			if (DevelopManager.IsMobile)
			{
				// Joystick deflection is rotated by the camera yaw into world XZ, so full
				// deflection aims maxImpulseXZ units from the launcher.
				var diff = VectorUtils.Rotate(Share.GameScene.Gui.MobileControls.AttackJoystick.Coords, -Camera.main.transform.eulerAngles.y);
				return transform.position + new Vector3(
					diff.x * maxImpulseXZ,
					0.0f,
					diff.y * maxImpulseXZ
				);
			}
			else
			{
				RaycastHit hit;
				// Bit mask of layers 1, 14, 15, 16 and 18; only colliders on these layers can stop
				// the mouse ray.
				int groundLayer = (1 << 1) | (1 << 14) | (1 << 15) | (1 << 16) | (1 << 18);
				if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue, groundLayer))
				{
					return hit.point;
				}
				else
				{
					// With nothing under the cursor, aims maxImpulseXZ units straight ahead.
					return transform.position + transform.forward * maxImpulseXZ;
				}
			}
		}

		public override void Shot(DateTime now)
		{
			if (!CanShot(now))
			{
				return;
			}

			ObjectId targetId;
			ObjectId[] hitIds;
			HitInfo[] hits;
			Vector3 pos;

			if (currentTarget)
			{
				Vector3 diff = currentTarget.transform.position - transform.position;
				if (diff.magnitude <= _maxDistanceToTarget)
				{
					pos = currentTarget.transform.position;
				}
				else
				{
					pos = transform.position + diff.normalized * _maxDistanceToTarget;
				}
				targetId = currentTarget.GetComponent<GamePlayObject>().Id;
				hitIds = WeaponUtils.EnemiesInArea(pos, _burstRadius);
				// Hits are predicted here from enemies within _burstRadius of the aim point and
				// handed to the bomb through SetParams.
				hits = hitIds == null
					? null
					: hitIds.Select(id => new HitInfo
					{
						Victim = id,
						Damage = Share.MyShip.GetDamageForTarget(WeaponType.Grenade, 0, Share.CurrentBattle.FindObject(id)),
					})
					.ToArray();
			}
			else
			{
				// Free aim has no target and no predicted hits.
				targetId = ObjectId.None;
				hitIds = null;
				hits = null;
				pos = GetTargetPosition();
			}
			// Turning first matters, because InitBomb launches along firePoint.forward.
			RotateToPoint(pos);
			LauncherShellElement shell = Share.GameScene.shells.GetLauncherShell(grade);
			float requiredPower = CalcRequiredImpulse(shell.Template(), pos, startImpulseY);
			// The shot is reported before the local bomb is spawned, with the computed power as
			// the shot parameter.
			SendShot(targetId, now, TimeSpan.Zero, hitIds, requiredPower);
			BombController bc = InitBomb(shell, requiredPower);
			bc.SetParams(master, currentTarget == null ? null : currentTarget.transform, hits);
		}

		public override void Shot(ShotInfo shootParams)
		{
			if (DevelopManager.TestBuild)
			{
				// Test builds take the shell grade from the received shot.
				SetGrade(shootParams.Level);
			}
			LauncherShellElement shell = Share.GameScene.shells.GetLauncherShell(grade);
			GamePlayObject target = Share.GameScene.FindObject(shootParams.Target);
			float jumpPower;
			if (target == null)
			{
				// Without a target known here, the sender's gun rotation and the received Param
				// decide the throw.
				transform.rotation = shootParams.GunRotation.FromNet();
				jumpPower = shootParams.Param;
			}
			else
			{
				RotateToPoint(target.transform.position);
				// With the target present locally, the impulse is recomputed from its current
				// position.
				jumpPower = CalcRequiredImpulse(shell.Template(), target.transform.position, startImpulseY);
			}
			BombController bc = InitBomb(shell, jumpPower);
			bc.SetParams(master, target == null ? null : target.transform, shootParams.Hits);
		}

		public void SetGrade(int grade)
		{
			this.grade = grade;
		}

		public override void SetParams(Player master, int grade)
		{
			base.SetParams(master, grade);
			SetGrade(grade);
		}
	}
}
