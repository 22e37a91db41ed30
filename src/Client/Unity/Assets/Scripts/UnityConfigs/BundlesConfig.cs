/*
 * Holds the asset bundle collections for ships, atlases, sounds, music and scenes, each keyed by a
 * typed id. Each typed entry class only fixes the key type of the generic Entry, and each bundle
 * class adds a typed getter over GetObj or GetUnityObj. The Ships, Atlases, Sounds and Music
 * properties return DevelopManager's fake bundles when UseFakeBundles is on. CanLoadScene and
 * DebugBundlesStates read the serialized collections directly. AtlasesConfig reads Atlases for its
 * HD atlases.
 */
using TorriRex.Model.Config;
using UnityClient.Managers;
using UnityEngine;
using System;
using UnityClient.Utility;

namespace UnityClient.Configs
{
    internal class BundlesConfig : MonoBehaviour
    {
        public enum ShipType
        {
            Garage,
            InGame
        }

        [Serializable]
        public struct BundleShipId
        {
            public ShipId Id;
            public ShipType Type;

            public override string ToString()
            {
                return string.Format("id: {0}, type: {1}", Id, Type);
            }
        }

        #region included config entries
        [Serializable]
        public class ShipEntry : UnityConfigsUtils.Entry<BundleShipId>
        {
            public ShipEntry(ShipId shipId, ShipType shipType, string path) : base(new BundleShipId() { Id = shipId, Type = shipType }, path)
            {
            }
        }

        [Serializable]
        public class ShipBundles : BundlesEntry<ShipEntry, BundleShipId>
        {
            /// <summary>
            /// Not serialized, so it starts false each time the object is loaded.
            /// </summary>
            [NonSerialized]
            private bool _isInited;

            public virtual GameObject GetObj(ShipId shipId, ShipType shipType)
            {
                return GetObj(new BundleShipId() { Id = shipId, Type = shipType });
            }

            /// <summary>
            /// A logged-in user still in the tutorial may load as soon as the base check passes.
            /// Otherwise the bundles must be loaded, and on WebGL with the temp-init flag they must
            /// also be inited.
            /// </summary>
            public override bool CanLoadScene(GameScene scene)
            {
                return base.CanLoadScene(scene) && 
                    ((Share.Client.User != null && !Share.Client.User.IsTutorialDone) // tutorial doesnt need init
                        || 
                    (IsLoaded() && (_isInited || !UnityConfigs.Bundles.TempInitRequired))); // or we need to init normal bundles
            }

            public override bool IsLoaded()
            {
                return base.IsLoaded();
            }
        }


        [Serializable]
        public class AtlasEntry : UnityConfigsUtils.Entry<AtlasesConfig.AtlasType>
        {
            public AtlasEntry(AtlasesConfig.AtlasType type, string path) : base(type, path)
            {
            }
        }

        [Serializable]
        public class AtlasBundles : BundlesEntry<AtlasEntry, AtlasesConfig.AtlasType>
        {
            /// <summary>
            /// Returns null when no object is found or it has no UIAtlas. AtlasesConfig then keeps
            /// the reference atlas's current replacement.
            /// </summary>
            public virtual UIAtlas GetAtlas(AtlasesConfig.AtlasType type)
            {
                GameObject go = GetObj(type);
                return (go) ? go.GetComponent<UIAtlas>() : null;
            }
        }


        [Serializable]
        public class TutorialEntry : UnityConfigsUtils.Entry<TutorialSceneManager.TutorialStuffType>
        {
            public TutorialEntry(TutorialSceneManager.TutorialStuffType type, string path) : base(type, path)
            {
            }
        }

        [Serializable]
        public class TutorialBundles : BundlesEntry<TutorialEntry, TutorialSceneManager.TutorialStuffType>
        {
        }


        [Serializable]
        public class SoundEntry : UnityConfigsUtils.Entry<AudioConfig.SoundEntry>
        {
            public SoundEntry(AudioConfig.SoundEntry type, string path) : base(type, path)
            {
            }
        }

        [Serializable]
        public class SoundBundles : BundlesEntry<SoundEntry, AudioConfig.SoundEntry>
        {
            /// <summary>
            /// The direct cast throws InvalidCastException if the bundle object is not an
            /// AudioClip. A null object comes back as null.
            /// </summary>
            public virtual AudioClip GetClip(AudioConfig.SoundEntry type)
            {
                return (AudioClip)GetUnityObj(type);
            }
        }


        [Serializable]
        public class MusicEntry : UnityConfigsUtils.Entry<AudioConfig.MusicEntry>
        {
            public MusicEntry(AudioConfig.MusicEntry type, string path) : base(type, path)
            {
            }
        }

        [Serializable]
        public class MusicBundles : BundlesEntry<MusicEntry, AudioConfig.MusicEntry>
        {
            public virtual AudioClip GetClip(AudioConfig.MusicEntry type)
            {
                return (AudioClip)GetUnityObj(type);
            }
        }


        #endregion

        #region inspector visible

        [SerializeField] private int _version;

        [HeaderAttribute("Записи конфига настраивать только через кнопки RebuildFromCode!")]
        [SerializeField] private ShipBundles _shipBundles;
        [SerializeField] private AtlasBundles _atlasBundles;
        [SerializeField] private SoundBundles _soundBundles;
        [SerializeField] private MusicBundles _musicBundles;
        [SerializeField] private SceneBundles _sceneBundles;


        [SerializeField]
        [Tooltip("LocalDownloadOutOfCache")]
        public bool LocalDownloadOutOfCache;

        #region Scripts callable

        [Header("_______________________________________________________________________________")]
        [InspectorButton("RebuildFromCode")]
        [SerializeField] private bool _rebuildFromCode;

        [InspectorButton("DebugBundlesStates")]
        [SerializeField] private bool _debugBundlesStates;

        #endregion

        #region Devs callable

        [Header("_______________________________________________________________________________")]
        [Tooltip("TempInitRequiredForWebGL")]
        [SerializeField] private bool _tempInitRequiredForWebGL = true;
        #endregion
        #endregion

        #region Propetries

        public int Version
        {
            get { return _version; }
        }

        public ShipBundles Ships
        {
            // Fake bundles replace only what callers get through these properties, not what
            // CanLoadScene checks.
            get { return (DevelopManager.UseFakeBundles) ? DevelopManager.FakeBundles.ShipBundles : _shipBundles; }
        }

        public AtlasBundles Atlases
        {
            get { return (DevelopManager.UseFakeBundles) ? DevelopManager.FakeBundles.AtlasBundles : _atlasBundles; }
        }

        public SoundBundles Sounds
        {
            get { return (DevelopManager.UseFakeBundles) ? DevelopManager.FakeBundles.SoundBundles : _soundBundles; }
        }

        public MusicBundles Music
        {
            get { return (DevelopManager.UseFakeBundles) ? DevelopManager.FakeBundles.MusicBundles : _musicBundles; }
        }

        /// <summary>
        /// No fake branch, so scenes always come from the serialized collection.
        /// </summary>
        public SceneBundles Scenes
        {
            get { return _sceneBundles; }
        }

        /// <summary>
        /// True only on WebGL while the flag is on, and the flag defaults to true. That makes
        /// ShipBundles.CanLoadScene wait for the init step there.
        /// </summary>
        public bool TempInitRequired
        {
            get { return _tempInitRequiredForWebGL && DevelopManager.CurrentPlatform == TargetPlatform.WebGL; }
        }

        /// <summary>
        /// Every collection must agree. The &amp;&amp; chain stops at the first one that refuses.
        /// </summary>
        public bool CanLoadScene(GameScene scene)
        {
            return _shipBundles.CanLoadScene(scene)
                && _atlasBundles.CanLoadScene(scene)
                && _soundBundles.CanLoadScene(scene)
                && _musicBundles.CanLoadScene(scene)
                && _sceneBundles.CanLoadScene(scene);
        }

        #endregion

        #region Inspector callable

        /// <summary>
        /// Reports the serialized collections even when fake bundles are active.
        /// </summary>
        public void DebugBundlesStates()
        {
            Debug.LogFormat("bundles states: ships {0}, atlases {1}, sound {2}, music {3}, tut scene {4}, all scenes {5}",
                _shipBundles.IsLoaded(),
                _atlasBundles.IsLoaded(),
                _soundBundles.IsLoaded(),
                _musicBundles.IsLoaded(),
                _sceneBundles.IsTutorialLoaded(),
                _sceneBundles.IsBattleScenesLoaded());
        }

        #endregion
    }
}
