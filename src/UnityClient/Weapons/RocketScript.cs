/*
 * Drives one pooled rocket from spawn to burst. After spawning, the launcher calls SetParams and
 * may call AccelerateForStartTime; SetParams sets the master, shell visuals, target and first
 * movement step. OnEnable resets the per-use state and starts a ten-second burst timer. Each frame
 * Update hands movement to ShotControllerUtils.Update, sharing _prevPos, _nextPos, DriveSpeed and
 * _lastTimeUpdPos by ref, and bursts when it returns false or the master leaves the battle.
 * ReceiveDestroy applies the server's burst message, and Explosion, guarded by _exploded, plays
 * the end sound, spawns the burst effect, returns the rocket to the pool and applies the hits.
 */
using Common.Nexus;
using Unity.Utils;
using UnityClient.Configs;
using UnityClient.Controllers;
using UnityClient.Effects;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Tutorial;
using UnityClient.Utility;
using TorriRex.Model.Battle;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityClient.Weapons
{
	public class RocketScript : MonoBehaviour, IWithTeam
	{
		/// <summary>
		/// Start values for the flight model. RocketAccelerationChanging is the rate of change of
		/// Acceleration and is subtracted in DistancePass and HandleAcceleration.
		/// </summary>
		protected const float StartRocketSpeed = 5.0f;
		protected const float StartRocketAcceleration = 20.0f;
		protected const float RocketAccelerationChanging = -5.0f;
		private const float DefaultBurstLifetime = 5;

		[SerializeField]
		private ShellController shellController;
		[SerializeField]
		private ParticlesController tailParticlesController;
		[SerializeField]
		private bool setTailColor;

		/// <summary>
		/// Copy of RocketAccelerationChanging, zeroed by HandleAcceleration once Acceleration is no
		/// longer positive.
		/// </summary>
		private float _accelerationChanging;

		private GamePlayObject _target;
		private GameObject _master = null;
		protected ObjectId _masterId;

		private GameObject _burstPrefab = null;

		protected float Acceleration;
		/// <summary>
		/// ShotControllerUtils.Update also overwrites this speed as its velocity.
		/// </summary>
		protected float DriveSpeed;

		private TripleAudioSourceController _audio;
		/// <summary>
		/// Set by Explosion so a rocket bursts only once per use; reset in OnEnable.
		/// </summary>
		private bool _exploded = false;
		protected OtherConfigs.PoolEntry PoolRocketType;

		public int RocketId { get; private set; }
		public Team Team { get; private set; }

		/// <summary>
		/// Movement state owned here and updated by ShotControllerUtils by ref.
		/// </summary>
		private Vector3 _prevPos, _nextPos;
		private float _lastTimeUpdPos;
		/// <summary>
		/// Set once the server has announced the burst; Update then bursts the rocket when it
		/// arrives.
		/// </summary>
		private bool _rocketDestroyed;
		internal bool Destroyed { get { return _rocketDestroyed; } }
		private Vector3 _burstPos;
		private IList<HitInfo> _hits;

		protected virtual bool IsTutorialRocket { get { return false; } }

		#region Unity events

		protected virtual void Awake()
		{
			_accelerationChanging = RocketAccelerationChanging;
			_audio = ArenaUtils.InitSubcontroller<TripleAudioSourceController>(UnityConfigs.Audio.RocketAudioTemplate, transform);
		}

		protected virtual void OnEnable()
		{
			// Runs on each reuse from the pool, so all per-flight state is reset here.
			name = "Rocket_" + Share.GameScene.NextRocketId();
			_exploded = false;
			if (_hits != null)
			{
				_hits.Clear();
			}
			DriveSpeed = StartRocketSpeed;
			Acceleration = StartRocketAcceleration;
			StartCoroutine(PlayStartSoundRoutine());
			// The rocket bursts anyway after ten seconds if nothing else ends the flight.
			StartCoroutine(DestroyRoutine(10.0f));
			SetMoveParams(transform.position, transform.position);
			_rocketDestroyed = false;
			this.Log(LogLevel.Debug, "enable at time {0}", DateTime.UtcNow.ToString("mm:ss.ff"));
		}

		protected virtual void OnDisable()
		{
			// Stops the timer and sound coroutines so they cannot act on a later reuse of this
			// instance.
			StopAllCoroutines();
		}

		protected virtual void Update()
		{
			// A rocket whose master is no longer in the battle is removed.
			BattleObject master = Share.CurrentBattle != null ? Share.CurrentBattle.FindObject(_masterId) : null;
			if (master == null)
			{
				this.Log(LogLevel.Info, "master of rocket was not found");
				DestroyThis();
				return;
			}
			// Tutorial rockets pass shouldMove false, so reaching burstPos alone does not mark
			// them destroyed.
			bool res = ShotControllerUtils.Update(master, RocketId, _target, !IsTutorialRocket, _rocketDestroyed, _burstPos, transform, ref _prevPos, ref _nextPos, ref DriveSpeed, ref _lastTimeUpdPos);
			if (!res)
			{
				DestroyThis();
			}
		}

		#endregion

		private void SetMoveParams(Vector3 prevPos, Vector3 nextPos)
		{
			_prevPos = prevPos;
			_nextPos = nextPos;
			_lastTimeUpdPos = Time.time;
		}

		#region Private methods

		private SoundContainer GetMasterSounds()
		{
			if (!_master)
			{
				return null;
			}
			var p = _master.GetComponent<Player>();
			if (p)
			{
				return p;
			}
			if (Share.IsTutorial())
			{
				// Tutorial masters may be a TutorialHelicopter1 or a TutorialBoss instead of a
				// Player.
				var snd = _master.GetComponent<TutorialHelicopter1>() ?? (SoundContainer)_master.GetComponent<TutorialBoss>();
				if (snd == null)
				{
					Debug.LogError("not found sound container in master: " + _masterId);
				}
				else
				{
					return snd;
				}
			}
			return null;
		}

        private IEnumerator PlayStartSoundRoutine()
        {
            // Waits a frame so that the master set by SetParams right after spawning is available.
            yield return null;
            if (_audio)
            {
                var sounds = GetMasterSounds();
                if (sounds != null)
                {
                    _audio.Play(sounds);
                }
            }
            else
            {
                Debug.LogError("audio controller not set for rocket of Type " + GetType());
            }
        }

		private float DistancePass(float dt)
		{
			// Distance covered in dt under constant jerk: v*dt + a*dt²/2 - j*dt³/6. Example: dt
			// 0.1 with the start values 5, 20 and -5 gives 0.5 + 0.1 + 0.00083 ≈ 0.6 units.
			return DriveSpeed * dt
				+ Acceleration * dt * dt / 2
				- _accelerationChanging * dt * dt * dt / 6;
		}

		private void HandleAcceleration(float dt)
		{
			transform.Translate(transform.forward * DistancePass(dt));
			// Speed and acceleration advance by the same jerk model. With the negative jerk,
			// Acceleration grows while it is positive; otherwise the jerk is turned off.
			DriveSpeed += Acceleration * dt - _accelerationChanging * dt * dt / 2;
			if (Acceleration > 0.0f)
			{
				Acceleration -= _accelerationChanging * dt;
			}
			else
			{
				_accelerationChanging = 0.0f;
			}
		}

		private void Explosion()
		{
			if (gameObject == null || _exploded)
			{
				return;
			}

			if (_audio)
			{
				// Remote masters' rockets use that player's finish sound; the local user's rockets
				// use the default.
				if (_master != null && _masterId != Share.Client.User.Id)
				{
					_audio.PlayFinish(_master.GetComponent<Player>());
				}
				else
				{
					_audio.PlayFinish();
				}
				_audio.OnDestroyParent(true);
			}
			else
			{
				Debug.Log("not found audio controller for " + name);
			}

			if (_burstPrefab == null)
			{
				this.LogError("burst doesn't set, master: {0}", _master == null ? "null" : _master.name);
			}
			else
			{
				var finalBurst = ArenaUtils.InitFromPool(_burstPrefab.transform, transform);
				// The burst effect returns to the pool after its particle start lifetime, or after
				// five seconds without a ParticleSystem.
				float lifetime = finalBurst.GetComponent<ParticleSystem>() ? finalBurst.GetComponent<ParticleSystem>().startLifetime : DefaultBurstLifetime;
				ArenaUtils.PoolDespawn(finalBurst, lifetime);
			}

			SendDestroy();
			ArenaUtils.PoolDespawn(transform);
			_exploded = true;

			// Hits from the server are applied to each victim still in the scene.
			if (_hits == null)
			{
				return;
			}
			foreach (var hit in _hits)
			{
				GamePlayObject target = Share.GameScene.FindObject(hit.Victim);
				if (target)
				{
					target.DamageApplied(hit);
				}
			}
		}

		private void SendDestroy()
		{
			// The rocket is dropped from its master's map only for a CurrentPlayerController
			// master, and only while BattleActions exists.
			var player = _master != null ? _master.GetComponent<CurrentPlayerController>() : null;
			if (player != null && Share.BattleActions != null)
			{
				player.playerRockets.Remove(RocketId);
			}
		}

		/// <summary>
		/// Unregisters the rocket from a Player master, then bursts it.
		/// </summary>
		private void DestroyThis()
		{
			this.Log(LogLevel.Info, "destroy rocket");
			if (_master)
			{
				var p = _master.GetComponent<Player>();
				if (p != null)
				{
					p.playerRockets.Remove(RocketId);
				}
			}
			Explosion();
		}

		private IEnumerator DestroyRoutine(float delay)
		{
			yield return new WaitForSeconds(delay);
			DestroyThis();
		}

		private void SetMaster(GameObject masterObj, ObjectId masterId, int rocketId)
		{
			_master = masterObj;
			_masterId = masterId;
			// Team comes from the master's GamePlayObject; without one it keeps its previous
			// value.
			if (masterObj != null && masterObj.GetComponent<GamePlayObject>())
			{
				Team = masterObj.GetComponent<GamePlayObject>().Team;
			}
			else
			{
				Debug.LogError("rocket master doesnt have controller");
			}
			if (Share.CurrentBattle != null)
			{
				BattleObject battleMaster = Share.CurrentBattle.FindObject(_masterId);
				BattleShot shot;
				// If the battle already models this rocket, the first step comes from the model
				// and the rocket snaps to its current predicted position.
				if (battleMaster != null && battleMaster.Shots.TryGetValue(rocketId, out shot) && shot is BattleRocket)
				{
					var br = (BattleRocket)shot;
					var pos1 = br.PositionForTime(DateTime.UtcNow).FromNet();
					var pos2 = br.PositionForTime(DateTime.UtcNow + Battle.TickLen).FromNet();
					SetMoveParams(pos1, pos2);
					transform.position = _prevPos;
				}
			}
		}

		#endregion

		#region Public methods

		public void ReceiveDestroy(DateTime time, ObjectId victim, IList<HitInfo> hits)
		{
			// Burst messages for an already exploded rocket are ignored.
			if (_exploded)
			{
				return;
			}
            // No explicit burst point is passed, so the target or extrapolation decides it.
            bool res = ShotControllerUtils.ReceiveDestroy(transform, time, victim, null, hits, _prevPos, _nextPos, ref _target, ref _hits, ref _rocketDestroyed, ref _burstPos);
			if (!res)
			{
				DestroyThis();
			}
		}

		public void SetParams(GameObject master, ObjectId masterId, RocketShellElement shell, int rocketId, bool model, ObjectId targetId)
		{
			RocketId = rocketId;
			SetMaster(master, masterId, rocketId);

			_burstPrefab = shell.BurstPrefab();
			if (shellController)
			{
				shellController.SetColor(shell.Color());
			}
			if (tailParticlesController && setTailColor)
			{
				tailParticlesController.SetColor(shell.Color());
			}
			_target = Share.GameScene.FindObject(targetId);
			if (_target != null)
			{
				// A target found locally sets the burst point to its current position.
				_burstPos = _target.transform.position;
			}

			DriveSpeed = StartRocketAcceleration;
			// Model rockets head toward the burst point; others fly along their facing.
			Vector3 dir = model ? Vector3.Normalize(_burstPos - transform.position) : transform.forward;
			_prevPos = transform.position;
			_nextPos = transform.position + dir * DriveSpeed * Battle.TickSeconds;
			// Backdates the last refresh by one tick, so the first Update treats the guessed step
			// as one tick old.
			_lastTimeUpdPos = Time.time - Battle.TickSeconds;
			this.LogDebug("model {0}, prev {1}, next {2}, burst {3}, dir {4}",
				model,
				_prevPos,
				_nextPos,
				_burstPos,
				dir);
			// Runs one Update at once so the rocket is positioned before its first frame.
			Update();
		}

		public void AccelerateForStartTime(DateTime realStartTime)
		{
			// Catches up the flight for the time elapsed since the real start, in one
			// HandleAcceleration step whose length comes from AccelerateUtils.Calc.
			float dt = AccelerateUtils.Calc(realStartTime, Time.fixedDeltaTime);
			HandleAcceleration(dt);
		}

		#endregion
	}
}
