/*
 * Declares a component type with no fields or methods.
 */
using UnityEngine;

namespace UnityClient.SceneScripts
{
	public class Vulcan : MonoBehaviour
	{
	}
}
