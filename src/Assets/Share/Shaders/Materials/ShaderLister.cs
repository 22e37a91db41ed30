/*
 * Empty component class, listed in the Add Component menu as Shader Scripts/Materials/Lister -
 * Shader.
 */
using UnityEngine;

namespace Shaders.Materials {
	[AddComponentMenu("Shader Scripts/Materials/Lister - Shader")]
	public class ShaderListerComponent : MonoBehaviour {
	}
}
