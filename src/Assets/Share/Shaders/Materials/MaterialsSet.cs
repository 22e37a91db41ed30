/*
 * Empty component class, listed in the Add Component menu under Shader Scripts/Materials/Set.
 */
using WELVALIO.Extensions;
using UnityEngine;

namespace Shaders.Materials {
	[AddComponentMenu("Shader Scripts/Materials/Set")]
	public class MaterialsSetComponent : MonoBehaviour {
	}
}
