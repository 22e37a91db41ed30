/*
 * Maps a build platform to a short suffix string.
 */
using System;
using UnityEngine;

namespace UnityClient.Configs
{
	using Object = System.Object;

	internal static class TargetPlatformUtils
	{
		public static string Suffix(this TargetPlatform platform)
		{
			switch (platform)
			{
				case TargetPlatform.WebGL:
					return "gl";
				case TargetPlatform.WebPlayerStreamed:
					return "wp";
				case TargetPlatform.Android:
					return "a";
				// Platforms without a case get an empty suffix.
				default:
					return string.Empty;
			}
		}
	}
}
