/*
 * Holds developer and build settings edited in the Unity inspector on one persistent object. It
 * exposes them through static properties that fall back to fixed defaults when no instance exists.
 * Awake registers the instance, renames its GameObject and keeps it across scene loads;
 * GameManager forces that Awake early and then runs Init as a coroutine. Init settles the bundle
 * download protocol: in the editor from the BundlesSource prefix, on mobile as Http, and on the
 * web by asking the page through an external call and then probing http and https.
 * SetConnectionType and TestProtocolRoutine share the static Protocol and ProtocolTested, and the
 * first finished probe fixes the protocol.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Common.Models;
using Unity.GameEngine;
using Unity.Localization;
using Unity.Utils;
using UnityClient.Configs;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.SimpleScripts;
using UnityClient.GUI_Scripts.SoundScripts;
using UnityClient.GUI_Scripts.Tutor;
using UnityClient.Network;
using UnityClient.Tutorial;
using UnityClient.Utility;
using UnityEngine;
using UnityEngine.UI;
using TorriRex.Model.Config;
using TorriRex.ServerImpl.Database;
using Color = UnityEngine.Color;

namespace UnityClient.Managers
{
    public class DevelopManager : MonoBehaviour
    {
        public const string GameObjectName = "DevelopManager";

        /// <summary>
        /// The attribute names RemoveAllStoredData, which deletes every PlayerPrefs entry.
        /// </summary>
        [SerializeField]
        [InspectorButton("RemoveAllStoredData")] private bool _removePlayerPrefsData;
        [SerializeField]
        private bool _flurryInEditor;
        [SerializeField]
        private bool _flurryInTestMode;
        [SerializeField]
        private bool _externalCallsInEditor;
        [SerializeField] private ServerIp _serverIp;
        /// <summary>
        /// HidableField refers to IsCustomServer, which is true only for ServerIp.Custom;
        /// CustomServerAdress returns this value when an instance exists.
        /// </summary>
        [SerializeField, HidableField("IsCustomServer")]
        private string _customServerIp;
        [SerializeField]
        private string _login;
        [SerializeField]
        private string _token;

        [SerializeField]
        private LogLevel _logLevel;
        [SerializeField]
        private bool _debugFight;
        [SerializeField]
        private int _bots;
        [SerializeField]
        private int _baseRating;
        [SerializeField]
        [Tooltip("открывает админские команды,\nпозволяет загружаться в сцены без бандлов")]
        private bool  _testBuild;
        [SerializeField] private bool _testPanels;
        [SerializeField]
        private GameScene _gameScene;
        [SerializeField] private bool _useFakeBundles;
        [SerializeField]
        private FakeBundlesConfig _fakeBundles;

        [SerializeField]
        private bool _consoleLogging;

        [SerializeField]
        private bool _showMemory;

        [SerializeField]
        [InspectorButton("SetForWeb")]
        private bool _setForWeb;
        [InspectorButton("SetForMobile")]
        [SerializeField]
        private bool _setForMobile;

        [TextArea(1, 10)]
        public string TempStrField;

        /// <summary>
        /// Runtime override of the Unity log level; once set through UnityLogLevel it takes
        /// precedence over _minUnityLogLevel and, being static, outlives any instance.
        /// </summary>
        private static LogLevel? _currentLogLevel;

        [SerializeField]
        [HidableField("IsWeb")]
        private bool _webPlayerRequiresSocnet = true;
        [SerializeField]
        private TargetPlatform _targetPlatform = TargetPlatform.WebGL;
        [Tooltip("Путь к папке с бандлами.\nДля локальных файлов использовать file://C:/path/to/bundles; \nДля удаленных - server.domen/folder")]
        [HidableField("UseFakeBundles", true)]
        [SerializeField] private string _webPlayerBundlesSource = "bundles.example/mobile/AssetBundles/";
        [HidableField("UseFakeBundles", true)]
        [SerializeField] private string _webGlBundlesSource = "bundles.example/mobile/AssetBundlesWebGL/";
        [SerializeField, HidableField("UseFakeBundles", true)] private string _androidBundlesSource = "bundles.example/mobile/AssetBundlesAndroid/";
        [Tooltip("Если включено, то сцены будут браться из билда, иначе их надо добавить в BuildSettings")]
        [SerializeField, HidableField("UseFakeBundles", true)] private bool _useBundleScenes = true;

        [SerializeField]
        private LogLevel _minUnityLogLevel = LogLevel.Warn;

        [SerializeField]
        private bool _showFps = true;

        public static DevelopManager Instance { get; private set; }

        public bool IsCustomServer { get { return _serverIp == ServerIp.Custom; } }
        public static string CustomServerAdress { get { return Instance == null ? "127.0.0.1" : Instance._customServerIp; } }

        public static bool FlurryInEditor { get { return Instance != null && Instance._flurryInEditor; } }
        public static bool FlurryInTestMode { get { return Instance != null && Instance._flurryInTestMode; } }
        /// <summary>
        /// True when any of three holds: editor with the editor flag, a non-test build, or the
        /// test-mode flag. Example: with no instance TestBuild is true and both flags are false, so
        /// the result is false; with _testBuild off it is true even in the editor.
        /// </summary>
        public static bool FlurryEnabled { get { return (IsEditor && FlurryInEditor) || !TestBuild || FlurryInTestMode; } }
        /// <summary>
        /// Outside the editor external calls are always allowed; in the editor only when
        /// _externalCallsInEditor is set on a live instance.
        /// </summary>
        public static bool ExternalCallsAvailable { get { return !IsEditor || (Instance != null && Instance._externalCallsInEditor); } }

        public ServerIp ServerIp { get { return _serverIp; } }

        public static LogLevel LogLevel { get { return Instance == null ? LogLevel.Debug : Instance._logLevel; } }
        /// <summary>
        /// Reads the static override first, then the inspector minimum, then Debug when there is no
        /// instance.
        /// </summary>
        public static LogLevel UnityLogLevel { get { return _currentLogLevel ?? (Instance == null ? LogLevel.Debug : Instance._minUnityLogLevel); } set { _currentLogLevel = value; } }
        public static bool ConsoleLogging { get { return Instance != null && Instance._consoleLogging; } }

        public static bool ShowFps { get { return Instance == null || Instance._showFps; } }

        public static bool ShowMemory { get { return Instance != null && Instance._showMemory; } }
        public bool DebugFight { get { return _debugFight; } }
        public int Bots { get { return _bots; } }
        public int BaseRating { get { return _baseRating; } }

        /// <summary>
        /// A null or empty _login falls back to the device identifier, so the login differs per
        /// device unless one is entered.
        /// </summary>
        public string DebugLogin { get { return String.IsNullOrEmpty(_login) ? DeviceUniqueIdentifier() : _login; } }
        public string DebugToken { get { return _token ?? string.Empty; } }

        public bool WebPlayerRequiresSocnet { get { return IsWeb && _webPlayerRequiresSocnet; } }

        /// <summary>
        /// With no instance this reports a test build, which FlurryEnabled then sees; TestPanels
        /// additionally needs a live instance.
        /// </summary>
        public static bool TestBuild { get { return Instance == null || Instance._testBuild; } }
        public static bool TestPurchasesAllowed { get { return true; } }
        public static bool TestPanels { get { return Instance != null && TestBuild && Instance._testPanels; } }

        public static bool StreamedLoading { get { return CurrentPlatform == TargetPlatform.WebPlayerStreamed; } }
        internal static FakeBundlesConfig FakeBundles { get { return Instance == null ? null : Instance._fakeBundles; } }
        /// <summary>
        /// True without an instance; with one, both the flag and an assigned config are required,
        /// so a missing config turns fake bundles off.
        /// </summary>
        public static bool UseFakeBundles { get { return Instance == null || (Instance._useFakeBundles && Instance._fakeBundles != null); } }

        public static string BundlesSource
        {
            get
            {
                // In the editor the web-player path is used whatever CurrentPlatform says;
                // elsewhere the path follows the platform, with built-in debug paths when no
                // instance exists and an empty string for any platform outside the three handled.
                if (IsEditor)
                    return Instance == null ? "bundles.example/mobile/Debug/AssetBundles/" : Instance._webPlayerBundlesSource;

                switch (CurrentPlatform)
                {
                    case TargetPlatform.WebPlayerStreamed:
                        return Instance == null ? "bundles.example/mobile/Debug/AssetBundles/" : Instance._webPlayerBundlesSource;
                    case TargetPlatform.WebGL:
                        return Instance == null ? "bundles.example/mobile/Debug/AssetBundlesWebGL/" : Instance._webGlBundlesSource;
                    case TargetPlatform.Android:
                        return Instance == null ? "bundles.example/mobile/Debug/AssetBundlesAndroid/" : Instance._androidBundlesSource;
                    default:
                        Debug.LogWarningFormat("unexpected target platform {0} for getting bundles", Application.platform);
                        return string.Empty;
                }
            }
        }

        public static bool UseBundleScenes
        {
            get
            {
                // With no instance UseFakeBundles is true, so the && stops before Instance is
                // read.
                return !UseFakeBundles && Instance._useBundleScenes;
            }
        }

        /// <summary>
        /// Fixed to Android, so IsMobile and IsAndroid are true and IsWeb, IsVk and StreamedLoading
        /// are false in every build; the branches in Init and BundlesSource follow from this value.
        /// </summary>
        public static TargetPlatform CurrentPlatform { get { return TargetPlatform.Android; } }

        public static bool IsEditor { get { return Application.isEditor; } }
        public static bool IsWeb { get { return CurrentPlatform == TargetPlatform.WebPlayerStreamed || CurrentPlatform == TargetPlatform.WebGL; } }
        public static bool IsVk { get { return IsWeb; } }
        public static bool IsMobile { get { return CurrentPlatform == TargetPlatform.Android; } }
        public static bool IsAndroid { get { return CurrentPlatform == TargetPlatform.Android; } }

        

        public static GameScene GameScene { get { return Instance._gameScene; } }

        public enum ProtocolType
        {
            Unknown,
            Http,
            Https,
            File
        }
        /// <summary>
        /// Set by Init or SetConnectionType; it stays Unknown, the enum's zero value, until one of
        /// them runs, and IsSecureConnection reads it.
        /// </summary>
        public static ProtocolType Protocol { get; private set; }
        public static bool IsSecureConnection { get { return Protocol == ProtocolType.Https; } }

        public void Awake()
        {
            // GameManager.Awake calls this explicitly and Unity calls it too; whichever call comes
            // second returns here.
            if (_awaked)
                return;

            _awaked = true;

            // The name must match GameObjectName, which Init passes to the page so it can call
            // back into SetConnectionType.
            name = GameObjectName;
            Instance = this;
            DontDestroyOnLoad(gameObject);

            MonoBehaviourUtils.LogInfo(this, "current platform {0}, is web {1}", CurrentPlatform, IsWeb);
        }



        private bool _awaked;

        /// <summary>
        /// Shared by both probe coroutines and SetConnectionType: once true, later probes stop
        /// after their delay and page callbacks no longer change Protocol.
        /// </summary>
        public static bool ProtocolTested = false;
        IEnumerator TestProtocolRoutine(float delay, string testingProtocol, string anotherProtocol)
        {
            yield return new WaitForSeconds(delay);

            if (ProtocolTested)
                yield break;


            string sourceFolder = BundlesSource.EndsWith("/") ? BundlesSource.Substring(0, BundlesSource.Length - 1) : BundlesSource;
            string fileToCheck = sourceFolder.Substring(sourceFolder.LastIndexOf('/') + 1);
            Debug.LogFormat("test protocol {0}, bundles source {1}, test dl path {2}", testingProtocol, BundlesSource, fileToCheck);
            using (WWW www = new WWW(testingProtocol + "://" + BundlesSource + fileToCheck))
            {
                yield return www;
                // A successful download keeps the tested scheme and an error switches to the other
                // one; the trailing colon matches the prefixes SetConnectionType checks, so https
                // becomes https:.
                string protocol = (string.IsNullOrEmpty(www.error) ? testingProtocol : anotherProtocol) + ":";
                this.Log(LogLevel.Info, "protocol {0} tested, error {1}, protocol to use {2}", testingProtocol, www.error, protocol);
                // SetConnectionType ignores calls once ProtocolTested is true, so the flag has to
                // be set after this call, not before.
                Instance.SetConnectionType(protocol);
                ProtocolTested = true;
            }
        }

        public IEnumerator Init()
        {
            if (IsWeb)
            {
                // Asks the page for its connection type, passing this object's name and the
                // callback method name.
                MonoBehaviourUtils.LogInfo(this, "call GetConnectionType");
                if(ExternalCallsAvailable)
                    Application.ExternalCall("GetConnectionType", GameObjectName, "SetConnectionType");
            }

            if (IsEditor)
                Protocol = BundlesSource.StartsWith("file://") ? ProtocolType.File : ProtocolType.Http;
            else if (IsWeb)
            {
                // Gives the page's callback a second to set Protocol before probing, because
                // TestProtocol reads Protocol to pick the scheme it tries first.
                yield return new WaitForSeconds(1f);
                if (!ProtocolTested)
                    TestProtocol();
            }
            else if (IsMobile)
                Protocol = ProtocolType.Http;
            else
            {
                Debug.LogErrorFormat("unexpected platform for determining protocol type");
                Protocol = ProtocolType.Http;
            }
        }

        public void TestProtocol()
        {
            string testingProtocol;
            string anotherProtocol;
            // The current Protocol is probed at once and the other scheme a second later; the
            // first probe to finish while ProtocolTested is still false sets the protocol. Unknown
            // and File start with http.
            if (Protocol == ProtocolType.Https)
            {
                testingProtocol = "https";
                anotherProtocol = "http";
            }
            else
            {
                testingProtocol = "http";
                anotherProtocol = "https";
            }
            GameManager.Instance.StartCoroutine(TestProtocolRoutine(0, testingProtocol, anotherProtocol));
            GameManager.Instance.StartCoroutine(TestProtocolRoutine(1, anotherProtocol, testingProtocol));
        }

        public void RemoveAllStoredData()
        {
            PlayerPrefs.DeleteAll();
        }

        public static string DeviceUniqueIdentifier()
        {
            return DeviceId.GetDeviceUniqueIdentifier();
        }

        public void SetConnectionType(string protocol)
        {
            if (!ProtocolTested)
            {
                // Prefixes are checked in the order file:, http:, https:, and anything else gives
                // Unknown; http: does not match https: because the fifth character differs, so
                // https: reaches its own test.
                Protocol = protocol.StartsWith("file:") ? ProtocolType.File : protocol.StartsWith("http:") ? ProtocolType.Http : protocol.StartsWith("https:") ? ProtocolType.Https : ProtocolType.Unknown;
                Debug.LogFormat("connection type: {0}, protocol {1}", Protocol, protocol);
            }
        }

        public void SendFlurryNotFound(string browser)
        {
            // Only logs an error with the platform and the browser name it receives.
            this.LogError("not found flurry, platform {0}, browser {1}", CurrentPlatform.ToString(), browser);
        }
    }
}
