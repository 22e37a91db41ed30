/*
 * Runs once per object: the first Activate snaps the object to hidingPos, then a coroutine slides
 * it to desiredPos over timeEmergency seconds. Each frame's progress is reshaped by the emerge
 * curve of the tutorial scene manager.
 */
using System.Collections;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityClient.Controllers
{
	public class EmergeController : MonoBehaviour
	{
		[SerializeField]
		private Vector3 hidingPos;
		[SerializeField]
		private Vector3 desiredPos;
		[SerializeField]
		private float timeEmergency;
		private bool activatedBefore;

		private IEnumerator Emerge()
		{
			// The current game scene must be a TutorialSceneManager, because the loop reads its
			// curve.
			var sceneManager = Share.GameScene as TutorialSceneManager;
			var startTime = Time.time;
			var startPos = transform.position;
			while (Time.time < startTime + timeEmergency)
			{
				// Linear progress from 0 to 1, e.g. timeEmergency 2 with 1 s elapsed gives 0.5,
				// before the curve is applied.
				var t = (Time.time - startTime)/timeEmergency;
				var val = sceneManager.emergeCurve.Evaluate(t);
				transform.position = Vector3.Lerp(startPos, desiredPos, val);
				yield return null;
			}
			// The last frame usually stops short of t = 1, so the end position is set exactly.
			transform.position = desiredPos;
		}

		public void Hide()
		{
			transform.position = hidingPos;
		}

		public void Activate()
		{
			if (!activatedBefore)
			{
				Hide();
				activatedBefore = true;
				StartCoroutine(Emerge());
			}
		}
	}
}
