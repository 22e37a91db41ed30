/*
 * Shows a directional pointer while the input direction is long enough, turning the object to face
 * that direction and optionally scaling it with the input's size.
 */
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Controllers
{
	internal class AttackPointerController : MonoBehaviour
	{
		[SerializeField] private Transform _pointer;
		[SerializeField] private Vector3 _maxScale = Vector3.one;

		public void PointToDir(Vector3 dir, bool scale)
		{
			// SumLength is clamped to 0..1; at 0.1 or below the pointer is hidden.
			var tScale = Mathf.Clamp01(dir.SumLength());
			if (tScale > 0.1f)
			{
				if (!_pointer.gameObject.activeSelf)
					_pointer.gameObject.SetActive(true);
				// With scale set, a clamped value of 0.5 gives half of _maxScale.
				transform.localScale = scale ? _maxScale*tScale : _maxScale;
				transform.LookAt(transform.position + dir);
			}
			else Disable();
		}

		public void Disable()
		{
			if (_pointer.gameObject.activeSelf)
				_pointer.gameObject.SetActive(false);
		}
    }
}
