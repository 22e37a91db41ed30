/*
 * Persistent game root that starts the client. Awake registers the singleton, forces
 * DevelopManager's Awake so its static settings are ready, notifies the hosting page and sets up
 * the store on mobile. Start creates the full-screen manager, waits for DevelopManager.Init, marks
 * the game Inited and loads arena settings. Update does nothing until then, and afterwards drives
 * the tutorial state machine, shared state and cursor each frame; focus changes and login are
 * handled here too.
 */
using System;
using System.Collections;
using Common.Models;
using Common.Net;
using Unity.GameEngine;
using Unity.Localization;
using Unity.Utils;
using UnityClient.Audio;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.GUI_Scripts.Tutor;
using UnityClient.Network;
using UnityClient.Tutorial;
using UnityEngine;
using System.Text;

namespace UnityClient.Managers
{
	class GameManager : MonoBehaviour
	{
        #region Singleton
        private static GameManager _instance;

        public event Action OnLostFocus;

        public static GameManager Instance
        {
            get { return _instance; }
            private set { _instance = value; }
        }
        #endregion

        public CursorManager CursorManager
		{
			get { return UnityConfigs.CursorManager; }
	    }

        [SerializeField]
        private string _appVersion = "1.0.1.0b";
        public static readonly bool QeForBusts = true;

        public static bool Quit { get; private set; }

        public static bool IsTestRun
        {
            get { return false; }
        }

        public static bool IsResourcesLoaded { get; set; }

		public static bool WsadMode { get { return !DevelopManager.IsMobile; } }

        internal FullScreenManager FullscreenManager { get; private set; }

        public string AppVersion { get { return _appVersion; } }

        public bool FocusState { get; private set; }

        public static float Fps { get { return FPSCounter.AverageValue; } }

        public static bool Inited { get; private set; }

        private void Awake()
        {
            Quit = false;
            Instance = this;
            DontDestroyOnLoad(gameObject);

            // Runs DevelopManager's setup now, so the settings read below are ready whichever
            // Awake Unity runs first.
            DevelopManager dev = FindObjectOfType<DevelopManager>();
            if(dev != null)
                dev.Awake();

            if(DevelopManager.ExternalCallsAvailable)
                Application.ExternalCall("OnLoadUnity", DevelopManager.CurrentPlatform.ToString(), AppVersion);

            FocusState = true;

            if(DevelopManager.IsMobile)
                StoreManager.Init();
        }

        private IEnumerator Start()
        {
            // Created in Start, after Instance is set, because its constructor starts a coroutine
            // on GameManager.Instance.
            FullscreenManager = new FullScreenManager();

            // Inited is set only after Init finishes; on the web that includes the one-second wait
            // before the protocol probes.
            yield return DevelopManager.Instance.StartCoroutine(DevelopManager.Instance.Init());

            Inited = true;

            ArenaSettings.LoadSettings();

            Debug.LogFormat("start game, platform {0}, version {1}", DevelopManager.CurrentPlatform, AppVersion);
        }

        private void Update()
        {
            if(!Inited)
            {
                return;
            }
            UnityClient.Tutorial.TutorialFSM.OnUpdate(Time.deltaTime);
            Share.Update();
            this.CursorManager.OnUpdate();
        }

        private void OnDestroy()
        {
            Share.Client.Disconnect();
        }

        private void OnApplicationQuit()
        {
            Quit = true;
        }

		private void OnApplicationFocus(bool state)
		{
			// Ignored on mobile and before the first frame, while Time.time is still zero.
			if (DevelopManager.IsMobile || Time.time <= 0)
            {
                return;
            }

            GameObject focusPanel;

            // The game scene's focus panel wins over the garage's; with neither scene loaded the
            // panel is null.
            focusPanel = Share.GameScene != null ? Share.GameScene.Gui.FocusPanel.gameObject :
                            Share.GarageScene != null ? Share.GarageScene.Gui.FocusPanel.gameObject :
                            null;
		    
		    // The panel appears only on focus loss, and never in the editor or the OSX web player.
		    bool needSetActive = !state && Application.platform != RuntimePlatform.OSXWebPlayer && !DevelopManager.IsEditor;
		    GUI_Scripts.GUIUtils.SetActive(needSetActive, focusPanel);

		    if (!state)
		    {
				if (OnLostFocus != null)
					OnLostFocus();

				this.CursorManager.CheckCursorState();
		    }

		    // During the tutorial the game scene pauses on focus loss and resumes when focus
		    // returns.
		    if(Share.IsTutorial() && Share.GameScene != null)
                Share.GameScene.SetPause(!state);

			FocusState = state;
        }

        public void OnLogin()
        {
            UnityClient.Network.FlurryStatManager.InitSession(_appVersion, Share.Client.User.Id.ToString());

            // Uses the social network id when the social network is ready, otherwise the user id
            // as text; it is sent UTF-8 encoded as the token, valid for 30 days from now in UTC.
            string socialId = Share.Socnet != null && Share.Socnet.Ready ? Share.Socnet.MySocialId : Share.Client.User.Id.ToString();
            NotificationData info = new NotificationData()
            {
                Lang = Lang.Instance.Language,
                Device = String.Empty,
                Expires = DateTime.UtcNow + TimeSpan.FromDays(30),
                Type = UserCredentialsType.Vk,
                Token = Encoding.UTF8.GetBytes(socialId)
            };
            Share.Client.Notifier.SetupNotification(info);

            if(Share.LoadingScene)
                Share.LoadingScene.OnFirstLogin();
        }
    }
}
