/*
 * Tracks and downloads the asset bundles that hold the tutorial and battle scenes. Each
 * SceneBundleConfigEntry pairs a scene type with a bundle name, a per-platform weight and runtime
 * load state. LoadTutorialScene or LoadBattleScenes finds the entry and, on non-mobile builds,
 * starts a coroutine on GameManager.Instance that fetches the bundle and updates Progress each
 * frame. CanLoadScene and the loaded checks read that state; mobile builds skip downloading and
 * always report the scenes as loaded.
 */
namespace UnityClient.Configs
{
    using System;
    using System.Collections;
    using System.Linq;
    using Managers;
    using Network;
    using TorriRex.Model.Config;
    using UnityEngine;

    [Serializable]
    public class SceneBundleConfigEntry : UnityConfigsUtils.Entry<GameSceneType>
    {
        [SerializeField]
        private string _bundleName;

        /// <summary>
        /// Runtime-only state written by DownloadData; because these fields are NonSerialized, each
        /// entry starts with Progress 0 and both flags false.
        /// </summary>
        [NonSerialized]
        public float Progress;

        [NonSerialized]
        public bool IsLoaded;

        [NonSerialized]
        public bool IsLoading;

        [SerializeField]
        private int _wpWeight = 1;

        [SerializeField]
        private int _glWeight = 1;

        public SceneBundleConfigEntry(GameSceneType type, string path, string bundleName)
            : base(type, path)
        {
            this._bundleName = bundleName;
        }

        public string BundleName
        {
            get
            {
                return this._bundleName;
            }
        }

        /// <summary>
        /// WindowsPhone uses _wpWeight and WebGL uses _glWeight; every other platform gets 1
        /// regardless of the serialized values.
        /// </summary>
        public int Weight
        {
            get
            {
                return DevelopManager.CurrentPlatform == TargetPlatform.WindowsPhone
                    ? this._wpWeight
                    : DevelopManager.CurrentPlatform == TargetPlatform.WebGL ? this._glWeight : 1;
            }
        }
    }

    [Serializable]
    public class SceneBundles : BundlesEntryBase<SceneBundleConfigEntry, GameSceneType>
    {
        [SerializeField]
        private string _editorBundlesPath = "AssetBundles/";

        /// <summary>
        /// Linear search that returns the first entry with a matching type, or null. Callers below
        /// use the result without a check, so a type with no entry throws NullReferenceException;
        /// the loaded checks throw this only on non-mobile builds.
        /// </summary>
        private SceneBundleConfigEntry GetEntry(GameSceneType type)
        {
            for (var i = 0; i < this._entries.Length; i++)
            {
                if (this._entries[i].Type == type)
                {
                    return this._entries[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Coroutine. When bundle scenes are disabled, it marks the entry loaded at once and calls
        /// back. Otherwise it polls the request every frame, copying its progress into the entry,
        /// and then sets the final state from the request's error string.
        /// </summary>
        private IEnumerator DownloadData(string url, int version, SceneBundleConfigEntry entry, Action callback)
        {
            if (!DevelopManager.UseBundleScenes)
            {
                entry.Progress = 1;
                entry.IsLoaded = true;
                if (callback != null)
                {
                    callback();
                }

                yield break;
            }

            var success = false;
            using (var download = GetWWW(url, version))
            {
                entry.IsLoading = true;
                while (!download.isDone)
                {
                    entry.Progress = download.progress;
                    yield return null;
                }

                // An empty error means success: Progress becomes 1 and IsLoaded true. On error,
                // Progress and IsLoaded are reset and IsLoading is cleared below, so a later
                // LoadData call starts a new download.
                if (string.IsNullOrEmpty(download.error))
                {
                    var asset = download.assetBundle;
                    LogInfo(
                        "assets has been loaded from bundle {0}, version {1}, scene names {2}",
                        entry.BundleName,
                        version,
                        string.Join(", ", asset.GetAllScenePaths()));
                    entry.Progress = 1;
                    entry.IsLoaded = true;
                    success = true;
                    FlurryUtils.SendLoadingProgressEvent(entry.Type + " scene bundle");
                }
                else
                {
                    LogError(
                        "scene {0} has been downloaded with error: {1}, url {2}",
                        entry.Type.ToString(),
                        download.error,
                        url);
                    entry.Progress = 0;
                    entry.IsLoaded = false;
                }

                entry.IsLoading = false;
            }

            // The callback runs only after a successful download, after the using block has
            // disposed the request; after an error it is never called.
            if (success && callback != null)
            {
                callback();
            }
        }

        private void LoadSceneInEditor(SceneBundleConfigEntry entry)
        {
            LogError("try to load scene in editor out of editor");
        }

        /// <summary>
        /// Mobile builds call back at once. Otherwise a download starts only when the entry is
        /// neither loading nor loaded; if it is already loaded or still loading, the callback runs
        /// immediately without waiting for the download.
        /// </summary>
        private void LoadData(SceneBundleConfigEntry entry, Action callback)
        {
            if (DevelopManager.IsMobile)
            {
                if (callback != null)
                {
                    callback();
                }

                return;
            }

            LogDebug("load entry {0}, progress {1}", entry.Type.ToString(), entry.Progress);
            if (!entry.IsLoading && !entry.IsLoaded)
            {
                // The bundle name is appended directly to the source prefix, with no separator
                // added.
                var path = DevelopManager.BundlesSource + entry.BundleName;
                LogInfo("start load from cache or dl, path {0}, version {1}", path, UnityConfigs.Bundles.Version);
                GameManager.Instance.StartCoroutine(this.DownloadData(path, UnityConfigs.Bundles.Version, entry, callback));
            }
            else if (callback != null)
            {
                callback();
            }

            LogDebug("entry {0} loaded", entry.Type.ToString());
        }

        /// <summary>
        /// Reports only the battle bundle; the tutorial bundle is checked separately through
        /// IsTutorialLoaded.
        /// </summary>
        public override bool IsLoaded()
        {
            return this.IsBattleScenesLoaded();
        }

        public bool IsBattleScenesLoaded()
        {
            return DevelopManager.IsMobile || this.GetEntry(GameSceneType.Battle).IsLoaded;
        }

        public bool IsTutorialLoaded()
        {
            return DevelopManager.IsMobile || this.GetEntry(GameSceneType.Tutorial).IsLoaded;
        }

        /// <summary>
        /// The tutorial needs the tutorial bundle and the five battle maps need the battle bundle;
        /// any other scene, such as Garage, can load at once.
        /// </summary>
        public bool CanLoadScene(GameScene scene)
        {
            switch (scene)
            {
                case GameScene.Tutorial:
                    return this.IsTutorialLoaded();
                case GameScene.Random:
                case GameScene.Volcano:
                case GameScene.Lilies:
                case GameScene.Village:
                case GameScene.Factory:
                    return this.IsBattleScenesLoaded();
                default:
                    return true;
            }
        }

        public void LoadTutorialScene(Action callback)
        {
            this.LoadData(this.GetEntry(GameSceneType.Tutorial), callback);
        }

        public void LoadBattleScenes(Action callback)
        {
            this.LoadData(this.GetEntry(GameSceneType.Battle), callback);
        }

        public float LoadProgress(GameSceneType type)
        {
            return this.GetEntry(type).Progress;
        }

        public int Weight(GameSceneType type)
        {
            return this.GetEntry(type).Weight;
        }
    }

    /// <summary>
    /// Inside this class the name SceneType resolves to the extension method, so the enum has to be
    /// written with its full namespace.
    /// </summary>
    static class SceneTypeUtils
    {
        /// <summary>
        /// Reduces a GameScene to a broader SceneType: all five battle maps become Battle, and any
        /// scene not listed becomes Unknown.
        /// </summary>
        internal static SceneType SceneType(this GameScene scene)
        {
            switch (scene)
            {
                case GameScene.Garage:
                    return UnityClient.Configs.SceneType.Garage;
                case GameScene.Tutorial:
                    return UnityClient.Configs.SceneType.Tutorial;
                case GameScene.Random:
                case GameScene.Volcano:
                case GameScene.Lilies:
                case GameScene.Village:
                case GameScene.Factory:
                    return UnityClient.Configs.SceneType.Battle;
                default:
                    return UnityClient.Configs.SceneType.Unknown;
            }
        }
    }
}
