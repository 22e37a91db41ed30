/*
 * Supplies ship, atlas, sound and music bundle classes that never download anything. They report
 * themselves loaded, run load callbacks at once, and return objects assigned in the inspector.
 * Each nested bundles class reads its serialized data from the DevelopManager.FakeBundles instance
 * and resolves ids through FakeBundlesUtils.GetObj, which caches one object per id. The four
 * properties expose these objects as the regular BundlesConfig types, so callers handle them like
 * any other bundles.
 */
using System;
using System.Collections.Generic;
using Configs;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.Managers;
using static UnityClient.Configs.UnityConfigsUtils;
using UnityEngine;

namespace UnityClient.Configs
{
    internal class FakeBundlesConfig : MonoBehaviour
    {
        [SerializeField] private FakeShipBundlesConfigData _shipData;

        [SerializeField] private FakeAtlasBundlesConfigData _atlasesData;

        [SerializeField] private FakeSoundBundlesConfigData _soundsData;

        [SerializeField] private FakeMusicBundlesConfigData _musicData;


        /// <summary>
        /// Created once with the component and returned by the properties below, so each property
        /// always yields the same object.
        /// </summary>
        private readonly FakeShipBundles _shipBundles = new FakeShipBundles();
        private readonly FakeAtlasBundles _atlasBundles = new FakeAtlasBundles();
        private readonly FakeSoundBundles _soundBundles = new FakeSoundBundles();
        private readonly FakeMusicBundles _musicBundles = new FakeMusicBundles();

        internal BundlesConfig.ShipBundles ShipBundles
        {
            get { return _shipBundles; }
        }

        internal BundlesConfig.AtlasBundles AtlasBundles
        {
            get { return _atlasBundles; }
        }

        internal BundlesConfig.SoundBundles SoundBundles
        {
            get { return _soundBundles; }
        }

        internal BundlesConfig.MusicBundles MusicBundles
        {
            get { return _musicBundles; }
        }

        [Serializable]
        public class FakeBundlesConfigData<T1, T2> where T1 : FakeEntry<T2>
        {
            /// <summary>
            /// Searched in order by GetObj; the first entry whose id matches is used.
            /// </summary>
            public T1[] Entries;

            /// <summary>
            /// Returned for any id that has no entry in Entries.
            /// </summary>
            public UnityEngine.Object DefaultObject;
        }

        public static class FakeBundlesUtils
        {
            /// <summary>
            /// Runs the callback synchronously because nothing needs loading; a null callback is
            /// ignored.
            /// </summary>
            public static void LoadAsset(Action callback)
            {
                if (callback != null)
                    callback();
            }

            /// <summary>
            /// Fills the cache on the first request for an id, using the first matching entry's
            /// object, or DefaultObject when none matches. Later requests return the cached value,
            /// so edits to the data after that are not picked up. T3 only constrains T1 to data
            /// whose entries use id type T2.
            /// </summary>
            public static UnityEngine.Object GetObj<T1, T2, T3>(Dictionary<T2, UnityEngine.Object> cachedObjs, T1 data,
                T2 type)
                where T1 : FakeBundlesConfigData<T3, T2> where T3 : FakeEntry<T2>
            {
                if (!cachedObjs.ContainsKey(type))
                {
                    var inList = false;

                    foreach (var obj in data.Entries)
                    {
                        if (obj.Type.Equals(type))
                        {
                            inList = true;

                            cachedObjs[type] = obj.Obj;
                            break;
                        }
                    }

                    if (!inList)
                        cachedObjs[type] = data.DefaultObject;
                }

                return cachedObjs[type];
            }
        }

        [Serializable]
        public class FakeShipEntry : FakeEntry<BundlesConfig.BundleShipId>
        {
            internal FakeShipEntry(BundlesConfig.BundleShipId shipId, string path) : base(shipId, path)
            {
            }
        }

        [Serializable]
        public class FakeShipBundlesConfigData : FakeBundlesConfigData<FakeShipEntry, BundlesConfig.BundleShipId>
        {
        }

        public class FakeShipBundles : BundlesConfig.ShipBundles
        {
            private readonly Dictionary<BundlesConfig.BundleShipId, UnityEngine.Object> _cachedObjs =
                new Dictionary<BundlesConfig.BundleShipId, UnityEngine.Object>();

            public override void LoadAsset(Action callback)
            {
                FakeBundlesUtils.LoadAsset(callback);
            }

            public override bool IsLoaded()
            {
                return true;
            }

            public override bool CanLoadScene(GameScene scene)
            {
                return true;
            }

            /// <summary>
            /// The cast throws if the assigned object is not a GameObject.
            /// </summary>
            public override GameObject GetObj(BundlesConfig.BundleShipId objId)
            {
                return
                    (GameObject)
                        FakeBundlesUtils.GetObj<FakeShipBundlesConfigData, BundlesConfig.BundleShipId, FakeShipEntry>(
                            _cachedObjs, DevelopManager.FakeBundles._shipData, objId);
            }
        }

        [Serializable]
        public class FakeAtlasEntry : FakeEntry<AtlasesConfig.AtlasType>
        {
            internal FakeAtlasEntry(AtlasesConfig.AtlasType type, string path) : base(type, path)
            {
            }
        }

        [Serializable]
        public class FakeAtlasBundlesConfigData : FakeBundlesConfigData<FakeAtlasEntry, AtlasesConfig.AtlasType>
        {
        }

        [Serializable]
        public class FakeAtlasBundles : BundlesConfig.AtlasBundles
        {
            private readonly Dictionary<AtlasesConfig.AtlasType, UnityEngine.Object> _cachedObjs =
                new Dictionary<AtlasesConfig.AtlasType, UnityEngine.Object>();

            public override void LoadAsset(Action callback)
            {
                FakeBundlesUtils.LoadAsset(callback);
            }

            public override bool IsLoaded()
            {
                return true;
            }

            public override bool CanLoadScene(GameScene scene)
            {
                return true;
            }

            /// <summary>
            /// The configured object must be a GameObject carrying a UIAtlas; a null object gives
            /// null, and so does a GameObject without that component.
            /// </summary>
            public override UIAtlas GetAtlas(AtlasesConfig.AtlasType type)
            {
                var go =
                    FakeBundlesUtils.GetObj<FakeAtlasBundlesConfigData, AtlasesConfig.AtlasType, FakeAtlasEntry>(
                        _cachedObjs, DevelopManager.FakeBundles._atlasesData, type);

                return go != null ? ((GameObject)go).GetComponent<UIAtlas>() : null;
            }
        }

        [Serializable]
        public class FakeSoundEntry : FakeEntry<AudioConfig.SoundEntry>
        {
            public FakeSoundEntry(AudioConfig.SoundEntry type, string path) : base(type, path)
            {
            }
        }

        [Serializable]
        public class FakeSoundBundlesConfigData : FakeBundlesConfigData<FakeSoundEntry, AudioConfig.SoundEntry>
        {
        }

        [Serializable]
        public class FakeSoundBundles : BundlesConfig.SoundBundles
        {
            private readonly Dictionary<AudioConfig.SoundEntry, UnityEngine.Object> _cachedObjs =
                new Dictionary<AudioConfig.SoundEntry, UnityEngine.Object>();

            public override void LoadAsset(Action callback)
            {
                FakeBundlesUtils.LoadAsset(callback);
            }

            public override bool IsLoaded()
            {
                return true;
            }

            public override bool CanLoadScene(GameScene scene)
            {
                return true;
            }

            /// <summary>
            /// Uses as, so an object that is not an AudioClip yields null.
            /// </summary>
            public override AudioClip GetClip(AudioConfig.SoundEntry type)
            {
                return
                    FakeBundlesUtils.GetObj<FakeSoundBundlesConfigData, AudioConfig.SoundEntry, FakeSoundEntry>(
                        _cachedObjs, DevelopManager.FakeBundles._soundsData, type) as AudioClip;
            }
        }

        [Serializable]
        public class FakeMusicEntry : FakeEntry<AudioConfig.MusicEntry>
        {
            public FakeMusicEntry(AudioConfig.MusicEntry type, string path) : base(type, path)
            {
            }
        }

        [Serializable]
        public class FakeMusicBundlesConfigData : FakeBundlesConfigData<FakeMusicEntry, AudioConfig.MusicEntry>
        {
        }

        [Serializable]
        public class FakeMusicBundles : BundlesConfig.MusicBundles
        {
            private readonly Dictionary<AudioConfig.MusicEntry, UnityEngine.Object> _cachedObjs =
                new Dictionary<AudioConfig.MusicEntry, UnityEngine.Object>();

            public override void LoadAsset(Action callback)
            {
                FakeBundlesUtils.LoadAsset(callback);
            }

            public override bool IsLoaded()
            {
                return true;
            }

            public override bool CanLoadScene(GameScene scene)
            {
                return true;
            }

            /// <summary>
            /// Unlike the sound version this uses a cast, which throws if the object is not an
            /// AudioClip.
            /// </summary>
            public override AudioClip GetClip(AudioConfig.MusicEntry type)
            {
                return
                    (AudioClip)
                        FakeBundlesUtils.GetObj<FakeMusicBundlesConfigData, AudioConfig.MusicEntry, FakeMusicEntry>(
                            _cachedObjs, DevelopManager.FakeBundles._musicData, type);
            }
        }
    }
}
