/*
 * Base component for area effects whose behaviour does not depend on distance from their origin.
 * SetParams stores a lifetime and passes the radius to the subclass. Start then plays the optional
 * sound and schedules self-destruction after that lifetime.
 */
using System;
using System.Collections;
using TorriRex.Model.Config;
using TorriRex.Model.Configs;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityEngine;

namespace UnityClient.Effects.Abilities
{
	// Abstract class for all ability scripts without behaviour, which depends from distance to it-s origin point.
	abstract class AOEAbility : MonoBehaviour, BlankableAbility
	{
		[SerializeField] private AudioSourceController audioController;
		[SerializeField] private float defaultDuration;

		private TimeSpan _duration;
		
		/// <summary>
		/// Start reads _duration, so SetParams must run before the first frame. Otherwise the
		/// default zero TimeSpan is used as the lifetime.
		/// </summary>
		protected virtual void Start()
		{
			if (audioController)
			{
				audioController.Play();
			}
			StartCoroutine(SetDestroy(_duration));
		}

		IEnumerator SetDestroy(TimeSpan delay)
		{
			yield return new WaitForSeconds((float) delay.TotalSeconds);
			DestroyThis();
		}

		/// <summary>
		/// A triple audio controller plays its finish sound before the audio is detached from the
		/// parent. After that the effect object itself is destroyed.
		/// </summary>
		private void DestroyThis()
		{
			if (audioController)
			{
				var tripleController = audioController as TripleAudioSourceController;
				if (tripleController != null)
				{
					tripleController.PlayFinish();
				}
				audioController.OnDestroyParent();
			}
			Destroy(gameObject);
		}


		public void SetParams(AbilityId abilityId, int shellId, TimeSpan? duration, float radius, bool isBlank)
		{
			// A null duration falls back to the inspector value in seconds, so defaultDuration 2
			// gives two seconds.
			_duration = duration ?? TimeSpan.FromSeconds(defaultDuration);
			SetRadius(radius);
		}

        protected abstract void SetRadius(float radius);

	    public void MarkAsBlank()
	    {
	    }
	}
}
