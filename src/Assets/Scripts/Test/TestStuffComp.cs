/*
 * Timed scene switches. ApplyMaterialAfterDelay gives one shared material to a list of renderers
 * after a delay, and its component starts that coroutine in Start. SwitchAfterDelay deactivates
 * one list of objects and activates another. Both log the time before and after the wait.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace GalvoRia
{
	[Serializable]
	public class ApplyMaterialAfterDelay
	{

		public Material material;
		public List<MeshRenderer> applyTo;
		/// <summary>
		/// Seconds, passed to WaitForSeconds, which uses scaled game time.
		/// </summary>
		public int delay = 10;

		public void ChangeMaterials()
		{
			int l = applyTo.Count;
			for (int i = 0; i < l; ++i)
				applyTo[i].sharedMaterial = material;
		}
		public IEnumerator ChangeMaterialsAfterDelay()
		{
			Debug.Log(Time.time);
			yield return new WaitForSeconds(delay);
			Debug.Log(Time.time);
			ChangeMaterials();
		}
	}
	public class ApplyMaterialAfterDelay_Comp : MonoBehaviour
	{
		public ApplyMaterialAfterDelay applyMaterialAfterDelay;
		#region private methods

		public void Start()
		{
			StartCoroutine(applyMaterialAfterDelay.ChangeMaterialsAfterDelay());
		}
	}
	#endregion



	/// <summary>
	/// Disable / Enable multiple GameObjects after delay.
	/// </summary>
	[Serializable]
	public class SwitchAfterDelay
	{
		public List<GameObject> toDisable;
		public List<GameObject> toEnable;
		public int delay = 10;

		public void SwitchEnabled()
		{
			int l = toDisable.Count;
			for (int i = 0; i < l; ++i)
				toDisable[i].SetActive(false);

			l = toEnable.Count;
			for (int i = 0; i < l; ++i)
				toEnable[i].SetActive(true);
			// Swapping the lists means the next call reverses the switch, so repeated calls toggle
			// between the two sets.
			var swap = toDisable;
			toDisable = toEnable;
			toEnable = swap;
		}
		/// <summary>
		/// Does nothing until it is run with StartCoroutine on some MonoBehaviour.
		/// </summary>
		public IEnumerator SwitchWithDelay()
		{
			Debug.Log(Time.time);
			yield return new WaitForSeconds(delay);
			Debug.Log(Time.time);
			SwitchEnabled();
		}
	}
}
