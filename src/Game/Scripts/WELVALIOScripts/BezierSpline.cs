using UnityEngine;

namespace WELVALIO.Scripts
{
	/// <summary> A chain of cubic Bezier curves in the local space of its object: Points holds 3 * curves + 1 control points. </summary>
	public class BezierSpline : MonoBehaviour
	{
		public Vector3[] Points = { Vector3.zero, Vector3.right, Vector3.right * 2f, Vector3.right * 3f };

		public int CurveCount { get { return (Points.Length - 1) / 3; } }

		/// <summary> The local point at t (0 - the first point, 1 - the last) along the whole spline. </summary>
		public Vector3 GetPoint(float t)
		{
			int i;
			if (t >= 1f)
			{
				t = 1f;
				i = Points.Length - 4;
			}
			else
			{
				t = Mathf.Clamp01(t) * CurveCount;
				i = (int)t;
				t -= i;
				i *= 3;
			}
			return Bezier.GetPoint(Points[i], Points[i + 1], Points[i + 2], Points[i + 3], t);
		}
	}
}
