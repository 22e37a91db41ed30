/*
 * Works like the triple source controller, except that each Play draws its loop clip at random
 * from a serialized pool. The file also declares SoundClipWithParams, a serializable pairing of a
 * clip with a volume from 0 to 1.
 */
using System;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.SoundScripts
{
	public class PooledTripleSourceController : TripleAudioSourceController
	{
		[Serializable]
		private class AudioEntriesPool
		{
			[SerializeField]
			ClipEntry[] loopEntries;
			[SerializeField]
			MainSoundManager.AudioSourceType loopSourceType;
			[SerializeField]
			private int loopDelay;

			public AudioSourceController.AudioEntry GetLoopEntry()
			{
				// Random.Range with int arguments excludes the upper bound, so every index from 0
				// to Length-1 can be drawn. An empty array makes the index access throw.
				var clipEntry = loopEntries[UnityEngine.Random.Range(0, loopEntries.Length)];
				return new AudioSourceController.AudioEntry(clipEntry.clip, loopSourceType, clipEntry.volume, loopDelay);
			}
		}

		[SerializeField]
		AudioEntriesPool loopClipsPool;

		/// <summary>
		/// The entry clip plays on the main source, then a freshly drawn loop entry starts through
		/// PlayLoop.
		/// </summary>
		public override void Play(SoundContainer audioSourceContainer)
		{
			var mainSource = GetSource(audioSourceContainer, clipEntry.sourceType);
			PlayClip(mainSource, clipEntry, false, false);
			PlayLoop(audioSourceContainer, loopClipsPool.GetLoopEntry());
		}
	}

	[Serializable]
	public class SoundClipWithParams
	{
		[SerializeField]
		private string audiClipName;
		public AudioClip audioClip;
		[Range(0, 1)]
		public float volume = 1f;
	}
}
