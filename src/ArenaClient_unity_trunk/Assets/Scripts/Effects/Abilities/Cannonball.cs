/*
 * Fires a cannonball on a ballistic arc toward the ability's target and bursts it after a computed
 * flight time. When the object is enabled in an initialised scene, it spawns a ground shadow,
 * takes over any pending static burst callback, and starts a coroutine. That coroutine launches
 * the ball one frame later, waits for GetShootDuration, then calls PlayBurst. The launch replaces
 * Rigidbody gravity with a ConstantForce whose strength comes from GravityForceY, and
 * GetShootDuration uses the same formulas to predict when the arc meets layer 16 or reaches the
 * target distance. DestroyThis applies the hits recorded during flight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorriRex.Model.Battle;
using UnityClient.Controllers;
using UnityClient.Managers;
using UnityClient.Mobs;
using UnityClient.Utility;
using UnityClient.Weapons;
using UnityEngine;
using Math = System.Math;
using Random = System.Random;

namespace UnityClient.Effects.Abilities
{
	using Config = TorriRex.Model.Config;

	class Cannonball : HitableAbility
	{
		const float CannonballSpeed = 50f;
		const float MegaCannonballSpeed = 60f;
		const float CannonballHeight = 40f;
		const float MegaCannonballHeight = 50f;

		[SerializeField]
		bool isMega = false;

		[SerializeField]
		private GameObject CannonBallShadow;
		/// <summary>
		/// Set once the launch impulse has been applied so later HandleMovement calls don't add it
		/// again; OnDisable clears it so a pooled ball relaunches when enabled again.
		/// </summary>
		private bool _accelerated = false;
		private Rigidbody _rigidbody;

		#region Events

		/// <summary>
		/// Set by a caller before enabling a cannonball; OnEnable moves it into _onBurst and clears
		/// it, so only the next cannonball enabled receives it.
		/// </summary>
		public static Action<bool, StatManager.AbilityUseWay> OnBurstAction;
		private Action<bool, StatManager.AbilityUseWay> _onBurst;

		#endregion

		#region Static properties

		/// <summary>
		/// Incremented on each enable that passes the scene check; nothing here decrements it.
		/// </summary>
		public static int Counter { get; private set; }

		float Speed
		{
			get { return this.isMega ? MegaCannonballSpeed : CannonballSpeed; }
		}

		#endregion



		#region Overrides of HitableAbility

		protected override void Awake()
		{
			base.Awake();
			this._rigidbody = this.GetComponent<Rigidbody>();
		}
		protected override void OnEnable()
		{
			base.OnEnable();

			// Before the scene is initialised no shadow, callback handoff, count or launch
			// happens.
			if (Share.GameScene == null || !Share.GameScene.Inited)
			{
				return;
			}

			CreateShadow();
			if (OnBurstAction != null)
			{
				this._onBurst = OnBurstAction;
				OnBurstAction = null;
			}
			Counter++;
			StartCoroutine(this.OnEnableRoutine());


		}

		void OnDisable()
		{
			this._accelerated = false;
			StopAllCoroutines();
		}

		void OnTriggerEnter(Collider other)
		{
			this.DefaultTriggerEnterHandler(other);
		}

		void OnCollisionEnter(Collision collision)
		{
			this.DefaultCollisionEnterHandler(collision);
		}

		#endregion

		#region Base methods

		IEnumerator OnEnableRoutine()
		{
			// Waits one frame so the launch reads position and target as they stand after that
			// frame.
			yield return null;
			this.Accelerate(0);

			// Flight time is predicted once, from the position at launch; the burst comes from
			// this timer.
			var lifeTime = Cannonball.GetShootDuration(this.Ability(), transform.position, GetTargetPosition());
			yield return new WaitForSeconds(lifeTime);
			this.PlayBurst();
		}

		void Accelerate(float dt)
		{
			if (_accelerated)
			{
				return;
			}

			var target = GetTargetPosition();
			float dist = Vector3.Distance(transform.position, target);


			UseFakeGravity(dist);
			this._rigidbody.velocity = Vector3.zero;

			float horizontalForce = Speed;
			Vector3 force = (target - this.transform.position);
			force.y = 0;
			force = force.normalized * horizontalForce;

			// Vertical launch speed vy = g*dist/(2*vx), so the ball comes back to launch height
			// after dist/vx seconds. Example: height 40, dist 50, vx 50 gives g = 80, vy = 40 and
			// a flight time of 1 s.
			float verticalForce = GravityForceY(Height(Ability()), dist, horizontalForce) * dist / (2 * horizontalForce);
			// A positive dt means the launch happens inside a movement step: the ball is moved
			// along the expected arc by dt and its vertical speed lowered by g*dt, so it continues
			// as if launched dt earlier.
			if (dt > 0)
			{
				float gravityForce = (-1) * this.GetComponent<ConstantForce>().force.y;
				var expectedDisplacement = force * dt + Vector3.up * (verticalForce * dt - gravityForce * dt * dt / 2);
				transform.Translate(expectedDisplacement, Space.World);
				verticalForce -= gravityForce * dt;
			}
			force.y = verticalForce;
			// Impulse mode adds force divided by the body's mass to the velocity, which was zeroed
			// above.
			this._rigidbody.AddForce(force, ForceMode.Impulse);
			this._accelerated = true;
		}

		/// <summary>
		/// Always reports no burst condition; in this class the burst comes from OnEnableRoutine's
		/// timer.
		/// </summary>
		protected override bool CheckBurstConditions()
		{
			return false;
		}

		private void CreateShadow()
		{
			if (CannonBallShadow != null)
			{
				Vector3 pos = new Vector3(this.transform.position.x, CannonBallShadow.transform.position.y,
					this.transform.position.z);
				Transform shadow = ArenaUtils.InitFromPool(this.CannonBallShadow.transform, pos, Quaternion.identity);
				var mobShadow = shadow.GetComponent<MobShadowScript>();
				mobShadow.SetTarget(this.transform, 0f);
			}
			else
			{
				Debug.LogError("cannonball shadow doesn't set");
			}
		}

		void UseFakeGravity(float dist)
		{
			this.GetComponent<Rigidbody>().useGravity = false;
			if (this.gameObject.GetComponent<ConstantForce>() == null)
			{
				this.gameObject.AddComponent<ConstantForce>();
			}
			this.GetComponent<ConstantForce>().force = Vector3.down * GravityForceY(Height(Ability()), dist, Speed);
		}

		/// <summary>
		/// Returns the downward acceleration 4*h*vx/(dist+vx): greater height or speed gives
		/// stronger gravity, a longer distance gives weaker gravity.
		/// </summary>
		static float GravityForceY(float preferHeight, float dist, float vx)
		{
			var vy = 4 * preferHeight * vx / (dist + vx);
			return vy;
		}

		protected override Config.AbilityId Ability()
		{
			return this.isMega ? Config.AbilityId.MegaCannonball : Config.AbilityId.Cannonball;
		}

		protected override string HitEffectName()
		{
			return this.isMega ? "MegaCannonBall_Hit" : "CannonBall_Hit";
		}

		protected override float HitEffectDuration()
		{
			return this.isMega ? 10 : 4;
		}

		protected override void HandleMovement(float dt)
		{
			this.Accelerate(dt);
		}

		protected override void DestroyThis()
		{
			if (this.burstPrefab != null)
			{
				Transform burstEffect = ArenaUtils.InitFromPool(this.burstPrefab.transform, this.transform);
				ArenaUtils.PoolDespawn(burstEffect, this.HitEffectDuration());
			}
			if (this._hits != null)
			{
				foreach (var hitInfo in this._hits)
				{
					GamePlayObject target = Share.GameScene.FindObject(hitInfo.Victim);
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
			this.DestroyThis();
			// Runs after DestroyThis and reports whether any hit was recorded, along with the last
			// ability use way.
			if (this._onBurst != null)
			{
				this._onBurst(this._hits != null && this._hits.Count > 0, StatManager.LastAbilityUseWay);
			}
		}
		#endregion

		#region Static methods

		/// <summary>
		/// Any ability other than the two cannonball ids logs an error and yields 0; Height below
		/// behaves the same way.
		/// </summary>
		public static float SpeedX(Config.AbilityId abilityId)
		{
			if (abilityId == Config.AbilityId.Cannonball)
			{
				return CannonballSpeed;
			}
			if (abilityId == Config.AbilityId.MegaCannonball)
			{
				return MegaCannonballSpeed;
			}
			MonoBehaviourUtils.LogError(GameManager.Instance, "try to get cannonball speed for ability {0}", abilityId);
			return 0;
		}

		public static float Height(Config.AbilityId abilityId)
		{
			if (abilityId == Config.AbilityId.Cannonball)
			{
				return CannonballHeight;
			}
			if (abilityId == Config.AbilityId.MegaCannonball)
			{
				return MegaCannonballHeight;
			}
			MonoBehaviourUtils.LogError(GameManager.Instance, "try to get cannonball speed for ability {0}", abilityId);
			return 0;
		}

		/// <summary>
		/// Simulates the arc in 0.1 s steps from initPos toward targetPos, raycasting each step
		/// against layer 16. Returns the time of the first hit, 0 for an instant explosion, or
		/// dist/vx if nothing is hit.
		/// </summary>
		public static float GetShootDuration(Config.AbilityId abilityId, Vector3 initPos, Vector3 targetPos)
		{
			float vx = Cannonball.SpeedX(abilityId);

			float dist = Vector3.Distance(initPos, targetPos);
			float g = Cannonball.GravityForceY(Height(abilityId), dist, vx);
			var vy = g * dist / (2 * vx);

			var speed = Mathf.Sqrt(vx*vx + vy*vy);
			if (BattleAoe.IsInstantlyExploded(dist, speed))
			{
				return 0;
			}

			float duration = dist / vx;
			float currentTime = 0;

			var prevPos = initPos;
			var directionXZ = ArenaUtils.ProectionXZ(targetPos - initPos).normalized;
			while (currentTime < duration)
			{
				// for every 0.1 second
				var to = prevPos + directionXZ * vx * 0.1f + Vector3.up * (vy*0.1f - g*0.1f*0.1f/ 2);
				// The position computed above is the exact position after 0.1 s under constant
				// downward acceleration g.
				var delta = Vector3.Distance(prevPos, to);

				RaycastHit hit;
				if (Physics.Raycast(prevPos, to - prevPos, out hit, delta, 1 << 16))
				{
					// Interpolates within the step: a hit halfway along the segment adds 0.05 s to
					// currentTime.
					return currentTime + hit.distance*0.1f / delta;
				}
				vy -= g*0.1f;
				currentTime += 0.1f;
				prevPos = to;
			}

			// Example: dist 50 at vx 50 runs ten steps and returns 1 s when no ray hits.
			return duration;
		}

		#endregion
	}
}
