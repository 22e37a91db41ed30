/*
 * Sweeps a "_Progress" value from 0 toward 1 on this renderer's own material to play a gloss pass,
 * then hides the renderer. On enable a pass starts if the renderer is already visible;
 * RandomSingle also runs a loop that re-shows the renderer and restarts the pass 10 seconds after
 * the previous start it made. Both coroutines read startAnimationTime, and disabling hides the
 * renderer and stops them.
 */
using System.Collections;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Animation
{
	internal class GlossAnimation : MonoBehaviour
	{
		public enum GlossType
		{
			Custom = 0,
			RandomSingle = 1
		}
		
		[SerializeField]
		private GlossType type;
		[SerializeField]
		private Color color;
		[SerializeField]
		private float animationTime;
		[SerializeField]
		private float animationSpeed;
		
		private Renderer _renderer;
		private Material _material;
		
		private float startAnimationTime;

		private const float MIN_TIME_NEXT_RANDOM_ANIMATION = 10f;

		private void Awake()
		{
			_renderer = GetComponent<Renderer>();

			_material = _renderer.material;
			// The color is applied only when its alpha is above zero, so a fully transparent
			// serialized color leaves the material's own color.
			if (color.a > 0)
				_material.SetColor("_Color", color);
		}

		private void OnEnable()
		{
			if (_renderer.enabled)
				StartCoroutine(AnimateRoutine());
			if (type == GlossType.RandomSingle)
				StartCoroutine(CheckStartAnimationRoutine());
		}

		private void OnDisable()
		{
			_renderer.enabled = false;
			StopAllCoroutines();
		}

		private void OnDestroy()
		{
			// Destroys the per-renderer material instance that Awake obtained through
			// Renderer.material.
			Destroy(_material);
		}

		private IEnumerator AnimateRoutine()
		{
			float progr = 0f;
			// Progress is the fractional part of elapsed time times speed; with speed 0.5 it
			// reaches 0.95 at 1.9 s, and then the renderer is hidden.
			while (progr < 0.95f)
			{
				var res = (Time.time - startAnimationTime) * animationSpeed;
				progr = res - Mathf.Floor(res);
				_material.SetFloat("_Progress", progr);
				yield return null;
			}
			_renderer.enabled = false;
		}

		private IEnumerator CheckStartAnimationRoutine()
		{
			while (true)
			{
				var nextAnimTime = startAnimationTime + MIN_TIME_NEXT_RANDOM_ANIMATION;
				yield return new WaitForSeconds(Mathf.Max(0, nextAnimTime - Time.time));
				startAnimationTime = Time.time;
				_renderer.enabled = true;
				_material.SetFloat("_Progress", 0f);
				StartCoroutine(AnimateRoutine());
			}
		}
	}
}
