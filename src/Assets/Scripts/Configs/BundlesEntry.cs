/*
 * Downloads one asset bundle on demand and hands out its objects by typed id, optionally reading
 * every object into memory right after the download. LoadAsset is the entry point: it runs the
 * callback at once, waits on a download already running, or starts LoadAssetRoutine. That routine
 * waits for the protocol to be known, downloads through GetWWW and then, depending on CacheOnLoad,
 * runs Cache. GetUnityObj and GetObj read from _cachedObjs first and the bundle second.
 * _isLoading, _isCached, _bundle and _cachedObjs are the state these coroutines share, and
 * IsLoaded counts either a finished cache or a held bundle as loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Configs;
using TorriRex.Model.Config;
using Unity.Utils;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.Utility;
using static UnityClient.Configs.UnityConfigsUtils;
using UnityEngine;

namespace UnityClient.Configs
{
    /// <summary>
    /// Not a MonoBehaviour, so every coroutine it owns is started on GameManager.Instance.
    /// </summary>
    public abstract class BundlesEntry<T1, T2> : BundlesEntryBase<T1, T2> where T1 : Entry<T2>
    {
        /// <summary>
        /// Scene types that cannot be entered until this bundle is loaded; read by CanLoadScene.
        /// </summary>
        [SerializeField] private SceneType[] _requiredForScenes;
        [SerializeField] private string _bundleName;
        [SerializeField] private CacheOnLoadType _instantCaching;

        /// <summary>
        /// Per-platform weights returned by Weight; any platform other than these two gets 1.
        /// </summary>
        [SerializeField] private int _wpWeight = 1;
        [SerializeField] private int _glWeight = 1;

        /// <summary>
        /// Set while a download runs, so a second LoadAsset call waits for it instead of starting
        /// another.
        /// </summary>
        [NonSerialized] private bool _isLoading;
        /// <summary>
        /// Once true, lookups can be served from _cachedObjs even when no bundle is held.
        /// </summary>
        [NonSerialized] private bool _isCached;
        private readonly Dictionary<T2, UnityEngine.Object> _cachedObjs = new Dictionary<T2, UnityEngine.Object>();


        /// <summary>
        /// Download progress copied from the WWW every frame while the download runs.
        /// </summary>
        public float LoadProgress { get; private set; }

        /// <summary>
        /// Decides whether LoadAssetRoutine reads all objects into memory right after the download;
        /// InitNotNecessary defers to the global TempInitRequired flag, and any other enum value
        /// throws.
        /// </summary>
        protected bool CacheOnLoad
        {
            get
            {
                switch (_instantCaching)
                {
                    case CacheOnLoadType.Always:
                        return true;
                    case CacheOnLoadType.InitNotNecessary:
                        return !UnityConfigs.Bundles.TempInitRequired;
                    case CacheOnLoadType.Never:
                        return false;
                    default:
                        throw new ArgumentException();
                }
            }
        }

        public int Weight
        {
            get
            {
                var platform = DevelopManager.CurrentPlatform;

                if (platform == TargetPlatform.WindowsPlayer)
                    return _wpWeight;
                if (platform == TargetPlatform.WebGL)
                    return _glWeight;

                return 1;
            }
        }


        #region private methods

        /// <summary>
        /// Serves only objects already in _cachedObjs; for anything else it logs an error and
        /// returns null without touching a bundle.
        /// </summary>
        private UnityEngine.Object LoadInEditor(T2 objId)
        {
            if (_cachedObjs.ContainsKey(objId))
                return _cachedObjs[objId];

            LogError("Try to load bundle in editor mode");

            return null;
        }

        /// <summary>
        /// Polls once per frame until the running download clears _isLoading, then runs the
        /// callback whether or not that download succeeded.
        /// </summary>
        private IEnumerator WaitForLoadingRoutine(Action callback)
        {
            while (_isLoading)
                yield return null;

            if (callback != null)
                callback();
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Lookup order is cache, then a synchronous LoadAsset from the bundle, whose result is
        /// cached even when null. Once the cache holds as many ids as there are entries, _isCached
        /// is set; with three entries, the third distinct id loaded sets it. Returns null when
        /// nothing is loaded or the bundle lacks the path.
        /// </summary>
        protected UnityEngine.Object GetUnityObj(T2 objId)
        {
            // With no bundle, a lookup can still succeed only if everything was cached earlier.
            if (!_isCached && _bundle == null)
            {
                LogInfo("bundle was not load");
                return null;
            }

            if (_cachedObjs.ContainsKey(objId))
                return _cachedObjs[objId];

            var objPath = GetPath(objId);

            LogDebug("loading Obj {0} from bundle", objPath);

            if (_bundle == null || !_bundle.Contains(objPath))
            {
                LogWarn("can't load object by path {0}, is bundle null {1}", objPath, _bundle == null);

                return null;
            }

            var loadedObj = _bundle.LoadAsset(objPath);

            LogDebug("object loaded, is null: {0}", loadedObj == null);

            _cachedObjs[objId] = loadedObj;

            if (_cachedObjs.Count >= _entries.Length)
            {
                LogInfo("all objects from bundle {0} has been cached", _bundleName);
                _isCached = true;
            }

            return loadedObj;
        }

        /// <summary>
        /// Loads each entry's asset asynchronously, one per yield, storing only non-null results.
        /// It then marks the bundle cached and calls Unload(false), which releases the bundle while
        /// keeping the loaded objects. The callback runs whether or not caching happened.
        /// </summary>
        protected IEnumerator Cache(Action callback)
        {
            LogInfo("start caching bundle, is bundle null: {0}", _bundle == null);

            if (_bundle != null || _isCached)
            {
                foreach (var id in _entries.Select(entry => entry.Type))
                {
                    var objPath = GetPath(id);

                    var request = _bundle.LoadAssetAsync(objPath);

                    LogDebug("start load Obj by path {0}", objPath);

                    yield return request;

                    var obj = request.asset;

                    LogDebug("object loaded, is null: {0}", obj == null);

                    if (obj)
                        _cachedObjs[id] = obj;
                }

                _isCached = true;

                LogInfo("bundle was cached, count entries: {0}", _cachedObjs.Count);

                Unload(false);
            }

            if (callback != null)
                callback();
        }

        protected IEnumerator LoadAssetRoutine(Action callback = null)
        {
            LogDebug("start loading routine for bundle {0}, is bundle null {1}, protocol {2}", _bundleName,
                _bundle == null, DevelopManager.Protocol);

            if (_bundle == null)
            {
                _isLoading = true;

                // Http doubles as the not-yet-determined state, so a protocol test is started and
                // the loop below waits until the protocol has changed and Unity's Caching system
                // is ready.
                if (DevelopManager.Protocol == DevelopManager.ProtocolType.Http)
                {
                    LogInfo("protocol was not determined");

                    DevelopManager.Instance.TestProtocol();
                }

                while (!Caching.ready || DevelopManager.Protocol == DevelopManager.ProtocolType.Http)
                    yield return null;

                // BundlesSource is joined directly with the bundle name; GetWWW adds the scheme
                // prefix.
                var url = DevelopManager.BundlesSource + _bundleName;

                var version = UnityConfigs.Bundles.Version;

                LogInfo("start load from cache or dl, path: {0}, version {1}", url, version);

                Debug.LogFormat("start load bundle {0}, version {1}", _bundleName, UnityConfigs.Bundles.Version);

                using (var download = GetWWW(url, version))
                {
                    while (!download.isDone)
                    {
                        LoadProgress = download.progress;
                        yield return null;
                    }

                    LogInfo("downloaded, is done: {0}, error: {1}", download.isDone, download.error);

                    if (string.IsNullOrEmpty(download.error))
                    {
                        _bundle = download.assetBundle;
                    }
                    else
                    {
                        LogError("www has been downloaded with error: {0}, protocol {1}, url: {2}",
                            download.error, DevelopManager.Protocol, url);

                        // On error _bundle stays null and the protocol is tested again, so a later
                        // LoadAsset call starts a fresh download.
                        DevelopManager.Instance.TestProtocol();
                    }

                    LogInfo("is asset null: {0}, asset names: {1}", _bundle == null,
                        _bundle != null ? string.Join("\n", _bundle.GetAllAssetNames()) : string.Empty);
                }

                LogDebug("done, is bundle null: " + (_bundle == null));

                Debug.LogFormat("bundle {0} downloaded, is success: {1}", _bundleName, _bundle != null);

                // Cleared before caching starts, so waiters resume when the download ends, not
                // when Cache finishes.
                _isLoading = false;
            }

            // Even after a failed download this still picks between Cache and the direct callback.
            // Cache runs as its own coroutine, so the progress event below is sent before that
            // callback fires.
            if (CacheOnLoad)
                GameManager.Instance.StartCoroutine(Cache(callback));
            else if (callback != null)
                callback();

            FlurryUtils.SendLoadingProgressEvent(_bundleName + " bundle");
        }

        #endregion

        #region public methods

        /// <summary>
        /// An already loaded bundle runs the callback synchronously; a download in progress hands
        /// the callback to WaitForLoadingRoutine; otherwise a new download starts.
        /// </summary>
        public virtual void LoadAsset(Action callback)
        {
            var loaded = IsLoaded();

            LogInfo(
                "start load {0} bundle, is loaded: {1}, is cached: {2}, is bundle==null {4}, is loading {3}, callback {5}",
                _bundleName, loaded, _isCached, _isLoading, _bundle == null,
                callback == null ? "null" : callback.Method.Name);

            if (loaded)
            {
                if (callback != null)
                    callback();

                return;
            }

            if (_isLoading)
            {
                GameManager.Instance.StartCoroutine(WaitForLoadingRoutine(callback));
                return;
            }

            GameManager.Instance.StartCoroutine(LoadAssetRoutine(callback));
        }

        public override bool IsLoaded()
        {
            return _isCached || _bundle != null;
        }

        /// <summary>
        /// Scenes whose type is not in _requiredForScenes can always load; listed ones need
        /// IsLoaded to be true.
        /// </summary>
        public virtual bool CanLoadScene(GameScene scene)
        {
            var canLoad = !_requiredForScenes.Contains(SceneTypeUtils.SceneType(scene)) || IsLoaded();
            return canLoad;
        }

        /// <summary>
        /// The explicit cast throws if the asset is not a GameObject; a null result stays null.
        /// </summary>
        public virtual GameObject GetObj(T2 objId)
        {
            return (GameObject) GetUnityObj(objId);
        }

        #endregion
    }
}
