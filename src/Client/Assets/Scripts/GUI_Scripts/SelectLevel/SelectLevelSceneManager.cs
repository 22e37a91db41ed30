/*
 * Runs the multiplayer level selection screen. Awake registers the manager in Share and hands it
 * to every LevelEntry. Start shows the default state, selects the first entry, subscribes to the
 * garage's friends-in-game event and asks the social network for friends who use the app. Choosing
 * a level updates the play button's scene, the entry highlights and the grid's enlarged item
 * together. Friends returned by the social network are stored by DatabaseLogin, and a coroutine
 * then polls the server about them on a fixed interval. The loading panel appears when play starts
 * and is hidden again if connecting fails.
 */
#region

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.User_Interface.MainMenu_Scripts;
using UnityClient.Managers;
using UnityClient.Social;
using UnityClient.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Localization;
using TorriRex.Model;

#endregion

namespace UnityClient.GUI_Scripts.SelectLevel {
    public class SelectLevelSceneManager : MonoBehaviour {
        /// <summary>
        /// Seconds RequestForFriendLevelsRoutine waits between two server requests.
        /// </summary>
        private const float RequirestFriendsLevelsDelay = 10f;
        [SerializeField]
        private GameObject levelsRoot;

        [SerializeField]
        private SelectableGrid _grid;

        [SerializeField]
        private LevelEntry[] levels;

        [SerializeField]
        private StartDeathmatchScript playButton;

        [SerializeField]
        private ActionButton privateRoomButton;

        [SerializeField]
        private ActionButton friendsButton;

        [SerializeField]
        private Color selectedLevelColor;

        [SerializeField]
        private Color unselectedLevelColor;

        [SerializeField]
        private ActionButton backButton;

        [SerializeField]
        private float levelsXPos;

        [SerializeField]
        private float friendsXPos;

        [SerializeField]
        private LoadingPanelScript loadingPanel;

        /// <summary>
        /// Keyed by DatabaseLogin, so a friend who is returned again overwrites the old entry
        /// instead of being added twice; its values give the ids for each poll.
        /// </summary>
        private readonly Dictionary<int, SocialFriend> _friends = new Dictionary<int, SocialFriend>();
        /// <summary>
        /// Assigned at the end of SetSelectedLevel and read only by SelectedScene.
        /// </summary>
        private MultiplayerLevels _selectedLevel;

        internal SelectableGrid Grid {
            get {
                return _grid;
            }
        }

        /// <summary>
        /// Gives each serialized level entry a reference to this manager and binds the optional
        /// buttons; the friends button switches to the Friends state.
        /// </summary>
        public void Awake() {
            Share.SelectLevelScene = this;
            foreach (var loopLevel in levels) {
                loopLevel.SetSceneManager(this);
            }
            if (friendsButton) {
                friendsButton.SetButton(() => {
                    SetSceneState(SceneState.Friends);
                });
            }
            if (privateRoomButton) {
                privateRoomButton.SetLabelText("Entries.PlayPrivateRoomButton".Lang());
            }
        }

        public void Start() {
            SetSceneState(SceneState.Default);
            // Enumerable.First throws InvalidOperationException if the levels array is empty;
            // otherwise the first serialized entry becomes the initial selection.
            SetSelectedLevel(levels.First().Level());
            Share.Client.Garage.OnFriendsInGame += ResponseForFriendLevelsFromServer;
            RequestSocialFriendsInApp();
            // The loading panel stays hidden until OnStartPlay shows it.
            GUIUtils.SetActive(false, loadingPanel);
        }

        /// <summary>
        /// Maps the level to the play button's scene; any value other than the four named maps,
        /// Random included, falls back to GameScene.Random.
        /// </summary>
        private void SetPlayButton(MultiplayerLevels level) {
            switch (level) {
                case MultiplayerLevels.Volcano:
                    playButton.gameScene = GameScene.Volcano;
                    break;
                
                case MultiplayerLevels.Lilies:
                    playButton.gameScene = GameScene.Lilies;
                    break;

                case MultiplayerLevels.Village:
                    playButton.gameScene = GameScene.Village;
                    break;

                case MultiplayerLevels.Factory:
                    playButton.gameScene = GameScene.Factory;
                    break;

                default:
                    playButton.gameScene = GameScene.Random;
                    break;
            }
        }

        /// <summary>
        /// Marks the entry whose Level() matches as selected and clears every other entry. If
        /// several entries share a level, the last one's transform is the one passed to the grid.
        /// </summary>
        private void SetLevelEntriesSelection(MultiplayerLevels newSelectedLevel) {
            Transform selectedTransform = null;
            foreach (var level in levels) {
                if (level.Level() == newSelectedLevel) {
                    selectedTransform = level.transform;
                    level.SetSelectionState(true);
                }
                else {
                    level.SetSelectionState(false);
                }
            }
            // SetSelected shrinks the previous item, enlarges this one and already calls
            // Reposition itself.
            Grid.SetSelected(selectedTransform);
            Grid.Reposition();
        }

        private void RequestSocialFriendsInApp() {
            if (Share.Socnet != null) {
                Share.Socnet.GetFriendsInApp(ResponseSocialFriendsInApp);
            }
        }
        
        /// <summary>
        /// Never ends by itself: it runs until StopAllCoroutines or until this object is destroyed.
        /// The id list is rebuilt from _friends on each pass, so friends merged in later are
        /// included in the next request. The first request is sent at once and later ones follow
        /// after each delay.
        /// </summary>
        private IEnumerator RequestForFriendLevelsRoutine(float delay) {
            List<int> friendIds = new List<int>();
            while (true) {
                friendIds.Clear();
                friendIds.AddRange(_friends.Values.Select(friend => friend.DatabaseLogin));
                Share.Client.Garage.RequestForFriendsInGame(friendIds, ResponseForFriendLevelsFromServer);
                yield return new WaitForSeconds(delay);
            }
        }

        /// <summary>
        /// Default shows the level grid and the play button, while Friends hides both. The friends
        /// button is hidden in either state, and Back is rebound to the garage on every call.
        /// </summary>
        private void SetSceneState(SceneState state) {
            levelsRoot.SetActive(state == SceneState.Default);
            playButton.gameObject.SetActive(state == SceneState.Default);
            if (friendsButton) {
                friendsButton.gameObject.SetActive(false);
            }
            backButton.SetButton(LoadGarageScene);
        }

        private void LoadGarageScene() {
            LoadLevelManager.SetSceneToLoad(GameScene.Garage);
        }

        /// <summary>
        /// Unlike SetPlayButton, a value outside the five listed cases throws ArgumentException
        /// instead of falling back to Random.
        /// </summary>
        private GameScene SelectedScene() {
            switch (_selectedLevel) {
                case MultiplayerLevels.Random:
                    return GameScene.Random;

                case MultiplayerLevels.Lilies:
                    return GameScene.Lilies;

                case MultiplayerLevels.Village:
                    return GameScene.Village;

                case MultiplayerLevels.Volcano:
                    return GameScene.Volcano;

                case MultiplayerLevels.Factory:
                    return GameScene.Factory;

                default:
                    throw new System.ArgumentException("wrong selected level: " + _selectedLevel);
            }
        }

        /// <summary>
        /// Reverse of the level-to-scene mapping; Random and every other scene give
        /// MultiplayerLevels.Unknown.
        /// </summary>
        private MultiplayerLevels Scene2Level(GameScene scene) {
            switch (scene) {
                case GameScene.Volcano:
                    return MultiplayerLevels.Volcano;

                case GameScene.Lilies:
                    return MultiplayerLevels.Lilies;

                case GameScene.Village:
                    return MultiplayerLevels.Village;

                case GameScene.Factory:
                    return MultiplayerLevels.Factory;

                default:
                    return MultiplayerLevels.Unknown;
            }
        }

        /// <summary>
        /// After merging, StopAllCoroutines ends every coroutine on this behaviour and a new poll
        /// is started, so only one polling loop runs and the enlarged friend set is requested at
        /// once.
        /// </summary>
        private void AddSocialFriends(SocialFriend[] friends) {
            for (int i = 0; i < friends.Length; i++) {
                var friend = friends[i];
                _friends[friend.DatabaseLogin] = friend;
            }
            StopAllCoroutines();
            StartCoroutine(RequestForFriendLevelsRoutine(RequirestFriendsLevelsDelay));
        }

        #region Public
        /// <summary>
        /// Sets the play button and the highlights first, then stores the level for SelectedScene.
        /// </summary>
        public void SetSelectedLevel(MultiplayerLevels level) {
            SetPlayButton(level);
            SetLevelEntriesSelection(level);
            _selectedLevel = level;
        }

        public Color SelectedLevelColor() {
            return Color.white;
        }

        public Color UnselectedLevelColor() {
            return Color.white;
        }

        /// <summary>
        /// Delegates to the play button, which uses the scene set last by SetPlayButton.
        /// </summary>
        public void StartPlay() {
            playButton.Play();
        }
        #endregion

        public void OnStartPlay() {
            GUIUtils.SetActive(true, loadingPanel);
        }

        /// <summary>
        /// Hides the loading panel again so the screen is usable after a failed connection.
        /// </summary>
        public void OnConnectingFailed() {
            GUIUtils.SetActive(false, loadingPanel);
        }

        /// <summary>
        /// A null or empty response is ignored, so any stored friends and any running poll stay as
        /// they are.
        /// </summary>
        private void ResponseSocialFriendsInApp(SocialFriend[] friends) {
            if (friends != null && friends.Length > 0) {
                AddSocialFriends(friends);
            }
        }

        private void ResponseForFriendLevelsFromServer(int[] friendIds, GameScene[] sceneNames, bool[] isInPrivateRooms) {
        }

        private enum SceneState {
            Default,
            Friends,
        }
    }
}
