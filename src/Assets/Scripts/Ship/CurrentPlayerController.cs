/*
 * Drives the locally controlled ship in battle as a singleton extension of Player. Awake creates
 * the gun controller, and SetObject later creates the movement controller from the battle object.
 * Each frame the class runs the guns, sends its position to the server at a fixed interval and
 * ticks the scanner; each physics step goes to the movement controller. Trigger contacts with
 * other players produce a clamped collision force that pushes this ship up or down and is reported
 * to the server. Death hides the ship and starts a timer, after which AfterDeath destroys the root
 * object; the public methods serve input and GUI code.
 */
using CnControls;
using Common.Nexus;
using TorriRex.Model.Types;
using UnityClient.Configs;
using TorriRex.Model.Boat;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using UnityClient.Effects;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.SoundScripts;
using UnityEngine;
using System;
using Common.Geometry;
using UnityClient.Controllers;
using Quaternion = UnityEngine.Quaternion;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using UnityClient.Utility;
using UnityEngine.SceneManagement;
using static UnityClient.Configs.OtherConfigs;
using UnityClient.Network;
using UnityClient.Mobs;
using UnityClient.Managers;
using UnityClient.GUI_Scripts;

namespace UnityClient.PlayerScripts
{
	public class CurrentPlayerController : Player
	{
		/// <summary>
		/// Seconds between position messages, so Update sends at most about 20 per second.
		/// </summary>
		private const float PositionSendInterval = 0.05f;
		/// <summary>
		/// Minimum seconds between two handled player collisions in OnTriggerEnter.
		/// </summary>
		private const float COLLISION_DELTA_TIME = 0.3f;
		/// <summary>
		/// Upper clamp for the collision force in OnTriggerEnter; the lower clamp is 1.
		/// </summary>
		private const float COLLISION_MAX_FORCE = 3f;
		private const float COLLISION_FORCE_COEF = 1f;
		/// <summary>
		/// Multiplier on the force value sent to the server in Collision.
		/// </summary>
		private const float COLLISION_PUSH_DOWN_FORCE_COEF = 2f;
		private const float COLLISION_PUSH_SIDE_FORCE = .5f;

		public GameObject PlayerDeadDetails;
		[SerializeField]
		private GameObject HudNamePlace;
		[SerializeField]
		private AnimationCurve _boostCurve;
		[SerializeField]
		private int _boostSteps;
		[SerializeField]
		private float _boostTorqueCoef;
		[SerializeField]
		private GameObject _scannerPointer;
		[SerializeField]
		private AttackPointerController _attackPointer;
		[SerializeField]
		private AttackAreaController _attackArea;

		// guns
		private PlayerShipGuns gunController;
		private GameObject PlaceForGun;
		// guns

		private float DeathTimer;
		/// <summary>
		/// Seconds after DeathTimer is set before Update calls AfterDeath.
		/// </summary>
		private float TimerToRespawn = 1f;
		/// <summary>
		/// Time.time of the last position message.
		/// </summary>
		private float _lastPositionSent;
		private PlayerShipMovement _shipMovementController;
		/// <summary>
		/// Time.time of the last handled player collision, read by the throttle in OnTriggerEnter.
		/// </summary>
		private float lastTimeCollision;
		/// <summary>
		/// OnCollisionEnter multiplies velocity by this when CurrentSpeed is above
		/// clashSpeedThreshold, so a hit at speed 0.5 halves the velocity.
		/// </summary>
		readonly float clashSpeedCoef = 0.5f;
		readonly float clashSpeedThreshold = 0.4f;
		public delegate void ColliderCallback(Collider col);

		/// <summary>
		/// Set once the stats request is sent, so AfterDeath never sends it twice.
		/// </summary>
		private bool IsSendDead;
		private PlayerScanner _scanner;

		public event System.Action OnClash;
		public event ColliderCallback OnEnterTrigger;

		public float Energy { get { return Model.Mp; } }
		override public float EnginePower { get { return _shipMovementController.EnginePower; } }
		public float CurrentSpeed { get { return _shipMovementController.CurrentSpeed; } }
		public float MaxSpeed { get { return _shipMovementController.maxSpeed; } }
		public bool IsForceAcceleration { get { return _shipMovementController.IsForceAcceleration; } }
		public AbilityId SelectedAbility { get { return ShipAbilitiesController.selectedAbility; } }
		public AnimationCurve BoostCurve { get { return _boostCurve; } }
		public int BoostSteps { get { return _boostSteps; } }
		public float BoostTorqueCoef { get { return _boostTorqueCoef; } }

		/// <summary>
		/// While true, DamageApplied increments HitsOnMeNum.
		/// </summary>
		public bool CountHitsOnMe { get; set; }
		public int HitsOnMeNum { get; private set; }
		/// <summary>
		/// Boost counters kept by BoostToDirection: NumE counts boosts with boostToSide true, and
		/// NumQ counts the others.
		/// </summary>
		public int NumQ { get; private set; }
		public int NumE { get; private set; }

		override public bool Enemy { get { return false; } }

		internal AttackPointerController AttackPointer { get { return _attackPointer; } }
		internal AttackAreaController AttackArea { get { return _attackArea; } }

		/// <summary>
		/// The most recently awakened controller; Awake destroys the game object of any previous
		/// one.
		/// </summary>
		public static CurrentPlayerController Instance { get; private set; }

		/// <summary>
		/// Awake creates the gun controller so that Start and SetWeaponModel can use it.
		/// </summary>
		protected override void Awake ()
		{
			base.Awake();
			if (Instance != null)
			{
				Destroy (Instance.gameObject);
			}

			Instance = this;

			gunController = new PlayerShipGuns(this);
		}

		protected override void Start ()
		{
			// Names the object after the user id, then joins the Blue team before base.Start.
			name = Share.Client.User.Id.ToString();

			SetTeam(Utility.Team.Blue);

			base.Start();
			SetWeaponModel(Model.Ship.WeaponType);

			gunController.UpdateWeapon(false);

			UpdatePassiveAbility();
			SetAudioListener();

			Share.GameScene.SceneService.MainCamera.SetTarget(transform);

			_scanner = new PlayerScanner(this, _scannerPointer);

			// The attack pointer stays active only on mobile.
			GUIUtils.SetActive(DevelopManager.IsMobile, _attackPointer.gameObject);

			// The attack area gets angle 140; both it and the pointer start disabled.
			AttackArea.SetAngle(140);
			AttackArea.Disable();
			AttackPointer.Disable();
		}

		protected override void Update ()
		{
			base.Update();

			// DeathTimer stays zero until death sets it; for a death at 10.0 s, AfterDeath runs on
			// the first frame after 11.0 s.
			var now = Time.time;
			if ((DeathTimer > 0) && (now > (DeathTimer + TimerToRespawn)))
			{
				AfterDeath();
			}

			// Guns and position reporting run only while alive and while BattleActions exists, and
			// the guns also need CanDealDamage.
			if ((Alive) && (Share.BattleActions != null))
			{
				if (BattleObjectUtils.CanDealDamage(Model))
					gunController.Update();

				// If the last message went out at 2.00 s, the next one goes on the first frame at
				// or after 2.05 s.
				if (now >= _lastPositionSent + PositionSendInterval)
				{
					var position = GetPlayerParams();
					Share.BattleActions.Position(position);
					_lastPositionSent = now;
				}
			}

			if (_scanner != null)
				_scanner.OnUpdate(Time.deltaTime);
		}

		protected void FixedUpdate()
		{
			// Movement is stepped with the fixed delta only while the ship is alive.
			if (Alive)
			{
				_shipMovementController.Update(Time.fixedDeltaTime);
			}
		}

		void OnTriggerEnter (Collider other)
		{
			// A contact within 0.3 s of the last handled one skips the collision physics but still
			// raises OnEnterTrigger.
			if (lastTimeCollision + COLLISION_DELTA_TIME < Time.time)
			{
				// Looks for Player on the root, so a hit on any child collider of another ship
				// counts.
				Player anotherPlayer = other.transform.root.GetComponent<Player>();
				if (anotherPlayer)
				{
					// Collisions
					Vector3 collidePoint = (((other.gameObject.transform.position + transform.position) / 2.0f));
					// Points from this ship toward the midpoint of both ships; it and the velocity
					// are flattened to the horizontal plane.
					Vector3 collideVector = collidePoint - transform.position;
					collideVector.y = 0;
					Vector3 currentVelocity = GetComponent<Rigidbody>().velocity;
					currentVelocity.y = 0;
					float currentSpeed = currentVelocity.magnitude;

					// Below speed 5 the ship is only nudged away with power 0.5, and the return
					// skips both the timestamp update and OnEnterTrigger.
					if (currentSpeed < 5.0f)
					{
						AddImpulse(-collideVector, 0.5f);
						return;
					}

					// The other ship's speed is known only for an AnotherPlayerController; any
					// other Player counts as zero.
					float anotherPlayerVelocity = 0;
					AnotherPlayerController playerController = other.transform.root.gameObject.GetComponent<AnotherPlayerController>();
					if (playerController)
					{
						anotherPlayerVelocity = playerController.GetSimpleSpeed().magnitude;
					}

					var collisionAngle = Vector3.Angle(collideVector, currentVelocity);
					// The force is the summed speeds times the absolute cosine of the angle,
					// clamped to [1, 3]: a head-on hit at speed 6 gives 3, and a side hit at 90
					// degrees rises to 1.
					var force = Mathf.Clamp((currentSpeed + anotherPlayerVelocity) * Mathf.Abs(Mathf.Cos(collisionAngle * Mathf.Deg2Rad)) * COLLISION_FORCE_COEF, 1f, COLLISION_MAX_FORCE);
					// The slower ship is pushed down. Otherwise this ship goes up and the force is
					// negated, so the doubled value sent is negative, for example -6 for a force
					// of 3.
					if (anotherPlayerVelocity > currentSpeed)
					{
						AddImpulse(Vector3.down, force);
					}
					else
					{
						AddImpulse(Vector3.up, force);
						force = -force;
					}
					Share.BattleActions.Collision(anotherPlayer.Id, force * COLLISION_PUSH_DOWN_FORCE_COEF);
					lastTimeCollision = Time.time;
				}
			}

			if (OnEnterTrigger != null)
				OnEnterTrigger(other);
		}

		void OnCollisionEnter(Collision collision)
		{
			// Every physical collision tries the throttled sound; above the 0.4 threshold the
			// velocity is then scaled before OnClash is raised.
			PlayCollisionSound();

			if (CurrentSpeed > clashSpeedThreshold)
			{
				GetComponent<Rigidbody>().velocity *= clashSpeedCoef;
			}
			if (OnClash != null)
			{
				OnClash();
			}
	
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Clears the singleton only if it still points here, so a newer instance stays
			// registered.
			if (Instance != null && Instance == this)
				Instance = null;
		}

		void SetAudioListener()
		{
			// Reuses the existing listener, creates one from config when a game scene exists, and
			// otherwise only logs an error.
			if (AudioListenerController.instance)
			{
				AudioListenerController.instance.SetParent(this.transform);
			}
			else if (Share.GameScene)
			{
				AudioListenerController prefab = Instantiate<AudioListenerController>(UnityConfigs.UnityInstances.AudioListener);
				prefab.SetParent(this.transform);
			}
			else
			{
				Debug.LogError("not set audio listener in Scene " + SceneManager.GetActiveScene().name);
			}
		}

		#region Death and Respawn
		void DisableGeometryComponents()
		{
			// Hides the renderers of every geometry mesh; the objects themselves stay.
			for (int i = 0; i < GeometryController.MeshObjs.Length; i++)
				GeometryController.MeshObjs[i].GetComponent<Renderer>().enabled = false;
		}

		void SetLocalParamsByDeath()
		{
			// Turning the collider into a trigger stops physical contacts; setting DeathTimer
			// starts the respawn countdown checked in Update.
			GetComponent<Collider>().isTrigger = true;
			GetComponent<Rigidbody>().velocity = Vector3.zero;

			DeathTimer = Time.time;

			gunController.StopShooting();

			var audio = transform.GetComponent<AudioSource>();
			if (audio)
			{
				audio.enabled = false;
			}
		}

		void AfterDeath()
		{
			// In the tutorial this resets the respawn time to now; in a battle it requests stats
			// once. The root is destroyed in both cases.
			if (Share.IsTutorial())
			{
				Model.RespawnTime = DateTime.UtcNow;
			}
			else if (!IsSendDead && Share.CurrentBattle != null)
			{
				IsSendDead = true;
				Share.Client.Rooms.RequestStats();
			}

			DestroyThis();
		}

		public override void DestroyThis()
		{
			// Destroys the whole root hierarchy, not just this component.
			Destroy (transform.root.gameObject, 0f);
		}

		#endregion

		void PlayCollisionSound()
		{
			// The sound plays only above the required speed and after the delay since the last
			// one.
			if (CurrentSpeed > RequiredSpeedForCollisionSound && Time.time > LastTimeCollisionSound + CollisionSoundDelay)
			{
				PlayerSoundsController.collisionSourceController.Play(this);
				LastTimeCollisionSound = Time.time;
			}
		}

		private void UpdatePassiveAbility()
		{
			var ship = Share.Client.User.CurrentShip;
			// Activates the effect of each passive ability of the current ship; an ability with no
			// effect is logged and skipped.
			foreach (var ability in ship.Abilities.Passive)
			{
					var effect = BattleUtils.MakeEffect(ship.Abilities, ability, DateTime.UtcNow);
					if (!effect.HasValue)
					{
						Debug.LogErrorFormat("not found effect for passive ability: {0}, level: {1}", ability, ship.Abilities.Level(ability.Id));
						continue;
					}

					ShipEffectsController.ActivateEffect(effect.Value);
			}
		}

		protected override void SetIconEffect(Effect effect)
		{
			Share.GameScene.Gui.EffectsPanel.ActivateEffect(effect);
		}

		public override void SetObject(BattleObject obj)
		{
			base.SetObject(obj);
			// The movement controller exists only after this call, so FixedUpdate, the speed
			// properties, boosts, impulses and the Control methods all depend on SetObject having
			// run.
			_shipMovementController = new PlayerShipMovement(this, (BattleShip)obj);
			Share.GameScene.Gui.ResetBars();
		}

		internal void SetWeaponAbilityPanelManager(WeaponAbilityPanelManager manager)
		{
			gunController.AbilityPanelManager = manager.abilityPanel;
		}

		#region Weapon Section
		/// <summary>
		/// Shot and Position do nothing here; this ship reports its own position from Update.
		/// </summary>
		public override void Shot(ShotInfo info)
		{
		}
		public override void Position(ObjectPosition position)
		{

		}

		public override void SetWeaponModel(WeaponType wt)
		{
			// The base swaps the model first; the guns are then refreshed with true.
			base.SetWeaponModel(wt);
			gunController.UpdateWeapon(true);
		}

		#endregion

		public override void Death()
		{
			// Order of death steps: base death, dead model, effect icons cleared, pooled debris,
			// geometry hidden, local death state, sounds, listener detached, scene notified,
			// pointer disabled.
			base.Death();

			SpawnDeathPlayer();

			Share.GameScene.Gui.EffectsPanel.DeactivateAll();
				
			ArenaUtils.InitFromPool(PoolEntry.ShipDeathDetails, transform.position, transform.rotation);

			DisableGeometryComponents();
			SetLocalParamsByDeath();

			if (PlayerSoundsController)
			{
				PlayerSoundsController.OnDestroyParent();
				PlayerSoundsController.deathSourceController.Play(this);
			}

			if (AudioListenerController.instance)
			{
				AudioListenerController.instance.OnParentDestroy();
			}

			Share.GameScene.OnCurrentPlayerDie();

			AttackPointer.Disable();
		}

		public override GameObject GetPlaceForName()
		{
			return HudNamePlace;
		}

		public void BoostToDirection(bool boostToSide, float pointX = 0, float pointY = 0)
		{
			Vector3 dir;
			// The mobile branch needs both coordinates nonzero; with pointX 1 and pointY 0 the PC
			// branch runs instead. Mobile input is rotated by the camera yaw, while PC input
			// boosts to the ship's right or left.
			if (!MathUtils.IsZero(pointX) && !MathUtils.IsZero(pointY))
			{
				// Mobile
				var rot = Quaternion.Euler(0, Camera.main.transform.eulerAngles.y, 0);
				dir = rot * (Vector3.right * pointX + Vector3.forward * pointY);
			}
			else
			{
				// PC
				dir = boostToSide ? transform.right : -transform.right;
			}

			_shipMovementController.DoBoost(dir);

			if (boostToSide)
				NumE++;
			else
				NumQ++;
		}

		public void AddImpulse(Vector3 dir, float power, bool ignoreMass = true)
		{
			// The direction is scaled by power; by default mass is ignored.
			_shipMovementController.AddImpulse(dir * power, ignoreMass);
		}

		public void AddImpulseSource(ImpulseSource imp)
		{
			_shipMovementController.AddImpulseSource(imp);
		}

		public ObjectPosition GetPlayerParams()
		{
			// The message holds the user id, position, rotation, gun rotation (identity when there
			// is no weapon model) and the current UTC time.
			return new ObjectPosition(
					Share.Client.User.Id,
					transform.position.ToNet(),
					transform.rotation.ToNet(),
					(CurrentWeaponModel ? CurrentWeaponModel.transform.rotation : Quaternion.identity).ToNet(),
					DateTime.UtcNow);
		}

		public void CollisionReflect(float force)
		{
			// Always pushes upward, whatever the sign of force.
			AddImpulse(Vector3.up, force);
		}

		public override void DamageApplied (HitInfo hit)
		{
			base.DamageApplied (hit);

			PlayerSoundsController.getDamageSoundPool.Play(hit.Damage.Type);

			if (CountHitsOnMe)
			{
				++HitsOnMeNum;
			}
		}

		#region Ability

		public void SelectAbility(AbilityId abilityType)
		{
			ShipAbilitiesController.SelectAbility(abilityType);

			// The selecter circle uses the configured diameter for the ability's level and is
			// shown only for selectable abilities.
			var lvl = Model.Ship.Abilities.Level(abilityType);
			var diameter = AbilityConfig.Get(abilityType).Diametr(lvl);
			StartAbilitySelectAnimation(abilityType, diameter);

		}

		public void DeselectAbility()
		{
			ShipAbilitiesController.SelectAbility(AbilityId.None);
			Share.GameScene.SceneService.DisableSelecter();
		}

		public void StartAbilitySelectAnimation(AbilityId abilityId, float diameter)
		{
			if (ShipAbilitiesController.IsSelectableAbility(abilityId))
			{
				Share.GameScene.SceneService.EnableSelecter(diameter);
			}
		}

		public void CancelAbilityShell(int shellId)
		{
			// Unknown shell ids are ignored.
			if (AbilityShells.ContainsKey(shellId))
			{
				var shell = AbilityShells[shellId];
				shell.MarkAsBlank();
			}
		}
		#endregion

		#region Control
		public void AddOnMoveAction(Action callback)
		{
			_shipMovementController.OnMove += callback;
		}

		public void RemoveOnMoveAction(Action callback)
		{
			_shipMovementController.OnMove -= callback;
		}

		public void SetCalcDistance(bool value)
		{
			_shipMovementController.CalcDistance = value;
		}

		public float DistancePassed()
		{
			return _shipMovementController.DistancePassed;
		}

		public bool UsedForceAcceleration()
		{
			return _shipMovementController.ForceAccelerationUsed;
		}

		public override void Blink(GameObject animationObj)
		{
			base.Blink(animationObj);
			// Builds the Blink effect at the current time from the ship's abilities and passes its
			// amount and duration to BlinkForward.
			var effect = BattleUtils.MakeEffect(Share.Client.User.CurrentShip.Abilities, AbilityId.Blink, DateTime.UtcNow).Value;
			_shipMovementController.BlinkForward(effect.Amount, effect.Duration);
		}
		#endregion
	}
}
