/*
 * When this component's Start runs, it starts the assigned SwitchAfterDelay's coroutine once.
 */
using UnityEngine;

namespace GalvoRia
{
	public class SwitchAfterDelay_Comp : MonoBehaviour 
	{
		public SwitchAfterDelay switchAfterDelay;

		void Start()
		{
			StartCoroutine (switchAfterDelay.SwitchWithDelay ());
		}
	}
}
