/*
 * Holds the per-frame movement and burst logic shared by rocket-like shells. Update moves the
 * shell along the server model while the battle still holds its shot, then glides it toward
 * burstPos at the last known speed, and returns false when the shell should burst. ReceiveDestroy
 * records the server's burst message: it fixes burstPos and the hits and sets the destroyed flag
 * that Update then checks. The caller owns prevPos, nextPos, velocity and lastTimeUpdPos and
 * passes them by ref on every call.
 */
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using System;
using System.Collections.Generic;
using Common.Nexus;
using UnityClient.Controllers;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Weapons
{
	internal class ShotControllerUtils
	{
		/// <summary>
		/// Wait between a shot's start time and spawning its rocket.
		/// </summary>
		internal static readonly TimeSpan LaunchDelay = TimeSpan.FromMilliseconds(60);

		internal static bool Update(BattleObject master, int shellId, GamePlayObject target, bool shouldMove, bool destroyed, Vector3 burstPos, Transform shellTransform, ref Vector3 prevPos, ref Vector3 nextPos, ref float velocity, ref float lastTimeUpdPos)
		{
			Vector3 shellPos;
			BattleShot battleShot;
			// While the battle model still has the rocket, its predicted position for now drives
			// the shell.
			if (master.Shots.TryGetValue(shellId, out battleShot) && battleShot is BattleRocket)
			{
				var br = (BattleRocket)battleShot;
				shellPos = br.PositionForTime(DateTime.UtcNow).FromNet();
				// Once per tick, stores the model's positions for now and for the next tick.
				// velocity becomes the distance covered in that tick divided by the real time
				// since the last refresh.
				if (Time.time - lastTimeUpdPos > Battle.TickSeconds)
				{
                    prevPos = shellPos;
					nextPos = br.PositionForTime(DateTime.UtcNow + Battle.TickLen).FromNet();
					velocity = Vector3.Distance(prevPos, nextPos) / (Time.time - lastTimeUpdPos);
					lastTimeUpdPos = Time.time;
				}
			}
			else if (Time.time > lastTimeUpdPos)
			{
				float dist = Vector3.Distance(prevPos, burstPos);
				shellPos = dist < 1e-5
					? burstPos
					: Vector3.Lerp(prevPos, burstPos, (Time.time - lastTimeUpdPos) * velocity / dist);
				if (shouldMove && (burstPos - shellTransform.position).sqrMagnitude < 1e-5)
				{
					// Reaching burstPos counts as destroyed for this call only; the caller's flag
					// is not changed.
					destroyed = true;
				}
			}
			else
			{
				// In the same frame as the last refresh, the shell is placed at burstPos.
				shellPos = burstPos;
			}

            if (destroyed)
            {
                var t = target as Player;
                // Player targets burst within half their ship size; other targets use a radius of
                // 0.
                float radius = t != null
                    ? ShipConfig.Get(t.ShipId).Size / 2
                    : 0;
                if (target != null)
                {
                    // Bursts at the target's current position, not the stored one.
                    burstPos = target.transform.position;
                }
                float dist1 = Vector3.SqrMagnitude(shellTransform.position - burstPos);
                float dist2 = Vector3.SqrMagnitude(shellPos - burstPos);
                // Bursts when the shell is inside the radius, when this step would leave it
                // farther from burstPos, or when the step is near zero.
                if (dist1 < radius * radius || dist1 < dist2
                    || Vector3.SqrMagnitude(shellPos - shellTransform.position) < 1e-5)
                {
                    shellTransform.LogDebug("boom, targ size {0}, burst pos {1}, sqr dist to targ {2}, offset {3}, target pos {4}, shell pos {5}",
                        radius, burstPos, dist1, ArenaUtils.DebugDistance(shellPos, shellTransform.position), target == null ? string.Empty : target.transform.position.ToString(), shellTransform.position);
                    return false;
                }
            }

            // Facing the new position before moving keeps the shell pointing along its path.
            shellTransform.LookAt(shellPos);
            shellTransform.position = shellPos;
			return true;
		}

		/// <summary>The server says the shell bursts at the time: keeps the hits to apply at the burst, aims the shell
		/// at the victim (or the given point, or where its flight takes it by then) and marks it destroyed, so that
		/// Update bursts it on arrival. False when the burst is already due and the shell should burst now.</summary>
		internal static bool ReceiveDestroy(Transform shellTransform, DateTime time, ObjectId victim, Vector3? targetPos, IList<HitInfo> hits, Vector3 prevPos, Vector3 nextPos, ref GamePlayObject target, ref IList<HitInfo> shellHits, ref bool destroyed, ref Vector3 burstPos)
		{
			shellHits = hits;
			destroyed = true;
			var victimObj = Share.GameScene != null ? Share.GameScene.FindObject(victim) : null;
			if (victimObj != null)
				target = victimObj;
			// Positive while the burst time is still ahead.
			float delay = (float)(time - DateTime.UtcNow).TotalSeconds;
			if (target != null)
				burstPos = target.transform.position;
			else if (targetPos.HasValue)
				burstPos = targetPos.Value;
			else if (delay > 0)
				burstPos = shellTransform.position + (nextPos - prevPos) / Battle.TickSeconds * delay;
			else
				return false;
			// Keeps the shell alive while the burst lies in the future or the shell has not
			// reached burstPos.
			return delay > 0 || (burstPos - shellTransform.position).sqrMagnitude > 1e-5;
		}
	}
}
