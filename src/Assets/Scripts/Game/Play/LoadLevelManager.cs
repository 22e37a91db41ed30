/*
 * Handles moving between scenes through a loading scene. LoadLevelManager.SetSceneToLoad records
 * the target scene, fades out the audio and switches to "LoadingScene". There, LoadingSceneManager
 * shows rotating hints and a progress slider, starts any asset bundle downloads the user needs,
 * and waits for login and for the _canLoadScene gate. Only then does it load the target scene
 * asynchronously. The slider spends its first half on a timed connection phase. It then fills the
 * rest from _loadingProgress, a delegate set by the bundle-loading paths, and finally from the
 * async load's progress.
 */
using System;
using System.Collections;
using System.Linq;
using Assets.StaticData;
using TorriRex.Client.Utility;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Match;
using TMPro;
using Unity.Localization;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.Garage;
using UnityClient.MatchScripts;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace UnityClient.Managers
{
    public static class LoadLevelManager
    {
        private const float AudioDisableDuration = 0.3f;
        private const int AudioDisableSteps = 10;

        /// <summary>
        /// Lowers the volume in 10 steps held 0.03 s each, so 0.3 s in total. It then waits for the
        /// loading scene to be streamable (when streamed loading is on) and for GameManager to
        /// finish initializing, loads the loading scene, and restores the saved volume after one
        /// fixed update.
        /// </summary>
        private static IEnumerator StartLoadLevelRoutine()
        {
            var audioListenerVolume = AudioListener.volume;
            for (var i = 0; i < AudioDisableSteps; i++)
            {
                // With a starting volume of 1 this writes 1.0, 0.9, … 0.1; the fade never writes
                // 0.
                AudioListener.volume = (AudioDisableSteps - i) * audioListenerVolume / 10;
                yield return new WaitForSeconds(AudioDisableDuration / AudioDisableSteps);
            }
            if (DevelopManager.StreamedLoading)
            {
                while (!Application.CanStreamedLevelBeLoaded("LoadingScene"))
                    yield return null;
            }
            while (!GameManager.Inited)
                yield return null;

            SceneManager.LoadScene("LoadingScene");
            yield return new WaitForFixedUpdate();
            AudioListener.volume = audioListenerVolume;
        }

        public static void SetSceneToLoad(GameScene scene)
        {
            // In test builds, any game-scene request is replaced with the scene chosen in
            // DevelopManager, but only if that scene is itself a game scene.
            if (scene.IsGameScene() && DevelopManager.TestBuild && DevelopManager.GameScene.IsGameScene())
                scene = DevelopManager.GameScene;

            LoadingSceneManager.SetSceneToLoad(scene);
            // The coroutine runs on GameManager.Instance.
            GameManager.Instance.StartCoroutine(StartLoadLevelRoutine());
        }
    }
    public class LoadingSceneManager : MonoBehaviour
    {
        private const float EstimatedLoadingTimeCoef = 1f;
        /// <summary>
        /// Slider fraction reserved for the timed connection phase; loading progress fills the span
        /// above it.
        /// </summary>
        private const float ConnectionProgress = 0.5f;
        /// <summary>
        /// Seconds the connection phase takes when no user is logged in yet; once logged in it
        /// takes 0.1 s.
        /// </summary>
        private const float TimeToProgressWithoutConnection = 0.7f;
        private const float TimeToProgressWithConnection = 0.1f;

        [SerializeField]
        private UISlider _slider;
        [SerializeField]
        private TextMeshPro _hintLabel;
        [SerializeField]
        private float _nextHintDelay;
        [SerializeField]
        private TextMeshPro _loadLabel;
        [SerializeField]
        private MessagePanel _messagePanel;
        /// <summary>
        /// Static so the target survives from SetSceneToLoad, called before this scene exists,
        /// until Start reads it.
        /// </summary>
        private static GameScene _sceneToLoad;
        /// <summary>
        /// Returns progress for the bundle-wait phase. It is set by LoadPrimaryBundles or
        /// OnFirstLogin and stays null when no bundles are needed.
        /// </summary>
        private Func<float> _loadingProgress;
        /// <summary>
        /// Slider value the waiting and scene-load phases start from; they fill the remaining 1 -
        /// _loadedProgress.
        /// </summary>
        private float _loadedProgress;
        /// <summary>
        /// Gate that LoadSceneRoutine waits on. Bundle paths set it false and their completion
        /// callbacks set it back to true.
        /// </summary>
        private bool _canLoadScene = true;
        /// <summary>
        /// Static and cleared in OnDestroy, so only the first loading scene of a session takes the
        /// first-login path.
        /// </summary>
        private static bool _isFirstRun = true;
        public static event Action OnLoad;

        private static bool Connected { get { return Share.Client.User != null; } }

        private void Awake()
        {
            MonoBehaviourUtils.LogDebug(this, "start loading scene, time: {0}", Time.time);
            Share.LoadingScene = this;

            // Starts a login attempt if the client is not active.
            if (!Share.Client.Active)
                Share.TryLogin();

            if (OnLoad != null)
                OnLoad();
        }

        private void Start()
        {
            _slider.value = 0f;
            GameManager.IsResourcesLoaded = true;

            StartCoroutine(ChangeHintRoutine(_nextHintDelay));
            _loadLabel.text = Unity.Localization.Lang.Instance["Common.LoadingText"];

            // On the first run, bundles start here only if the user is already logged in;
            // otherwise OnFirstLogin is left to be called once login succeeds. Later runs to the
            // Garage download the primary bundles if the tutorial is complete, or just the atlases
            // if it is done but not complete.
            if (_isFirstRun)
            {
                FlurryUtils.SendLoadingProgressEvent("Loading scene");
                if (Share.Client.User != null)
                    OnFirstLogin();
            }
            else if (_sceneToLoad == GameScene.Garage)
            {
                if (Share.Client.User.TutorialStage == TutorialState.Complete)
                {
                    _loadLabel.text = "Common.DownloadingBundles".Lang();
                    LoadPrimaryBundles();
                }
                else if (Share.Client.User.IsTutorialDone)
                {
                    _canLoadScene = false;
                    UnityConfigs.Bundles.Atlases.LoadAsset(() =>
                    {
                        _canLoadScene = true;
                    });
                }
            }

            // Started after the bundle paths so _canLoadScene and _loadingProgress are already
            // set. Its first step resets _loadedProgress to 0.
            StartCoroutine(LoadSceneRoutine(_sceneToLoad));

            Resources.UnloadUnusedAssets();
            GC.Collect();

            // Clears references to the scenes being left, so listeners such as RoomManager skip
            // them while loading.
            Share.GarageScene = null;
            Share.GameScene = null;
        }

        private void Update()
        {
            // Checked every frame, so the update-required panel appears whenever the client is
            // flagged obsolete during loading.
            if (Share.IsObsoleteClient)
                EnableUpdateRequiredPanel();
        }

        private void OnDestroy()
        {
            _isFirstRun = false;
            MonoBehaviourUtils.LogDebug(this, "end loading scene, time: {0}", Time.time);
            Resources.UnloadUnusedAssets();
        }

        private IEnumerator ChangeHintRoutine(float delay)
        {
            var hintKeys = Unity.Localization.Lang.Instance.AllWithPrefix("Hints");
            // Hints are drawn at random without repeats until all have been shown, then the pool
            // refills; with 3 hints, each appears once before any repeats.
            var unshownHints = hintKeys.ToList();
            while (gameObject != null)
            {
                if (unshownHints.Count == 0)
                    unshownHints = hintKeys.ToList();
                var index = UnityEngine.Random.Range(0, unshownHints.Count);
                string key = unshownHints[index];
                _hintLabel.text = key.Lang();
                unshownHints.RemoveAt(index);
                yield return new WaitForSeconds(delay);
            }
        }

        private IEnumerator LoadSceneRoutine(GameScene scene)
        {
            var sceneName = scene.Name(DevelopManager.IsMobile);
            _slider.value = 0f;
            _loadedProgress = 0f;

            MonoBehaviourUtils.LogDebug(this, "is user null {0}, scene {1}, can load {2}", Share.Client.User == null, sceneName, UnityConfigs.Bundles.CanLoadScene(scene));
            float t = Time.time;
            while (true)
            {
                // Connected is checked each frame, so logging in partway through shortens the
                // phase. For example, when connected, 0.05 s gives progr 0.5 and the slider shows
                // 0.25.
                float timeToProgress = Connected ? TimeToProgressWithConnection : TimeToProgressWithoutConnection;
                var progr = (Time.time - t) / timeToProgress;
                if (progr >= 1.0f)
                    break;

                _slider.value = progr * ConnectionProgress;
                yield return null;
            }
            // Max keeps any higher value set during the connection phase; after this line the
            // value is at least 0.5.
            _loadedProgress = Mathf.Max(_loadedProgress, ConnectionProgress);

            while (Share.Client.User == null || !_canLoadScene)
            {
                if (_loadingProgress != null)
                    _slider.value = _loadedProgress + _loadingProgress() * (1f - _loadedProgress);
                yield return null;
            }
            MonoBehaviourUtils.LogInfo(this, "load scene {0}", scene.Name(DevelopManager.IsMobile));

            // Share.CurrentScene is set before the load starts.
            Share.CurrentScene = scene;
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName);
            asyncLoad.allowSceneActivation = true;
            _loadLabel.text = "Common.LoadingScene".Lang();
            while (!asyncLoad.isDone)
            {
                // The async load's progress is mapped onto the same remaining span; at progress
                // 0.6 from 0.5 the slider shows 0.8.
                _slider.value = _loadedProgress + asyncLoad.progress * (1f - _loadedProgress);
                yield return null;
            }
        }

        private void CheckBundlesLoaded()
        {
            MonoBehaviourUtils.LogDebug(this, "check bundles loaded. Ships: {0}, sounds: {1}, music: {2}, scenes: {3}", UnityConfigs.Bundles.Ships.IsLoaded(), UnityConfigs.Bundles.Sounds.IsLoaded(), UnityConfigs.Bundles.Music.IsLoaded(), UnityConfigs.Bundles.Scenes.IsBattleScenesLoaded());
            // Final callback of the LoadPrimaryBundles chain; it opens the gate only if all four
            // bundle groups report loaded.
            _canLoadScene = UnityConfigs.Bundles.Ships.IsLoaded() &&
                            UnityConfigs.Bundles.Sounds.IsLoaded() &&
                            UnityConfigs.Bundles.Music.IsLoaded() &&
                            UnityConfigs.Bundles.Scenes.IsBattleScenesLoaded();
        }

        private void CheckTutorialBundlesLoaded()
        {
            _canLoadScene = UnityConfigs.Bundles.Scenes.IsTutorialLoaded() &&
                            UnityConfigs.Bundles.Sounds.IsLoaded();
        }

        private void LoadPrimaryBundles()
        {
            _canLoadScene = false;
            // Each bundle group starts loading only in the previous one's completion callback:
            // ships, then sounds, then music, then battle scenes.
            UnityConfigs.Bundles.Ships.LoadAsset(() =>
            {
                UnityConfigs.Bundles.Sounds.LoadAsset(() =>
                {
                    UnityConfigs.Bundles.Music.LoadAsset(() =>
                    {
                        UnityConfigs.Bundles.Scenes.LoadBattleScenes(CheckBundlesLoaded);
                    });
                });
            });
            var soundsWeight = UnityConfigs.Bundles.Sounds.Weight;
            var shipsWeight = UnityConfigs.Bundles.Ships.Weight;
            var musicWeight = UnityConfigs.Bundles.Music.Weight;
            var scenesWeight = UnityConfigs.Bundles.Scenes.Weight(GameSceneType.Battle);
            var sumWeight = soundsWeight + shipsWeight + musicWeight + scenesWeight;
            // The lambdas below read the _loadedProgress field each time they run rather than
            // keeping its value from this moment.
            _loadedProgress = 0.99f;
            if (DevelopManager.CurrentPlatform == TargetPlatform.WebGL)
            {
                var estimatedLoadingTime = sumWeight * EstimatedLoadingTimeCoef;
                var startTime = Time.time;
                // WebGL has no progress reading here, so progress is estimated from elapsed time
                // over the summed bundle weights. With weights summing to 20 and coefficient 1,
                // after 10 s this gives 0.5, capped at _loadedProgress.
                _loadingProgress = () => Mathf.Min((Time.time - startTime) / estimatedLoadingTime, _loadedProgress);
            }
            else
            {
                // Only battle-scene bundle progress is read here, scaled by _loadedProgress.
                _loadingProgress = () => UnityConfigs.Bundles.Scenes.LoadProgress(GameSceneType.Battle) * _loadedProgress;
            }
        }

        public static void SetSceneToLoad(GameScene scene)
        {
            _sceneToLoad = scene;
        }

        public void EnableUpdateRequiredPanel()
        {
            _messagePanel.Enable("Entries.ClientUpdateRequiredText".Lang(), false);
        }

        public void OnConnect()
        {
            _messagePanel.Disable();
        }

        public void OnLostConnection()
        {
            // The reconnect button calls Share.TryLogin again.
            _messagePanel.Enable("Entries.LostConnection".Lang(), "Entries.ReconnectButton".Lang(), Share.TryLogin);
        }

        /// <summary>
        /// Users who have done the tutorial get the primary bundles; others get only sounds and the
        /// tutorial scene, with CheckTutorialBundlesLoaded opening the gate.
        /// </summary>
        public void OnFirstLogin()
        {
            if (Share.Client.User.IsTutorialDone)
            {
                LoadPrimaryBundles();
            }
            else
            {
                _canLoadScene = false;
                UnityConfigs.Bundles.Sounds.LoadAsset(() =>
                {
                    UnityConfigs.Bundles.Scenes.LoadTutorialScene(CheckTutorialBundlesLoaded);
                });
                _loadedProgress = 0.8f;
                var soundsWeight = UnityConfigs.Bundles.Sounds.Weight;
                var tutorialWeight = UnityConfigs.Bundles.Scenes.Weight(GameSceneType.Tutorial);
                var sumWeight = soundsWeight + tutorialWeight;
                if (DevelopManager.CurrentPlatform == TargetPlatform.WebGL)
                {
                    var estimatedLoadingTime = sumWeight * EstimatedLoadingTimeCoef;
                    var startTime = Time.time;
                    _loadingProgress =
                        () => Mathf.Min((Time.time - startTime) / estimatedLoadingTime, _loadedProgress);
                }
                else
                {
                    // Adds a weighted average of the two loads to _loadedProgress. With sounds
                    // weight 2 fully loaded and tutorial weight 6 half loaded, this gives (2 + 3)
                    // / 8 = 0.625.
                    _loadingProgress = () => _loadedProgress + (UnityConfigs.Bundles.Sounds.LoadProgress * soundsWeight + UnityConfigs.Bundles.Scenes.LoadProgress(GameSceneType.Tutorial) * tutorialWeight) / sumWeight;
                }
            }
        }
    }
}
