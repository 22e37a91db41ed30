/*
 * On Awake, warms up each listed ShaderVariantCollection that is not already warmed up, logging
 * its name either way. The Button attribute names WarmUpAll so it can also be triggered from the
 * inspector.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Shaders
{
	public class ShaderVariantsWarmUp : MonoBehaviour
	{
		[Button("WarmUpAll", "Warm-Up All Variants", -1)]
		public Boolean warmUpAllBtn;
		[ShaderCollectionWithWarmUp(false, "Warm-Up", 0, 5)]
		public List<ShaderVariantCollection> shaderVariantCollections = new List<ShaderVariantCollection>() { };

		public void WarmUpAll()
		{
			int len = shaderVariantCollections.Count;
			ShaderVariantCollection sc;
			for (int i = 0; i < len; ++i)
			{
				sc = shaderVariantCollections[i];
				// Collections already warmed up are skipped, so repeated calls only log.
				if (sc.isWarmedUp)
				{
					Debug.Log("Shader Collection is already Warmed-Up: " + sc.name);
					continue;
				}
				sc.WarmUp();
				Debug.Log("Shader Collection Warmed-Up: " + sc.name);
			}
		}

		void Awake()
		{
			WarmUpAll();
		}
	}
}
