/*
 * Gathers one player's audio sources and sound controllers. It turns movement events into calls on
 * the engine sound controller, and turns MainSoundManager source types into AudioSources. Awake
 * stores the longest Duration among five controllers. When the parent is destroyed, this object
 * detaches itself for that long so its sounds can finish. After that it reattaches to the parent,
 * or destroys itself if the parent is gone. Init only forwards the player to the damage sound
 * pool.
 */
using System;
using System.Collections;
using System.Linq;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityEngine;

namespace UnityClient.SoundScripts
{
	public class PlayerSounds_Script : MonoBehaviour
	{
		[SerializeField]
		private AudioSource gunSource;
		[SerializeField]
		private AudioSource bodySource;
		[SerializeField]
		AudioSourceController _boostSourceController;
		[SerializeField]
		AudioSourceController _collisionSourceController;
		[SerializeField]
		AudioSourceController _deathSourceController;
		[SerializeField]
		GetDamageSoundPool _getDamageSoundPool;
		[SerializeField]
		private AudioSource _airbagSource;
		[SerializeField]
		private PlayerEngineSoundController _engineSoundController;
		/// <summary>
		/// The engine and acceleration controllers are read through the engine sound controller
		/// rather than from fields of this class.
		/// </summary>
		internal TripleAudioSourceController engineSourceController { get { return engineSoundController.engineSourceController; } }
		internal AudioSourceController boostSourceController { get { return _boostSourceController; } }
		internal AudioSourceController collisionSourceController { get { return _collisionSourceController; } }
		internal AudioSourceController deathSourceController { get { return _deathSourceController; } }
		internal GetDamageSoundPool getDamageSoundPool { get { return _getDamageSoundPool; } }
		internal TripleAudioSourceController improvedEngineSourceController { get { return engineSoundController.accelerationSourceController; } }
		internal AudioSource airbagSourceController { get { return _airbagSource; } }
		internal PlayerEngineSoundController engineSoundController { get { return _engineSoundController; } }

		float maxDuration;

		private void Awake()
		{
			// Needs all five references set in the inspector before Awake runs. For example,
			// durations 1.2, 0.4, 0.9, 2.0 and 3.1 give maxDuration 3.1.
			maxDuration = Mathf.Max(
				engineSourceController.Duration(),
				boostSourceController.Duration(),
				collisionSourceController.Duration(),
				improvedEngineSourceController.Duration(),
				deathSourceController.Duration());
		}

		/// <summary>
		/// Keeps the old parent, moves to scene root, and waits. Unity's bool test on p is false
		/// once the parent has been destroyed, so in that case this object destroys itself instead
		/// of reattaching.
		/// </summary>
		IEnumerator UnparentForTime(float time)
		{
			Transform p = transform.parent;
			transform.parent = null;
			yield return new WaitForSeconds(time);
			if (p)
				transform.parent = p;
			else
				Destroy(gameObject);
		}

		public void Init(Player player)
		{
			getDamageSoundPool.Init(player);
		}

		public AudioSource GetPlayerAudioSource(MainSoundManager.AudioSourceType sourceType)
		{
			switch (sourceType)
			{
				case global::UnityClient.Managers.MainSoundManager.AudioSourceType.PlayerGun:
					return gunSource;
				case global::UnityClient.Managers.MainSoundManager.AudioSourceType.PlayerBody:
					return bodySource;
				case global::UnityClient.Managers.MainSoundManager.AudioSourceType.PlayerAirbag:
					return airbagSourceController;
				default:
					// Source types other than the three player ones log an error and return null.
					Debug.LogError("unexpected player audio source required: " + sourceType);
					return null;
			}
		}

		public void OnDestroyParent()
		{
			StartCoroutine(UnparentForTime(maxDuration));
		}
		public void MoveEvent(TorriRex.Model.Battle.MoveType type)
		{
			switch (type)
			{
				case TorriRex.Model.Battle.MoveType.StartMove:
					engineSoundController.OnStartEngine();
					break;
				case TorriRex.Model.Battle.MoveType.StopMove:
					engineSoundController.OnStopEngine();
					break;
				case TorriRex.Model.Battle.MoveType.StartAccelerate:
					engineSoundController.OnStartAcceleration();
					break;
				case TorriRex.Model.Battle.MoveType.StopAccelerate:
					engineSoundController.OnStopAcceleration();
					break;
				case TorriRex.Model.Battle.MoveType.StartRot:
					engineSoundController.OnStartRotate();
					break;
				case TorriRex.Model.Battle.MoveType.StopRot:
					engineSoundController.OnStopRotate();
					break;
				// Boost plays with no container, so the controller picks the source itself.
				case TorriRex.Model.Battle.MoveType.Boost:
					boostSourceController.Play();
					break;
				// Any MoveType not listed above throws.
				default:
					throw new ArgumentException();
			}
		}
	}
}
