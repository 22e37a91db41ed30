/*
 * A lazily loaded singleton prefab from Resources that holds references to the client's config
 * components. Every static accessor except UnityInstances goes through Instance, which loads the
 * prefab on first use. Loading tries the fixed path first, then takes the first match found
 * anywhere under Resources and warns about it.
 */
using System;
using UnityClient.Managers;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityClient.Configs
{
	internal class UnityConfigs: MonoBehaviour
	{
		private const string PrefabPath = "UnityConfig";

		[SerializeField] private SpriteNamesConfig _spriteNamesConfig;
		[SerializeField] private AtlasesConfig _atlasesConfig;
		[SerializeField] private LabelSettingsConfig _labelsConfig;
		[SerializeField] private SpritesConfig _spritesConfig;
		[SerializeField] private AudioConfig _audioConfig;
		[SerializeField] private BundlesConfig _bundlesConfig;
		[SerializeField] private CursorManager _cursorManager;

		private static UnityConfigs _instance;

		public static UnityConfigs Instance
		{
			get
			{
				// The Unity object test also treats a destroyed instance as missing, so the next
				// access loads it again.
				if (!_instance)
					Init();

				return _instance;
			}
		}

		public static SpriteNamesConfig SpriteNames
		{
			get { return Instance._spriteNamesConfig; }
		}

		public static AtlasesConfig Atlases
		{
			get { return Instance._atlasesConfig; }
		}

		public static LabelSettingsConfig LabelSettings
		{
			get { return Instance._labelsConfig; }
		}

		public static SpritesConfig Sprites
		{
			get { return Instance._spritesConfig; }
		}

		public static AudioConfig Audio
		{
			get { return Instance._audioConfig; }
		}

		public static BundlesConfig Bundles
		{
			get { return Instance._bundlesConfig; }
		}

		/// <summary>
		/// Comes from the current game scene rather than the prefab, and is null when no scene is
		/// set.
		/// </summary>
		public static UnityInstancesConfig UnityInstances
		{
			get { return Share.GameScene == null ? null : Share.GameScene.InstancesConfig; }
		}

		public static CursorManager CursorManager
		{
			get { return Instance._cursorManager; }
		}
		
		private static void Init()
		{
			// A missing prefab at the expected path triggers a search of the whole Resources
			// folder.
			_instance = Resources.Load<UnityConfigs>(PrefabPath);
			if (!_instance)
			{
				// An empty path makes LoadAll search all of Resources.
				var configs = Resources.LoadAll<UnityConfigs>(string.Empty);
				if (configs.Length == 0)
				{
					// _instance stays null, so every later Instance access repeats the search.
					Debug.LogWarning("not found unity configs in resources folder");
				}
				else
				{
					// The first match is used either way; the two warnings only tell apart a
					// single misplaced prefab from several candidates.
					_instance = configs[0];
					if (configs.Length == 1)
						Debug.LogWarning("found unity configs has unexpected path, expected path: " + PrefabPath);
					else
						Debug.LogWarning("found several unity configs in resources path, but not found prefab by path " +
							PrefabPath);
				}
			}
		}
	}
}
