/*
 * Moves a fireball by following its owner's shot state each physics step, and destroys it when
 * that shot ends or after a fixed delay. Start seeds the previous and next positions one battle
 * tick apart. FixedUpdate hands them by reference to ShotControllerUtils.Update, together with the
 * current speed and the last update time. DestroyThis spawns the pooled hit effect and applies
 * hits recorded during flight.
 */
using System.Collections.Generic;
using System.Collections;
using TorriRex.Model.Battle;
using UnityClient.Controllers;
using UnityClient.Utility;
using UnityClient.Weapons;
using UnityEngine;

namespace UnityClient.Effects.Abilities
{
	using Config = TorriRex.Model.Config;

	class Fireball : HitableAbility
	{
		[SerializeField]
		float speed;
		[SerializeField]
		float acceleration = 0f;
		[SerializeField]
		bool isMega;

		float _currentVel;

		protected override void Start()
		{
			base.Start();
			this.DisableGravity();
			this.MarkAsBlank();
			this._prevPos = this.transform.position;
			// Starting speed is 100 for mega and 70 otherwise; the next position is one
			// Battle.TickSeconds of travel at that speed along the forward axis.
			this._currentVel = this.isMega ? 100 : 70;
			this._nextPos = transform.position + transform.forward * (Battle.TickSeconds * this._currentVel);
			this._lastUpdateTime = Time.time;
			// Destroys the fireball 5 seconds after Start even if the shot is still running.
			StartCoroutine(this.DelayedDestroy(this.HitEffectDuration()));
		}

		protected override void FixedUpdate()
		{
			var battle = Share.CurrentBattle;
			var master = battle != null ? battle.FindObject(this._masterId) : null;
			// The fireball dies when there is no battle, its master is gone, or the update reports
			// the shot finished.
			var needDie = master == null || !ShotControllerUtils.Update(
				master,
				this.shellId,
				this._target,
				true,
				this._destroyed,
				this._burstPos,
				this.transform,
				ref this._prevPos,
				ref this._nextPos,
				ref this._currentVel,
				ref this._lastUpdateTime
			);

			if (needDie)
			{
				this.DestroyThis();
			}
		}

		void OnTriggerEnter(Collider other)
		{
			this.DefaultTriggerEnterHandler(other);
		}

		void OnCollisionEnter(Collision collision)
		{
			this.DefaultCollisionEnterHandler(collision);
		}

		IEnumerator DelayedDestroy(float delay)
		{
			yield return new WaitForSeconds(delay);
			DestroyThis();
		}

		protected override void DestroyThis()
		{
			if (burstPrefab)
			{
				Transform burstEffect = ArenaUtils.InitFromPool(burstPrefab.transform, transform);
				ArenaUtils.PoolDespawn(burstEffect, HitEffectDuration());
			}
			if (this._hits != null)
			{
				foreach (var hitInfo in this._hits)
				{
					var target = Share.GameScene.FindObject(hitInfo.Victim);
					if (target != null)
					{
						target.DamageApplied(hitInfo);
					}
				}
			}

			base.DestroyThis();
		}

		protected override void PlayBurst()
		{
			// Bursting only destroys the object; no callback is invoked.
			DestroyThis();
		}

		protected override Config.AbilityId Ability()
		{
			return this.isMega ? Config.AbilityId.MegaFireball : Config.AbilityId.Fireball;
		}

		protected override string HitEffectName()
		{
			return this.isMega ? "FireBall_Mega_Hit" : "FireBall_Hit";
		}

		protected override float HitEffectDuration()
		{
			return 5;
		}

		protected override void HandleMovement(float dt)
		{
			// Passes the serialized speed by reference so the base overload can change it using
			// acceleration.
			HandleMovement(dt, ref this.speed, this.acceleration);
		}
	}
}
