/*
 * On Start and on each OnEnable, replaces this object's MeshRenderer material with a new Material
 * built from it, optionally enabling the same shader keywords on the copy.
 */
using UnityEngine;

namespace Shaders.Materials {
	public class ForceUniqueMaterial : MonoBehaviour {
		public bool copyKeywords = true;
		public void MakeMaterialUnique() {
			MeshRenderer comp = this.GetComponent<MeshRenderer>();
			if(comp) {
				Material srcMat = comp.material;
				Material uniqMat = new Material(srcMat);

				if(copyKeywords) {
					// Keywords are read from the renderer's current material, and each call
					// creates one more new material.
					var keywords = srcMat.shaderKeywords;
					int keywordsCnt = keywords.Length;
					for(int i = 0; i < keywordsCnt; i++) {
						uniqMat.EnableKeyword(keywords[i]);
					}
				}

				comp.material = uniqMat;
			}
		}

		private void Start() {
			MakeMaterialUnique();
		}
		private void OnEnable() {
			MakeMaterialUnique();
		}
	}
}
