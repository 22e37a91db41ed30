/*
 * Holds the client's global state: the network client and its context, the open scene managers,
 * the game state, the social network and the login flow. The static constructor runs on first use
 * of the class. It builds a client for one server host on port 4387, subscribes to auth and garage
 * events, and forwards Unity warnings and errors to the server. It then starts a coroutine that
 * calls TryLogin every second until the client is active. TryLogin sends credentials and sets
 * _awaitingAuth; OnAuth clears that flag and routes the result to OnConnect, the obsolete-client
 * panel or OnDisconnect. The state queries combine CurrentState with which scene managers are set.
 */
using System.Collections;
using System.Linq;
using Common.Nexus;
using Common.Nexus.DebugLog;
using TorriRex.Client.Net;
using TorriRex.Common.Net;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using Unity.Utils;
using UnityClient.GUI_Scripts.SelectLevel;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.Social;
using UnityClient.Tutorial;
using UnityClient.Utility;
using UnityEngine;
using AuthData = Common.Net.AuthData;
using AuthResult = Common.Net.AuthResult;

namespace UnityClient
{    
    using Client = TorriRex.Client.Net.Client;
	public static class Share
    {
        public static readonly Client Client;

        private static readonly ClientContext ClientContext;

        public static readonly LogMaker.Factory LogFactory;

	    public static Platform CurrentPlatform = Platform.Android;

        public static GarageSceneManager GarageScene { get; set; }
        public static GameSceneManager GameScene { get; set; }
        /// <summary>
        /// Non-null only when the current game scene is a tutorial scene manager.
        /// </summary>
        public static TutorialSceneManager TutorialScene { get { return GameScene as TutorialSceneManager; } }
        public static LoadingSceneManager LoadingScene { get; set; }

        public static MainSoundManager Sound { get; private set; }

        public static RoomManager Room { get; private set; }

        public static SelectLevelSceneManager SelectLevelScene { get; set; }

        public static ISocnet Socnet { get; private set; }

        public static GameState CurrentState {get; private set; }
		public static GameScene CurrentScene { get; set; }

		public static bool IsObsoleteClient { get; private set; }

        /// <summary>
        /// Set after Client.Enter in TryLogin and cleared in OnAuth; while it is set, login
        /// attempts are refused and log messages are not forwarded.
        /// </summary>
        private static bool _awaitingAuth;

        /// <summary>
        /// True only after a ConnectionFailure auth result; every later result resets it.
        /// </summary>
        public static bool AwaitingRestart;

        public static bool DebugMode;

        /// <summary>
        /// The log factory must exist before the client context that takes it, and
        /// GameManager.Instance must exist to host the login coroutine.
        /// </summary>
        static Share()
        {
            CurrentState = GameState.Garage;
			CurrentScene = global::TorriRex.Model.Config.GameScene.Random;

		    // Without a DevelopManager instance, the log level falls back to Info.
		    LogFactory = UnityLog.Factory(DevelopManager.Instance ? DevelopManager.LogLevel : LogLevel.Info);

            string host = NetworkSettings.Server;
            ClientContext = new ClientContext(LogFactory, Enumerable.Repeat(host, 1), 4387);

            DebugLog.Log = LogFactory("DebugLog");

		    Debug.LogFormat("Connect to {0}", host);

            Client = new Client(ClientContext);
            Client.Auth.Closed += OnDisconnect;
            Client.Auth.Authed += OnAuth;
            

            Client.Garage.Entered += Entered;

            Room = new RoomManager();
            
            Application.logMessageReceived += Application_logMessageReceived;
            IsObsoleteClient = false;
			Sound = new MainSoundManager();

		    GameManager.Instance.StartCoroutine(TryLoginRoutine());
		}

        /// <summary>
        /// Each attempt may still return early through CanTryLogin, for example while a previous
        /// attempt awaits its result.
        /// </summary>
        private static IEnumerator TryLoginRoutine()
        {
            while (!Client.Active)
            {
                TryLogin();
                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Per-type counters for forwarded log messages; nothing here resets them.
        /// </summary>
        private static int _sentErrs, _sentWarns;

        /// <summary>
        /// Forwards only while the client is active and not mid-login. Each counter is checked
        /// before it is incremented, so 11 errors and 11 warnings get through (counts 0 to 10).
        /// Exceptions have no counter.
        /// </summary>
        private static void Application_logMessageReceived(string condition, string stackTrace, LogType type)
        {
            bool canSend = type == LogType.Error || type == LogType.Warning || type == LogType.Exception;
            if (canSend)
            {
                if (Client.Active && !_awaitingAuth)
                {
                    if (type == LogType.Error)
                    {
                        if (_sentErrs > 10)
                        {
                            return;
                        }
                        _sentErrs++;
                    }
                    if (type == LogType.Warning)
                    {
                        if (_sentWarns > 10)
                        {
                            return;
                        }
                        _sentWarns++;
                    }
                    Client.Garage.UserErr(condition, stackTrace);
                }
            }
        }

        /// <summary>
        /// Advances the client context; this class never calls it itself.
        /// </summary>
        public static void Update()
        {
            ClientContext.Update();
        }

        /// <summary>
        /// Null when there is no current battle.
        /// </summary>
        public static BattleShip MyShip
        {
            get
            {
                var b = CurrentBattle;
                return b != null ? b.Me : null;
            }
        }

        public static ClientBattle CurrentBattle { get { return Client.Battle.Battle; } }
        public static IBattleActions BattleActions { get { return Client.Battle.Actions; } }

        /// <summary>
        /// Refuses in test runs and while awaiting auth. It also refuses when a social network is
        /// required (no DevelopManager, or its WebPlayerRequiresSocnet flag is set) and the socnet
        /// that is present is not ready; a null socnet does not block.
        /// </summary>
        private static bool CanTryLogin()
	    {
	        if (GameManager.IsTestRun)
	        {
	            return false;
	        }

	        if (_awaitingAuth)
	        {
                Debug.LogFormat("Try login aborted, awaiting auth");
	            return false;
	        }

            if (!DevelopManager.Instance || DevelopManager.Instance.WebPlayerRequiresSocnet)
            {
                if (Socnet != null && !Socnet.Ready)
                {
                    Debug.LogFormat("Try login aborted, is socnet null {0}, ready {1}", Socnet != null, Socnet != null ? Socnet.Ready.ToString() : string.Empty);
	                return false;
	            }
            }

	        return true;
	    }

	    public static void TryLogin()
	    {
	        if (!CanTryLogin())
	        {
	            return;
	        }

	        // Stored data is keyed by social id once the socnet is ready, and by an empty prefix
	        // otherwise.
	        ClientContext.StoragePrefix = Socnet == null || !Socnet.Ready ? string.Empty : Socnet.MySocialId;

	        // Only non-mobile builds set AuthData here. Credentials come, in order, from a ready
	        // socnet's id and key, then the DevelopManager's debug login and token, then the
	        // device id with an empty key.
	        if (!DevelopManager.IsMobile)
	        {
                string userId; string authKey;

	            if (Socnet != null && Socnet.Ready)
	            {
                    userId = Socnet.MySocialId;
                    authKey = Socnet.AuthKey;

                    Debug.LogFormat("Using socnet");
	            }
	            else if (DevelopManager.Instance != null)
	            {
                    userId = DevelopManager.Instance.DebugLogin;
                    authKey = DevelopManager.Instance.DebugToken;

                    Debug.LogFormat("Using develop manager");
	            }
                else
                {
                    userId = DevelopManager.DeviceUniqueIdentifier();
                    authKey = string.Empty;

                    Debug.LogFormat("Using nothing");
                }

                Debug.LogFormat("Using login: {0}", userId);
                Client.AuthData = AuthData.CreateVk(userId, authKey);
	        }

	        Client.Enter();
            _awaitingAuth = true;
	    }

        private static void OnAuth(AuthResult state)
        {
            AwaitingRestart = state == AuthResult.ConnectionFailure;
            _awaitingAuth = false;
            // Login notifies the scene managers through OnConnect. OldClient marks the client
            // obsolete and shows the garage panel if a garage is open. Every other result goes
            // through OnDisconnect, and each result is also logged as an Auth event.
            if (state == AuthResult.Login)
            {
                OnConnect();
            }
            else if (state == AuthResult.OldClient)
            {
                IsObsoleteClient = true;
                if (GarageScene)
                {
                    GarageScene.OpenObsoleteClientPanel();
                }
            }
            else
            {
                OnDisconnect();
            }
            FlurryStatManager.LogEvent(FlurryEventName.Auth, new System.Collections.Generic.Dictionary<FlurryParameterType, string>
            {
                {FlurryParameterType.AuthState, state.ToString() }
            });
        }

        /// <summary>
        /// Runs on each garage entry. In the Garage state it refreshes the open garage, rewinds the
        /// tutorial on the server and sets up the tutorial; GameManager.OnLogin runs in every
        /// state.
        /// </summary>
        public static void Entered()
        {
	        Debug.LogFormat("Enter with user: {0}", Client.User);

            if (CurrentState == GameState.Garage)
            {
                if (GarageScene)
                {
                    GarageScene.UpdateShip();
                    GarageScene.UpdateGUI();
                }
                Client.Garage.RewindTutorial();

                TutorialFSM.SetTutorial();
            }

            GameManager.Instance.OnLogin();
        }

        /// <summary>
        /// A tutorial counts only while a game scene is set.
        /// </summary>
        public static bool IsInBattle()
        {
            return IsInMultiplayerGame() || (IsTutorial() && GameScene != null);
        }

        public static bool IsDeathmatch()
        {
            return CurrentState == GameState.LoadingDeathmatch ||
                   CurrentState == GameState.Deathmatch || CurrentState == GameState.EndDeathmatch;
        }


        public static bool IsInPrivateRoom()
        {
            return CurrentState == GameState.PrivateRoom;
        }

        /// <summary>
        /// Needs one of the listed match states and a set GameScene, so it returns false mid-match
        /// once the scene manager is gone.
        /// </summary>
        public static bool IsInMultiplayerGame()
        {
            return (CurrentState == GameState.ConstantGame || CurrentState == GameState.LoadingDeathmatch ||
                    CurrentState == GameState.Deathmatch || CurrentState == GameState.EndConstantGame
                    || CurrentState == GameState.EndDeathmatch
                    || CurrentState == GameState.PrivateRoom) && GameScene != null;
        }

        public static bool IsNeedToSendData()
        {
            return IsInMultiplayerGame() && Client.Active;
        }

        public static bool IsTutorial()
        {
            // True by state, or by the game scene's type even when the state differs.
            return CurrentState == GameState.Tutorial || GameScene is TutorialSceneManager;
        }

        public static void SetCurrentState(GameState newState)
        {
            CurrentState = newState;
        }

	    public static void SetGameScene(GameScene scene)
	    {
		    CurrentScene = scene;
	    }

        public static void SendSceneFPS(int averageFps)
        {
            Client.Garage.Fps(averageFps, (int)DevelopManager.CurrentPlatform);
        }

        public static void OnConnect()
        {
			if(GarageScene)
			{
				GarageScene.OnConnect();
			}

			if(LoadingScene)
			{
				LoadingScene.OnConnect();
			}
		}

        /// <summary>
        /// Also runs on Auth.Closed. It is skipped while quitting. Otherwise it notifies each open
        /// scene manager, and drops the state back to Garage when in a multiplayer game.
        /// </summary>
        public static void OnDisconnect()
        {
            if (GameManager.Quit)
            {
                return;
            }

			if(GameScene)
			{
				GameScene.OnLostConnection();
			}

			if(GarageScene)
			{
				GarageScene.OnLostConnection();
			}

			if(LoadingScene)
			{
				LoadingScene.OnLostConnection();
			}

            if (IsInMultiplayerGame())
            {
                SetCurrentState(GameState.Garage);
            }
		}

	}
}
