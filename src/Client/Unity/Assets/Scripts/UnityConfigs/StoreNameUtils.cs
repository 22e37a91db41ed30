/*
 * Converts a store name to its string; only GooglePlay maps, and any other name logs an error and
 * returns null.
 */
using UnityEngine;

namespace UnityClient.Configs
{
	internal static class StoreNameUtils
	{
		internal static string String(this StoreName name)
		{
			switch (name)
			{
				case StoreName.GooglePlay:
					return "GooglePlay";
			}

			Debug.LogErrorFormat("unexpected store name for getting string {0}", name);
			return null;
		}
	}
}
