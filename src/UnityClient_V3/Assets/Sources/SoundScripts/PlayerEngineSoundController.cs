/*
 * Plays a vehicle's engine, acceleration and rotation sounds through three
 * TripleAudioSourceController instances, passing the parent Player found in Awake as the sound
 * container. Starting acceleration saves and mutes the engine source's volume, and stopping it
 * restores that volume, so the two calls are meant to come in pairs. Rotation sounds use plain
 * play and finish when the engine sound is off. When the engine sound is on, they fade in or out
 * along animation curves instead. Each fade runs as a coroutine kept in setVolumeRoutine, so a new
 * fade cancels the one still running.
 */
using System;
using System.Collections;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.SoundScripts
{
	public class PlayerEngineSoundController : MonoBehaviour
	{
		[SerializeField]
		private TripleAudioSourceController _engineSoundController;
		[SerializeField]
		private TripleAudioSourceController _accelerationSoundController;
		[SerializeField]
		private TripleAudioSourceController _rotateSoundController;
		[SerializeField]
		private AnimationCurve _rotateSoundAppearance;
		[SerializeField]
		private float _rotateSoundAppearanceDuration;
		[SerializeField]
		private AnimationCurve _rotateSoundDamping;
		[SerializeField]
		private float _rotateSoundDampingDuration;
		/// <summary>
		/// Engine volume saved by OnStartAcceleration and written back by OnStopAcceleration; it is
		/// zero until the first start.
		/// </summary>
		float engineSoundVolume;
		UnityClient.PlayerScripts.Player masterController;

		public TripleAudioSourceController engineSourceController
		{
			get { return _engineSoundController; }
		}
		public TripleAudioSourceController accelerationSourceController
		{
			get { return _accelerationSoundController; }
		}
		public TripleAudioSourceController rotateSoundController
		{
			get { return _rotateSoundController; }
		}

		/// <summary>
		/// Set on start and cleared on stop; OnStartRotate checks it so a second start does not
		/// restart the sound.
		/// </summary>
		public bool playingRotateSound { get; private set; }
		/// <summary>
		/// Chooses the curve-faded rotate path (true) or the plain play/finish path (false).
		/// </summary>
		private bool playingEngineSound { get; set; }

		private void Awake()
		{
			masterController = GetComponentInParent<PlayerScripts.Player>();
			playingRotateSound = false;
		}

		/// <summary>
		/// Sets volume to curve(0)*maxVolume at once, then each frame to curve(elapsed/duration),
		/// clamped to 0..1 and scaled. For example, with duration 0.5 and 0.25 s elapsed it uses
		/// curve(0.5)*maxVolume. With zero duration the loop is skipped and onDone runs in the
		/// first step.
		/// </summary>
		private IEnumerator SetVolumeByCurve(AudioSource source, AnimationCurve curve, float maxVolume, float duration, Action onDone)
		{
			float startTime = Time.time;
			source.volume = curve.Evaluate(0f) * maxVolume;
			while (Time.time < startTime + duration)
			{
				yield return null;
				source.volume = Mathf.Clamp01(curve.Evaluate((Time.time - startTime) / duration)) * maxVolume;
			}

			// The fade-out passes ForceStop here, so the loop source stops once the damping curve
			// has run.
			if (onDone != null)
				onDone();
		}

		public void OnStartEngine()
		{
			// If the engine controller's object is inactive, the call does nothing and
			// playingEngineSound keeps its value.
			if (_engineSoundController.gameObject.activeInHierarchy)
			{
				_engineSoundController.Play(masterController);
				playingEngineSound = true;
			}
		}
		public void OnStopEngine()
		{
			if (_engineSoundController.gameObject.activeInHierarchy)
			{
				_engineSoundController.PlayFinish(masterController);
				playingEngineSound = false;
			}
		}

		public void OnStartAcceleration()
		{
			if (_engineSoundController.gameObject.activeInHierarchy && _accelerationSoundController.gameObject.activeInHierarchy)
			{
				// The engine keeps playing but silently while the acceleration sound runs; its
				// volume is kept for the stop call.
				engineSoundVolume = _engineSoundController.CurrentSource.volume;
				_engineSoundController.CurrentSource.volume = 0;
				_accelerationSoundController.Play(masterController);
			}
		}
		public void OnStopAcceleration()
		{
			if (_engineSoundController.gameObject.activeInHierarchy && _accelerationSoundController.gameObject.activeInHierarchy)
			{
				_engineSoundController.CurrentSource.volume = engineSoundVolume;
				_accelerationSoundController.PlayFinish(masterController);
			}
		}

		public void OnStartRotate()
		{
			// Also needs this object active, because the smooth path starts a coroutine on it.
			if (!playingRotateSound && gameObject.activeInHierarchy)
			{
				if (playingEngineSound)
				{
					OnSmoothStartRotate();
				}
				else
				{
					rotateSoundController.Play();
				}
				playingRotateSound = true;
			}
		}
		public void OnStopRotate()
		{
			if (gameObject.activeInHierarchy)
			{
				// Unlike start, there is no playingRotateSound check, so every stop call runs the
				// finish or fade-out.
				if (playingEngineSound)
				{
					OnSmoothStopRotate();
				}
				else
				{
					rotateSoundController.PlayFinish();
				}
				playingRotateSound = false;
			}
		}

		/// <summary>
		/// Shared by both smooth methods. Stopping it before starting a new fade keeps two fades
		/// from fighting over the same source volume.
		/// </summary>
		Coroutine setVolumeRoutine;

		public void OnSmoothStartRotate()
		{
			if (gameObject.activeInHierarchy)
			{
				// Restarts the loop clip with zero delay so the fade-in has a sound to act on.
				rotateSoundController.PlayLoopImmediately(masterController);

				if (setVolumeRoutine != null)
					StopCoroutine(setVolumeRoutine);

				// Peak volume is loopEntryVolume times the global sound setting; for example, 0.8
				// × 0.5 peaks at 0.4.
				setVolumeRoutine = StartCoroutine(SetVolumeByCurve(
					rotateSoundController.CurrentSource,
					_rotateSoundAppearance, rotateSoundController.loopEntryVolume * Share.Sound.SoundValue, _rotateSoundAppearanceDuration, null));
				playingRotateSound = true;
			}
		}
		public void OnSmoothStopRotate()
		{
			if (gameObject.activeInHierarchy)
			{
				if (setVolumeRoutine != null)
					StopCoroutine(setVolumeRoutine);

				// Fades from the current volume, so a fade-out that interrupts a fade-in starts
				// from wherever that fade-in had reached.
				setVolumeRoutine = StartCoroutine(SetVolumeByCurve(
					rotateSoundController.CurrentSource,
					_rotateSoundDamping, rotateSoundController.CurrentSource.volume, _rotateSoundDampingDuration,
					rotateSoundController.ForceStop));
				playingRotateSound = false;
			}
		}
	}
}
