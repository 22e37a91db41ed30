/*
 * Scales this transform so a fixed depth of 40 units fans out to the given cone angle, and hides
 * the area object on request.
 */
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Controllers
{
	internal class AttackAreaController : MonoBehaviour
	{
		[SerializeField]
		private Transform _area;
		private const float Length = 40f;

		public void SetAngle(float angle)
		{
			if (angle >= 180 || angle <= 0)
			{
				this.LogError("wrong angle for attack area: {0}", angle);
				return;
			}
			// Full base width of the cone at that depth: 2·40·tan(angle/2), so 90° gives 2·40·1 =
			// 80.
			var radius = 2f*Length*Mathf.Tan(angle*0.5f*Mathf.Deg2Rad);
			transform.localScale = new Vector3(radius, 1f, Length);
		}

		public void PointToDir(Vector3 dir)
		{
			
		}

		public void Disable()
		{
			if (_area.gameObject.activeSelf)
				_area.gameObject.SetActive(false);
		}
	}
}
