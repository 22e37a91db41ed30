/*
 * Component that only keeps references to an array of materials.
 */
using UnityEngine;

namespace Shaders.Materials {
	public class DummyMatLinker : MonoBehaviour {
		public Material[] materials;
	}
}
