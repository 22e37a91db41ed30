using UnityEngine;

namespace Unity.Utils
{
	/// <summary> Vector helpers of the camera movers. </summary>
	public static class VectorUtils
	{
		/// <summary> The angle in degrees from one vector to the other, positive counter-clockwise, in (-180, 180]. </summary>
		public static float SignedAngle(Vector2 from, Vector2 to)
		{
			var cross = from.x * to.y - from.y * to.x;
			var dot = from.x * to.x + from.y * to.y;
			return Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;
		}
	}
}
