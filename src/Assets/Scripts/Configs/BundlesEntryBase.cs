/*
 * Holds the state and helpers shared by every bundle entry: the serialized entry list, a lazily
 * built id-to-path map, the downloaded AssetBundle and logging filtered by a per-entry level.
 * Subclasses resolve paths with GetPath, build download requests with GetWWW and release the
 * bundle with Unload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Utils;
using UnityClient.Managers;
using UnityClient.Utility;
using static UnityClient.Configs.UnityConfigsUtils;
using UnityEngine;

namespace UnityClient.Configs
{
    public abstract class BundlesEntryBase<T1, T2> where T1 : Entry<T2>
    {
        /// <summary>
        /// Id/path pairs that feed _paths and Contains; their count also decides when a subclass
        /// treats the bundle as fully cached.
        /// </summary>
        [HeaderAttribute("Не настраивать вручную!"), SerializeField] protected T1[] _entries;

        [SerializeField] private LogLevel _logLevel;

        /// <summary>
        /// Built by Init on the first GetPath call and never rebuilt, so later changes to _entries
        /// are not seen; with duplicate ids the last entry wins.
        /// </summary>
        protected Dictionary<T2, string> _paths;

        protected AssetBundle _bundle;

        [SerializeField, Tooltip("Надо ли загружать бандл в эдиторе по локальному пути (true) или скачивать с сервера по url (false)?")]
        private bool _editorLocalDownload = true;

        #region Properties

        /// <summary>
        /// True only when the global LocalDownloadOutOfCache setting is off and this entry's own
        /// flag is on.
        /// </summary>
        protected bool EditorLocalDownload
        {
            get { return (!UnityConfigs.Bundles.LocalDownloadOutOfCache && _editorLocalDownload); }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// All four log helpers forward to the shared Bundles config with this entry's _logLevel,
        /// which filters what gets written.
        /// </summary>
        protected void LogDebug(string format, params object[] args)
        {
            MonoBehaviourUtils.LogDebug(UnityConfigs.Bundles, _logLevel, format, args);
        }

        protected void LogInfo(string format, params object[] args)
        {
            MonoBehaviourUtils.LogInfo(UnityConfigs.Bundles, _logLevel, format, args);
        }

        protected void LogWarn(string format, params object[] args)
        {
            MonoBehaviourUtils.LogWarn(UnityConfigs.Bundles, _logLevel, format, args);
        }

        protected void LogError(string format, params object[] args)
        {
            MonoBehaviourUtils.LogError(UnityConfigs.Bundles, _logLevel, format, args);
        }

        private void Init()
        {
            _paths = new Dictionary<T2, string>();

            for (var i = 0; i < _entries.Length; i++)
            {
                _paths[_entries[i].Type] = _entries[i].Path;
            }
        }

        /// <summary>
        /// For an id with no entry it logs an error and returns an empty string.
        /// </summary>
        protected string GetPath(T2 id)
        {
            if (_paths == null)
                Init();

            if (_paths.ContainsKey(id))
                return _paths[id];

            LogError("not found path for id {0}", id);

            return string.Empty;
        }

        protected WWW GetWWW(string url, int version)
        {
            if (!url.StartsWith("file://"))
                switch (DevelopManager.Protocol)
                {
                    case DevelopManager.ProtocolType.File:
                        url = "file://" + url;
                        break;
                    case DevelopManager.ProtocolType.Https:
                        url = "https://" + url;
                        break;
                    default:
                        url = "http://" + url;
                        break;
                }

            return new WWW(url);
        }

        public virtual bool IsLoaded()
        {
            return _bundle != null;
        }

        #endregion

        /// <summary>
        /// Passing false keeps objects already loaded from the bundle alive; the _bundle field
        /// itself is not cleared here.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjs)
        {
            LogInfo("unload bundle {0}, unload all loaded objs {1}, current type {2}",
                (_bundle == null ? "null" : _bundle.name), unloadAllLoadedObjs, GetType());

            if (_bundle != null)
            {
                _bundle.Unload(unloadAllLoadedObjs);
            }
        }

        /// <summary>
        /// Scans _entries directly with Equals, so it works before _paths has been built.
        /// </summary>
        public bool Contains(T2 objId)
        {
            return _entries.Any(entry => entry.Type.Equals(objId));
        }
    }
}
