using UnityEngine;

namespace UnityClient.Effects.Abilities
{
	/// <summary>An ability shell aimed at an object or at a point.</summary>
	public interface TargetableAbility
	{
		void SetTarget(Transform targetTransform);
		void SetTarget(Vector3 targetPosition);
	}
}
