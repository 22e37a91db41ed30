/*
 * Breaks a destroyed object into parts: each part with a Rigidbody gets one random impulse, and
 * the whole object is destroyed after timeToLive seconds.
 */
using System.Collections;
using UnityEngine;

namespace UnityClient.Effects
{
	public class DeathExplosion : MonoBehaviour
	{
		[SerializeField]
		private GameObject[] deadParts;

		[SerializeField]
		float force;

		[SerializeField]
		private float timeToLive = 2;

		[SerializeField]
		private float directionScatter = 10;

		private IEnumerator Start ()
		{
			this.AddForceToParts();

			yield return new WaitForSeconds(this.timeToLive);
			Object.Destroy(this.gameObject);
		}

		private void AddForceToParts()
		{
			foreach (var part in this.deadParts)
			{
				var rb = part.GetComponent<Rigidbody>();
				if (rb)
				{
					rb.AddForce(CalcRandomDirection() * this.force, ForceMode.Impulse);
				}
			}
		}

		private Vector3 CalcRandomDirection()
		{
			// Components are independent, so both the direction and the length of the impulse
			// vary, up to about 1.73 times directionScatter times force.
			return new Vector3(
				Random.Range(-directionScatter, directionScatter),
				Random.Range(-directionScatter, directionScatter),
				Random.Range(-directionScatter, directionScatter)
			);
		}
	}
}
