/*
 * Draws a bullet trail as a quad that stretches from the point where Reset was last called back to
 * its moving parent, rolling each frame to face the main camera. Reset must run first, because it
 * initialises the colour component and starts the follow loop. OnDestroyParent detaches the trail
 * and fades it out, then reattaches it or destroys it.
 */
using System.Collections;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Effects
{
	class BulletTrailController : MonoBehaviour
	{
		const float _changeAlphaStep = 0.05f;

		Vector3 _startPos;
		float _yScale;
		float _prevAngle;
		EffectColorComponent _colorComp;
		Transform _parent;
		bool _inited;

		void LateUpdate()
		{
			_colorComp.LateUpdate(Time.deltaTime);
		}

		void OnDestroy()
		{
			_colorComp.OnDestroy();
		}

		void Init()
		{
			if (_inited)
				return;
			_yScale = transform.localScale.y;
			_colorComp = new EffectColorComponent(gameObject, _changeAlphaStep, 0, true, false);
			_parent = transform.parent;
			_inited = true;
		}

		IEnumerator FollowRoutine()
		{
			while(true)
			{
				var dist = Vector3.Distance(transform.position, _startPos);
				transform.localScale = new Vector3(dist, _yScale, 1);
				// Scaling the length to dist and shifting it back by half makes the quad span from
				// the start point to the parent.
				transform.localPosition = new Vector3(0, 0, -dist /2);

				var cameraOffset = Camera.main.transform.position - transform.position;
				var angle = 90 - VectorUtils.AngleBetweenVectors(Vector3.Cross(transform.right, Vector3.up), cameraOffset);
				// Rotation is applied as the change from the previous angle, because Rotate is
				// cumulative.
				transform.Rotate(Vector3.left, angle - _prevAngle, Space.Self);
				_prevAngle = angle;

				yield return null;
			}
		}

		IEnumerator DisappearingRoutine(float duration)
		{
			transform.parent = null;
			var startTime = Time.time;
			while(Time.time < startTime + duration)
			{
				var progr = (Time.time - startTime) / duration;
				// Intensity falls linearly; for example, 0.15 s into a 0.3 s fade it is 0.5.
				_colorComp.SetIntensity(1 - progr);
				yield return null;
			}
			// Reattaches if the parent still exists, otherwise the orphaned trail destroys itself.
			if (_parent)
			{
				transform.parent = _parent;
			}
			else
			{
				Destroy(gameObject);
			}
		}

		public void Reset()
		{
			if (!_inited)
				Init();
			transform.parent = _parent;
			StopAllCoroutines();
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.Euler(new Vector3(90, -90, 0));
			transform.localScale = new Vector3(0.1f, _yScale, 1);
			_colorComp.SetIntensity(1);
			_startPos = transform.position;
			_prevAngle = 0;
			StartCoroutine(FollowRoutine());
		}

		public void SetColor(Color color)
		{
			_colorComp.SetColor(color, true);
		}

		public void OnDestroyParent()
		{
			StopAllCoroutines();
			StartCoroutine(DisappearingRoutine(0.3f));
		}
	}
}
