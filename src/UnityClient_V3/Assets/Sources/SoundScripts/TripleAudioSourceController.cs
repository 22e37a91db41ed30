/*
 * Extends AudioSourceController into an entry, loop and finish sequence. The entry clip is the
 * base clipEntry, and the loop and finish clips are serialized here. The coroutine that PlayClip
 * returns for the loop is kept in loopCoroutine, and both finish paths and ForceStop stop it.
 * isPlaying is true from the start of the loop until a finish or ForceStop. Duration adds the
 * finish clip's delay and length to the base value.
 */
using System;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.SoundScripts
{
	public class TripleAudioSourceController : AudioSourceController
	{
		[SerializeField]
		AudioEntry loopClipEntry;
		[SerializeField]
		AudioEntry finishClipEntry;

		bool _isPlaying;
		public bool isPlaying
		{
			get
			{
				return _isPlaying;
			}
			private set
			{
				_isPlaying = value;
			}
		}

		public float loopEntryVolume { get { return loopClipEntry.volume; } }

		Coroutine loopCoroutine = null;

		/// <summary>
		/// Stops the loop coroutine before playing the finish clip, so the loop does not keep
		/// running over it. Whether the finish clip destroys its object afterwards depends on the
		/// base class's destroyAfterPlay.
		/// </summary>
		private void PlayFinish(AudioSource source)
		{
			if (loopCoroutine != null)
			{
				StopCoroutine(loopCoroutine);
				loopCoroutine = null;
			}

			PlayClip(source, finishClipEntry, false, destroyAfterPlay);
			isPlaying = false;
		}

		protected void PlayLoop(SoundContainer audioSourceContainer, AudioEntry loopClipEntry)
		{
			var source = GetSource(audioSourceContainer, loopClipEntry.sourceType);
			loopCoroutine = PlayClip(source, loopClipEntry, true, false);
			isPlaying = true;
		}

		/// <summary>
		/// Returns 0 if no finish entry or clip is set, or if reading it throws; otherwise returns
		/// the clip's length in seconds.
		/// </summary>
		protected override float FinishClipDuration()
		{
			try
			{
				if (finishClipEntry == null || finishClipEntry.clip == null)
				{
					this.LogInfo("finish clip entry doesn't set for obj {0}", this.name);
					return 0;
				}
				else
				{
					this.LogInfo("finish clip length {0}", finishClipEntry.clip.length);
					return finishClipEntry.clip.length;
				}
			}
			catch (Exception ex)
			{
				this.LogInfo("exception while getting finish clip duration, stack {0}", ex.StackTrace);
				return 0f;
			}
		}

		/// <summary>
		/// Starts the entry clip and the loop in the same call; the loop entry keeps its serialized
		/// delay.
		/// </summary>
		public override void Play(SoundContainer audioSourceContainer = null)
		{
			var mainSource = GetSource(audioSourceContainer, clipEntry.sourceType);
			PlayClip(mainSource, clipEntry, false, false);
			PlayLoop(audioSourceContainer, loopClipEntry);
		}
		public void PlayLoopImmediately(PlayerScripts.Player audioSourcePlayer)
		{
			// A copy of the loop entry with zero delay, so the loop starts at once.
			var immediatLoopClip = new AudioEntry(loopClipEntry.clip, loopClipEntry.sourceType, loopClipEntry.volume, 0);
			PlayLoop(audioSourcePlayer, immediatLoopClip);
		}

		public void PlayFinish(PlayerScripts.Player audioSourcePlayer)
		{
			var source = GetSource(audioSourcePlayer, finishClipEntry.sourceType);
			PlayFinish(source);
		}
		/// <summary>
		/// Passes a null container, which leaves the choice of source to GetSource.
		/// </summary>
		public void PlayFinish()
		{
			var source = GetSource(null, finishClipEntry.sourceType);
			PlayFinish(source);
		}
		/// <summary>
		/// Unlike PlayFinish, this plays no finish clip and stops CurrentSource outright.
		/// </summary>
		public void ForceStop()
		{
			if (loopCoroutine != null)
			{
				StopCoroutine(loopCoroutine);
				loopCoroutine = null;
			}
			isPlaying = false;
			CurrentSource.Stop();
		}
		public override float Duration()
		{
			// For example, base 2.0 plus delay 0.5 plus a 1.0 s finish clip gives 3.5.
			return base.Duration() + finishClipEntry.delay + EntryClipDuration(finishClipEntry);
		}
	}
}
