/*
 * Plays a currency value change: the label controller animates its text while the icon pulses from
 * minIconScale up to maxIconScale over the first half of the icon duration and back down over the
 * second half, stepping on fixed updates. Starting again stops the previous pulse first.
 */
using System.Collections;
using UnityClient.GUI_Scripts.Garage;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Animation
{
	internal class LabelChangingAnimation : MonoBehaviour
	{
		[SerializeField]
		private GameObject icon;
		[SerializeField]
		private CurrencyLabelController labelController;
		[SerializeField]
		private float minIconScale;
		[SerializeField]
		private float maxIconScale;

		private Coroutine coroutine;

		private IEnumerator AnimateIconRoutine(float duration)
		{
			if (!icon)
			{
				yield break;
			}

			var startTime = Time.time;
			var firstPhaseDur = duration/2f;
			while (Time.time - startTime < firstPhaseDur)
			{
				var progr = Mathf.Clamp01((Time.time - startTime) / firstPhaseDur);
				// With duration 1, min 1 and max 1.3, at 0.25 s progress is 0.5 and the scale is
				// 1.15.
				icon.transform.localScale = Vector3.one*Mathf.Lerp(minIconScale, maxIconScale, progr);
				yield return new WaitForFixedUpdate();
			}
			icon.transform.localScale = Vector3.one * maxIconScale;

			// The second phase measures time from the midpoint; the snap after each loop puts the
			// scale exactly at that phase's end value.
			startTime += firstPhaseDur;
			var secondPhaseDur = duration - firstPhaseDur;
			while (Time.time - startTime < secondPhaseDur)
			{
				var progr = Mathf.Clamp01((Time.time - startTime) / secondPhaseDur);
				icon.transform.localScale = Vector3.one * Mathf.Lerp(maxIconScale, minIconScale, progr);
				yield return new WaitForFixedUpdate();
			}
			icon.transform.localScale = Vector3.one*minIconScale;
		}

		private void AnimateIcon(float duration)
		{
			if(coroutine!=null)
				StopCoroutine(coroutine);
			coroutine = StartCoroutine(AnimateIconRoutine(duration));
		}

		public void StartAnimation(float textAnimDuration, float iconAnimDuration)
		{
			labelController.AnimateUpdateValue(textAnimDuration);
			AnimateIcon(iconAnimDuration);
		}
	}
}
