/*
 * Client-side ability effects. HitableAbility is a projectile that flies toward a transform or a
 * fixed point. It bursts on proximity, on contact, when its lifetime runs out, or on a network
 * burst command. Each burst spawns a pooled AbilityBurstExplosionController, which overlap-tests
 * enemies and reports each hit through Share.BattleActions. A shell marked blank, whether by
 * MarkAsBlank or an earlier burst, still shows its explosion but deals no damage and sends no
 * ShellExplosion. SetParams supplies the master, shell id and burst size that PlayBurst and
 * DestroyThis read. LocalAbility subclasses are effects placed at the owner's ship and scaled to
 * it, and Megarocket steers and accelerates itself every physics tick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Nexus;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.Controllers;
using UnityClient.Effects.Abilities;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityClient.Weapons;
using Unity.Utils;
using UnityEngine;
using Component = UnityEngine.Component;

namespace UnityClient.Effects.Abilities
{
	public abstract class HitableAbility : AutoburstableObj, BlankableAbility, TargetableAbility
	{
		public float lifetime;
		public GameObject hitEffect;
		[SerializeField] protected TripleAudioSourceController audioController;

		protected GameObject burstPrefab;
		protected Transform targetTransform;
		protected Vector3 targetPosition;
		protected bool alreadyHit;
		private bool waitForBurst;
		/// <summary>
		/// Tuning for BurstCommand: within 0.5 units the shell snaps and bursts, a required turn of
		/// more than 30 degrees bursts at once, otherwise the shell gets 0.1 s to cover the
		/// remaining gap.
		/// </summary>
		private readonly float distForBurstByCommand = 0.5f;
		private readonly float maxAngleRotationForBurst = 30;
		private readonly float extraLifetime = 0.1f;

		protected float startTime;
		protected GameObject master;
		protected float burstDist;
		/// <summary>
		/// Starts at MaxValue so the first CheckReachTarget call can only record a distance, never
		/// burst.
		/// </summary>
		protected float lastSqrDistToTarget = float.MaxValue;

		protected AbilityBurstExplosionController _burstController;

		protected ObjectId _masterId;

		protected bool _destroyed;

		protected Vector3 _burstPos;

		/// <summary>
		/// _target, _hits, _destroyed and _burstPos are rewritten by
		/// ShotControllerUtils.ReceiveDestroy through ref arguments.
		/// </summary>
		protected GamePlayObject _target;

		protected Vector3 _prevPos;

		protected Vector3 _nextPos;

		protected float _lastUpdateTime;

		protected IList<HitInfo> _hits;

		public AbilityId abilityId { get {return Ability();} }

		protected float sqrBurstDist {get;private set;}

		protected int shellId {get; private set;}

		protected virtual void Awake()
		{
			// BurstCommand steers the shell through Rigidbody.velocity, so a body is added when
			// the prefab lacks one.
			if (GetComponent<Rigidbody>() == null)
			{
				gameObject.AddComponent<Rigidbody>();
			}
			if (audioController == null) Debug.LogError("audio controller not set for abil " + Ability());
		}

		protected virtual void OnEnable()
		{
			// Flags are reset on every enable; audio only starts if a master is already set at
			// that moment.
			this.alreadyHit = false;
			this.waitForBurst = false;
			if (audioController && master)
			{
				audioController.Play(master.GetComponent<Player>());
			}
			transform.rotation = Quaternion.LookRotation(GetTargetPosition() - transform.position);
			startTime = Time.time;
		}

		protected virtual void Start() {
		}

		protected override void FixedUpdate() {
			// The base class update runs only until the shell has hit.
			if (!alreadyHit)
			{
				base.FixedUpdate();
			}
			if (alreadyHit && waitForBurst || !alreadyHit)
				CheckReachTarget();
			// Lifetime expiry bursts the shell; AccelerateForStartTime and BurstCommand both move
			// this deadline.
			if (startTime + lifetime < Time.time)
				PlayBurst();
		}

		protected abstract AbilityId Ability();

		protected virtual void HandleMovement(float dt) {
		}

		protected void DisableGravity() {
			Rigidbody rb = GetComponent<Rigidbody>();
			if (rb) {
				rb.useGravity = false;
			}
		}

		protected override Vector3 GetTargetPosition()
		{
			// A live transform target is followed; otherwise the fixed point from SetTarget is
			// used.
			return this.targetTransform == null ? this.targetPosition : this.targetTransform.position;
		}

		protected override float BurstDist()
		{
			return burstDist;
		}

		protected override bool IsIgnoringObj(GameObject obj)
		{
			return obj == master;
		}

		protected abstract string HitEffectName();

		protected abstract float HitEffectDuration();

		protected virtual bool IsAutopilot()
		{
			return false;
		}

		protected virtual void CheckReachTarget()
		{
			if (IsAutopilot())
			{
				return;
			}
			// Squared distances avoid a square root. The check measures against the targetPosition
			// snapshot, not the live transform. Example: with burstDist 2 the limit is 4, and a
			// shell whose squared distance goes from 3.0 to 3.5 has started moving away inside the
			// radius, so it bursts.
			float currentDistToTarget = (this.transform.position - this.targetPosition).sqrMagnitude;
			if (currentDistToTarget > lastSqrDistToTarget && currentDistToTarget < BurstDist() * BurstDist())
			{
				PlayBurst();
			}
			else
			{
				lastSqrDistToTarget = currentDistToTarget;
			}
		}

		protected override void PlayBurst()
		{
			// alreadyHit is captured before being set, so a shell that was blank or already burst
			// spawns a blank explosion and sends no ShellExplosion; a second call in the same tick
			// behaves the same way.
			var alreadyHitBuf = alreadyHit;
			if (burstPrefab)
			{
				var effect = ArenaUtils.InitFromPool(burstPrefab.transform, this.transform);
				// The pooled explosion returns to the pool after HitEffectDuration seconds.
				ArenaUtils.PoolDespawn(effect, HitEffectDuration());

				_burstController = effect.GetComponent<AbilityBurstExplosionController>();
				if (_burstController)
				{
					var masterController = master == null ? null : master.GetComponent<GamePlayObject>();
					_burstController.SetParams(masterController, burstDist, abilityId, shellId);
					if (alreadyHitBuf)
					{
						_burstController.MarkAsBlank();
					}
					else
					{
						_burstController.DealDamage();
					}
				}
				else
					Debug.LogError("not found burst explosion controller on " + effect.name);
			}
			alreadyHit = true;
			// Only the first real burst of a shell with a master is reported to the server, at the
			// shell's current position.
			if (!alreadyHitBuf && master != null && Share.BattleActions != null)
			{
				Share.BattleActions.ShellExplosion(shellId, transform.position.ToNet());
			}
			DestroyThis();
		}

		protected void AudioPlayFinish()
		{
			if (audioController)
			{
				audioController.PlayFinish(null);
				audioController.OnDestroyParent();
			}
			
		}

		protected virtual void DestroyThis()
		{
			if (master)
			{
				// Unregisters the shell from its master's Player before the object is destroyed.
				Player playerManager = master.GetComponent<Player>();
				if (playerManager)
				{
					playerManager.RemoveAbilityShell(shellId);
				}
			}
			AudioPlayFinish();
			burstPrefab = null;
			Destroy(this.gameObject);
		}

		protected void DefaultTriggerEnterHandler(Collider other)
		{
			// Hits are ignored after a burst, for the two listed layer masks, and for anything in
			// the master's hierarchy.
			var otherLayerMask = LayersMasks.GetLayerMask(other.gameObject.layer);
			if (alreadyHit || 
				otherLayerMask == 1048576 || 
				otherLayerMask == 4 ||
				master != null && other.gameObject.transform.root == master.transform)
			{
				return;
			}
			// Attackable objects outside the master, or objects on layers in the listed mask,
			// burst the shell; any other trigger is ignored.
			if (other.IsAttackable() && other.transform.root.gameObject != master)
			{
				PlayBurst();
			}
			else if ((LayersMasks.GetLayerMask(other.gameObject.layer) & 376832) != 0)
			{
				PlayBurst();
			}
		}

		protected void DefaultCollisionEnterHandler(Collision collision)
		{
			// Collisions with the local player's hierarchy are ignored as well; any other
			// unfiltered collision bursts.
			if (alreadyHit || collision.transform.root == Share.Room.CurrentPlayerController.transform ||
				LayersMasks.GetLayerMask(collision.gameObject.layer) == 1048576 ||
				master != null && collision.transform.root == master.transform)
			{
				return;
			}
			PlayBurst();
		}

		protected float HandleMovement(float dt, ref float speed, float acceleration)
		{
			// Constant-acceleration step. Example: speed 10, acceleration 35 and dt 0.02 give dr =
			// 0.2 + 0.007 = 0.207, and speed becomes 10.7.
			var dr = speed * dt + acceleration * dt * dt/2;
			transform.Translate(transform.forward * dr, Space.World);
			speed = speed + acceleration * dt;
			return dr;
		}

		protected void HandleMovement(float dt, float speed)
		{
			var dr = speed * dt;
			transform.Translate(transform.forward * dr, Space.World);
		}

		public void AccelerateForStartTime(DateTime time)
		{
			// Advances the shell by the dt from AccelerateUtils.Calc through the virtual
			// HandleMovement, then moves startTime back by the same dt so lifetime expiry stays in
			// step.
			float dt = AccelerateUtils.Calc (time);
			HandleMovement (dt);
			this.startTime -= dt;
		}

		public void SetTarget(Transform targetTransform)
		{
			this.targetTransform = targetTransform;
			// Keeps a position snapshot, which CheckReachTarget uses even while GetTargetPosition
			// follows the transform.
			targetPosition = targetTransform.position;
		}

		public void SetTarget(Vector3 targetPosition)
		{
			this.targetTransform = null;
			this.targetPosition = targetPosition;
		}

		public void SetParams(GameObject burstPrefab, GameObject master, ObjectId masterId, int shellId, Vector3 burstPos)
		{
			this.burstPrefab = burstPrefab;
			this.master = master;
			this.shellId = shellId;
			this._masterId = masterId;
			this._burstPos = burstPos;
			_target = null;
			_destroyed = false;
			int ability_level;
			// Looks up the master's ability level; if the master object is not found, level 1 is
			// used.
			var master_obj = Share.GameScene.FindObject(masterId);
			if (master_obj != null)
			{
				ability_level = master_obj.Model.MasterShip.Ship.Abilities.Level (abilityId);
			}
			else
			{
				this.LogWarn("master for hitable ability was not found");
				ability_level = 1;
			}
			// The configured diameter for that level becomes both the reach radius and the
			// explosion radius; its square is cached.
			this.burstDist = TorriRex.Model.Config.AbilityConfig.Get(abilityId).Diametr(ability_level);
			this.sqrBurstDist = this.burstDist * this.burstDist;
			this.transform.LookAt(burstPos);
		}

		public void BurstCommand(Vector3 pos)
		{
			this.Log(LogLevel.Info, "receive burst command");
			// Only shells already marked blank, that is not owned locally, accept a burst command.
			if (!alreadyHit)
			{
				Debug.LogError("receive burst command for owned shell");
				return;
			}
			if (Vector3.Distance(transform.position, pos) < this.distForBurstByCommand)
			{
				transform.position = pos;
				PlayBurst();
			}
			else
			{
				var angle = Vector3.Angle(transform.forward, pos - transform.position);
				if (angle > this.maxAngleRotationForBurst)
				{
					PlayBurst();
					return;
				}
				// This sets the expiry to exactly extraLifetime from now, since startTime +
				// lifetime = Time.time + 0.1.
				this.lifetime = Time.time - this.startTime + this.extraLifetime;
				var dif = pos - transform.position;
				var rb = GetComponent<Rigidbody>();
				if (rb)
				{
					transform.rotation = Quaternion.LookRotation(pos - transform.position);
					// Covers the gap in extraLifetime; for example, a 2-unit gap gives a velocity
					// of 20 units/s.
					rb.velocity = dif / this.extraLifetime;
				}
				else
				{
					Debug.LogError("not found rigidbody for hitable ability " + name);
					PlayBurst();
				}
			}
		}

		public void ReceiveDestroy(DateTime time, ObjectId victim, Vector3? targetPos, IList<HitInfo> hits)
		{
			// A false result from the helper destroys the shell immediately.
			if (!ShotControllerUtils.ReceiveDestroy(transform, time, victim, targetPos, hits, _prevPos,_nextPos,
				ref _target, ref _hits, ref _destroyed, ref _burstPos))
			{
				DestroyThis();
			}
		}

		public void MarkAsBlank()
		{
			this.alreadyHit = true;
		}

		public static bool DamageableOnClientAbils(AbilityId abilityId)
		{
			// The four cannonball and fireball ids return false; every other ability returns true.
			switch (abilityId)
			{
			case AbilityId.Cannonball:
			case AbilityId.Fireball:
			case AbilityId.MegaFireball:
			case AbilityId.MegaCannonball:
				return false;
			default:
				return true;
			}
		}
	}

	class Invulnerability : LocalAbility {}

	class Jump : LocalAbility {}

	class LightningStrike : AOEAbility
	{
		protected override void SetRadius (float radius)
		{
			// Only a SphereCollider can take the radius; any other collider just logs an error.
			if (this.GetComponent<Collider> () is SphereCollider)
				(this.GetComponent<Collider>() as SphereCollider).radius = radius;
			else
				Debug.LogError ("nof found sphere collider");
		}
	}

	internal class LocalAbility : MonoBehaviour, BlankableAbility {
		[SerializeField]private bool _followPlayer;
		[SerializeField]private TripleAudioSourceController audioController;
		protected bool isBlank;
		public bool followPlayer { get { return _followPlayer;} }
		private Player owner;
		protected float startTime;

		protected virtual void Start() {
			// StartAudio plays for owner, so the owner must be set by Init or SetOwner before
			// Start runs.
			this.startTime = Time.time;
			StartAudio();
		}

		protected void StartAudio()
		{
			if (audioController)
				audioController.Play(owner);
		}

		public virtual void Init(Effect effect, Player player) {
			SetScale(player.GeometryController.ShipSize);
			// Places the effect at the ship's geometric centre, rotated from ship space into world
			// space.
			transform.position = player.transform.position + player.transform.rotation * player.GeometryController.Center;
			this.owner = player;
		}

		public virtual void DestroyThis() {
			if (audioController)
			{
				audioController.OnDestroyParent();
				audioController.PlayFinish(null);
			}
			// Unity's overloaded null check skips Destroy when this component is already
			// destroyed.
			if (this != null)
				Destroy(this.gameObject);
		}

		public virtual void SetEffect(Effect effect) {}

		public virtual void SetScale(float value) {}

		public void SetOwner(Player owner) {
			this.owner = owner;
		}

		public virtual void SetOffset(Vector3 offset) {
			this.transform.localScale = offset;
		}

		public void MarkAsBlank()
		{
			this.isBlank = true;
		}
	}

	class Megarocket : HitableAbility {
		private enum RocketType
		{
			Megarocket,
			RocketSlower
		}
			
		[SerializeField]private float speed;
		[SerializeField]float acceleration = 35;
		[SerializeField]RocketType rocketType;

		protected override void Awake()
		{
			base.Awake();
			// Megarocket moves by translation only, so gravity is turned off.
			DisableGravity();
		}

		private float _lastDistToTarget = float.MaxValue;

		protected override void FixedUpdate() {
			base.FixedUpdate();
			var playBurst = false;
			// Re-aims each tick at the live transform when there is one, otherwise at the fixed
			// point.
			if (this.targetTransform != null)
			{
				playBurst = this.MoveToTarget(this.targetTransform.position, Time.fixedDeltaTime);
			}
			else
			{
				playBurst = this.MoveToTarget(this.targetPosition, Time.fixedDeltaTime);
			}
			if (playBurst)
				PlayBurst();
		}

		void OnTriggerEnter(Collider other) {
			DefaultTriggerEnterHandler(other);
		}

		void OnCollisionEnter(Collision collision)
		{
			DefaultCollisionEnterHandler(collision);
		}

		protected override AbilityId Ability()
		{
			switch (rocketType)
			{
				case RocketType.Megarocket:
					return AbilityId.MegaRocket;
				case RocketType.RocketSlower:
					return AbilityId.RocketSlower;
				default:
					Debug.LogError("wrong rocket Type: " + rocketType);
					return AbilityId.MegaRocket;
			}
		}

		protected override bool IsAutopilot()
		{
			return true;
		}

		protected override bool CheckBurstConditions()
		{
			return false;
		}

		private bool MoveToTarget(Vector3 targetPos, float dt)
		{
			transform.LookAt(targetPos);
			var dist = Vector3.Distance(targetPos, transform.position);
			var dr = HandleMovement(dt, ref this.speed, this.acceleration);
			// Bursts if this step would overshoot. Example: at a distance of 0.15 with a step of
			// 0.207, the rocket bursts at once.
			if (dist < dr)
			{
				return true;
			}
			dist = Vector3.Distance(targetPos, transform.position);
			// Bursts when the distance starts growing inside burstDist; this compares plain
			// distances, not squared ones.
			if (dist > this._lastDistToTarget && (this.burstDist > dist))
			{
				return true;
			}
			this._lastDistToTarget = dist;
			return false;
		}

		protected override string HitEffectName()
		{
			return "MegaRocket_Hit";
		}

		protected override float HitEffectDuration()
		{
			return 4f;
		}
	}
}

namespace UnityClient.Effects
{
	public class AbilityBurstExplosionController : MonoBehaviour
	{
		public HashSet<GamePlayObject> _damagedEnemies { get; private set; }

		[SerializeField]
		protected float lifetime;

		private float _radius;

		private GamePlayObject _masterController;

		private bool _inited;

		private bool _isBlank;

		private AbilityId _abilityId;

		private int _shellId;

		private void Awake()
		{
			// Created once in Awake so OnEnable can clear it on every reuse from the pool.
			this._damagedEnemies = new HashSet<GamePlayObject>();
		}

		private void OnEnable()
		{
			// A pooled instance starts each use able to deal damage with an empty victim set.
			this._isBlank = false;
			this._damagedEnemies.Clear();
		}

		private bool IsEnemy(GamePlayObject controller)
		{
			// With no master, every GamePlayObject counts as an enemy.
			return this._masterController == null || TeamUtils.IsEnemies(_masterController.Team, controller.Team);
		}

		private void DealDamage(float rad)
		{
			if (!_isBlank && _inited)
			{
				// Each victim is found through the collider's parent GamePlayObject and is damaged
				// at most once per burst.
				Collider[] collidersInRadius = Physics.OverlapSphere(this.transform.position, rad);
				foreach (var col in collidersInRadius)
				{
					var enemy = col.gameObject.GetComponentInParent<GamePlayObject>();
					if (enemy && IsEnemy(enemy) && !_damagedEnemies.Contains(enemy))
					{
						this.DealDamage(enemy);
					}
				}
				// After the first pass the controller turns blank, so further calls deal nothing.
				_isBlank = true;
			}
		}

		public void MarkAsBlank()
		{
			this._isBlank = true;
		}

		protected virtual void DealDamage(GamePlayObject controller)
		{
			// The hit is reported with the local user as actor and is tagged with the ability and
			// shell ids.
			var hit_info = new HitInfo
			{
				AbilityId = this._abilityId,
				ShootId = this._shellId,
				Actor = Share.Client.User.Id,
				Victim = controller.Id
			};
			Share.BattleActions.AbilityHit(hit_info);
			_damagedEnemies.Add(controller);
		}

		public void SetParams(GamePlayObject masterController, float radius, AbilityId abilityId, int shellId)
		{
			this._masterController = masterController;
			this._radius = radius;
			this._abilityId = abilityId;
			this._shellId = shellId;
			// DealDamage does nothing until SetParams has run.
			this._inited = true;
		}

		public void DealDamage()
		{
			this.DealDamage(this._radius);
		}
	}
}

namespace UnityClient.Effects.Abilities
{
	class PowerStrike : LocalAbility
	{
		/// <summary>
		/// Replaces the base Start, so startTime stays zero and no audio starts.
		/// </summary>
		protected override void Start()
		{
			Debug.Log("use obsolete script PowerStrike");
		}
	}

	class Shield : LocalAbility {
		[SerializeField]private ParticleSystem[] particles;
		[SerializeField, Tooltip("Какого скейла должен быть стандартный шар, чтобы быть соразмерным с этим эффектом")]private float scaleFactor; 

		public override void SetScale(float value) {
			// The particle factor is taken relative to the current scale. Example: scaleFactor 2,
			// localScale.x 1 and value 4 give size 2, so the scale becomes 2 and particle sizes
			// double; calling again with 4 gives size 1, leaving them unchanged.
			var size = value / (transform.localScale.x * scaleFactor);
			transform.localScale = Vector3.one * (value / scaleFactor);
			for (int i = 0; i < particles.Length; i++)
			{
				particles[i].startSize*= size;
			}
		}
	}
}
