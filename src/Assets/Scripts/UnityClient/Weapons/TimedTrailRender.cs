using UnityEngine;

namespace UnityClient.Weapons
{
	/// <summary>
	/// Timed trail render.
	/// </summary>
	public class TimedTrailRender : MonoBehaviour
	{
	}
}
