using UnityEngine;

namespace UnityClient.SceneScripts
{
	public class UnparentThis : MonoBehaviour
	{
		// Use this for initialization
		void Start ()
		{
		    // Moves the object to the scene root. Its world position is kept.
		    transform.parent = null;
		}

		// Update is called once per frame
		void Update ()
		{
		}
	}
}
