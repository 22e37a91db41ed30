using UnityEngine;

namespace WELVALIO.Scripts
{
	/// <summary> Cubic Bezier curve maths: a point at a parameter and walking a distance along the curve. </summary>
	public static class Bezier
	{
		const int StepsPerCurve = 100;

		public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			t = Mathf.Clamp01(t);
			float u = 1f - t;
			return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
		}

		/// <summary> The parameter reached by going the distance along the curve from parameter t; 1 when the curve ends first. </summary>
		public static float GetTimeByDistance(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t, float distance)
		{
			const float step = 1f / StepsPerCurve;
			var prev = GetPoint(p0, p1, p2, p3, t);
			while (t < 1f)
			{
				var next = Mathf.Min(1f, t + step);
				var point = GetPoint(p0, p1, p2, p3, next);
				var length = (point - prev).magnitude;
				if (length >= distance)
					return length > 0 ? t + (next - t) * distance / length : next;
				distance -= length;
				prev = point;
				t = next;
			}
			return 1f;
		}
	}
}
