/*
 * Holds inspector-set data for weapon shells. Every shell has a prefab and a color; lasers add a
 * secondary color, an effect color and a width, and rocket and launcher shells add a burst prefab.
 * ShellManager keeps arrays of these per weapon type and hands them out by grade.
 */
using UnityEngine;

namespace UnityClient.Weapons
{
	/// <summary>
	/// General weapon shell element
	/// </summary>
	[System.Serializable]
	public class ShellElement
	{
		[SerializeField]
		private GameObject prefab;
		[SerializeField]
		private Color color;

		public GameObject Template()
		{
			return prefab;
		}

		public Color Color()
		{
			return color;
		}
	}


	[System.Serializable]
	public class LaserShellElement : ShellElement
	{
		private const float MIN_WIDTH = 0.0001f;
		[SerializeField]
		private Color secondaryColor;
		[SerializeField]
		private float width = 1.0f;
		[SerializeField]
		private Color _effectColor;

		public Color SecondaryColor()
		{
			return secondaryColor;
		}

		public Color EffectColor()
		{
			return _effectColor;
		}

		public float Width()
		{
			// A zero or negative width becomes 0.0001.
			return Mathf.Max(MIN_WIDTH, width);
		}
	}

	[System.Serializable]
	public class RocketShellElement : ShellElement
	{
		[SerializeField]
		private GameObject burstPrefab;

		public GameObject BurstPrefab()
		{
			return burstPrefab;
		}
	}

	[System.Serializable]
	public class LauncherShellElement : ShellElement
	{
		[SerializeField]
		private GameObject burstPrefab;

		public GameObject BurstPrefab()
		{
			return burstPrefab;
		}
	}
}
