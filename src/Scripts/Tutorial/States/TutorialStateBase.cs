/*
 * Shared base for the tutorial FSM states. Every state gets the forced Welcome, UpgradeShip and
 * Done transitions. The base gives access to the tutorial scene manager and the scenario avatar,
 * controls pausing, and provides analytics timing. A dialog goes the same way each time:
 * SetInGameAvatar shows text on the left and pauses, and the confirm action usually ends in
 * OnConfirmInGame, which moves the avatar aside, makes it translucent and unpauses. Two static
 * timers are shared by all states: savedTime, a UTC clock value set by SaveTime, and
 * sceneUnityTime, a Time.time value set by SaveStartSceneTime.
 */
using System;
using Base;
using GUI_Scripts;
using TorriRex.Model.Config;
using UnityClient.Bots;
using UnityClient.GUI_Scripts;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.Tutorial.ManagerDoers;
using Unity.Localization;
using UnityClient.Utility;
using Stopwatch = System.Diagnostics.Stopwatch;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityClient.Tutorial.States
{
    abstract class TutorialStateBase : FSMState<Transition, StateID>
    {
        /// <summary>
        /// Static, so one state's SaveTime changes what every other state's TimePassed measures;
        /// MinValue means it was never saved.
        /// </summary>
        private static DateTime savedTime = DateTime.MinValue;

        protected const float completeDelayByDeath = 1f;

        private void MoveAvatar(AvatarPosition pos, bool forceEnableButton = false)
        {
            var avatar = GetAvatar();
            avatar.Move(pos);
            // The confirm button shows at the Left and Right positions or when forced, and is
            // hidden at the moved positions used during play.
            var shouldEnableButton = forceEnableButton
                                     || pos == AvatarPosition.Right
                                     || pos == AvatarPosition.Left;
            NGUITools.SetActive(avatar.confirmButton, shouldEnableButton);
        }

        protected void LogDebug(string format, params object[] args)
        {
            // string.Format runs even when there are no args, so literal braces in a message must
            // be written as {{ }}.
            MonoBehaviourUtils.LogDebug(GameManager.Instance, "[state {0}]: {1}", stateID, string.Format(format, args));
        }

        protected void LogInfo(string format, params object[] args)
        {
            MonoBehaviourUtils.LogInfo(GameManager.Instance, "[state {0}]: {1}", stateID, string.Format(format, args));
        }

        /// <summary>
        /// Subclasses call this base first and then add their own transitions.
        /// </summary>
        protected virtual void InitTransitions()
        {
            AddTransition(Transition.ForceWelcome, StateID.LoadWelcomeScene);
            AddTransition(Transition.ForceUpgradeShip, StateID.LoadUpgradeShipScene);
            AddTransition(Transition.ForceDone, StateID.EndTutorial);
        }

        protected bool IsDone(bool isDone, float dieTime)
        {
            // With dieTime 10.0, this returns true only once Time.time passes 11.0.
            return isDone && Time.time > dieTime + completeDelayByDeath;
        }

        protected TutorialSceneManager SceneManager()
        {
            // The "as" cast gives null when the current scene manager is not a
            // TutorialSceneManager, and callers then throw on member access.
            return Share.GameScene as TutorialSceneManager;
        }

        protected string GetText(ScenarioTexts textId)
        {
            // Looks the text up in the "Tutorial" table by the enum member's name.
            return Lang.Instance["Tutorial", textId.ToString()];
        }

        protected const float inGameTransparency = 0.7f;

        protected RectInterfaceBacklighter GetBacklighter(bool logError = true)
        {
            // The backlighter exists only in the garage scene; elsewhere this returns null and, by
            // default, logs the scene and the stack.
            if (Share.GarageScene == null)
            {
                if (logError)
                {
                    Debug.LogErrorFormat("try to get backlighter but garage manager not found, scene {0}, stack {1}, state {2}",
                    UnityEngine.SceneManagement.SceneManager.GetActiveScene().name,
                    Environment.StackTrace,
                    stateID.ToString());
                }
                return null;
            }
            return Share.GarageScene.Gui.Backlighter;
        }

        public const float backlightHorizOffset = 0;
        public const float backlightVertOffset = 8;

        protected void BacklightScenarioAvatar()
        {
            BacklightWidget(null, true);
        }

        protected void BacklightWidget(UIWidget widget, bool softEdges, float horOffset = 0, float verOffset = 0)
        {
            var backlighter = GetBacklighter();
            if (backlighter)
            {
                GUIUtils.SetActive(true, backlighter);
                if (!softEdges)
                {
                    backlighter.DisableSoftBorders();
                }
                // Offsets take precedence and are applied to both sides; without offsets, a null
                // widget lights everything.
                if (horOffset != 0 || verOffset != 0)
                {
                    backlighter.BacklightWidget(widget, horOffset, verOffset, horOffset, verOffset);
                }
                else if (widget != null)
                {
                    backlighter.BacklightWidget(widget);
                }
                else
                {
                    backlighter.BacklightAll();
                }
            }
        }

        protected void BacklightWidget(UIWidget widget)
        {
            BacklightWidget(widget, false);
        }

        protected ScenarioAvatar GetAvatar(bool logError = true)
        {
            ScenarioAvatar avatar;
            // Chooses the avatar by the active scene's name: the platform-specific garage scene,
            // the tutorial scene, or StartScene, which returns null without logging.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == GameSceneUtils.Name(GameScene.Garage, DevelopManager.IsMobile))
            {
                avatar = Share.GarageScene.scenarioAvatar;
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TutorialScene")
            {
                avatar = SceneManager().scenarioAvatar;
            }
            else if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "StartScene")
            {
                return null;
            }
            else
            {
                if (logError)
                {
                    Debug.LogErrorFormat("current Scene ({0}) have not scenario avatar, stack: {1}, state: {2}",
                        UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, Environment.StackTrace, stateID.ToString());
                }
                return null;
            }
            // Activates the avatar's object before returning it, so callers get a visible avatar.
            GUIUtils.SetActive(true, avatar);
            return avatar;
        }

        protected ScenarioAvatar ShowAvatar(AvatarPosition pos)
        {
            var avatar = GetAvatar();
            if (avatar)
            {
                NGUITools.SetActive(avatar.gameObject, true);
                MoveAvatar(pos);
                return avatar;
            }
            Debug.LogError("not found avatar");
            return null;
        }

        protected ScenarioAvatar SetAvatar(AvatarPosition avatarPosition, bool enableSkipButton, bool blockInterface = false, bool backlightAvatar = false)
        {
            var avatar = ShowAvatar(avatarPosition);
            if (enableSkipButton)
            {
                avatar.EnableSkipButton();
            }
            else
            {
                avatar.DisableSkipButton();
            }
            if (backlightAvatar)
            {
                BacklightScenarioAvatar();
            }
            return avatar;
        }

        /// <summary>
        /// Order: text, hide image, pause, then the confirm action; the game stays paused until the
        /// confirm action unpauses it.
        /// </summary>
        protected ScenarioAvatar SetInGameAvatar(AvatarPosition pos, ScenarioTexts scenarioText, Action onConfirm)
        {
            var result = SetAvatar(pos, false, false, false);
            result.SetText(GetText(scenarioText));
            result.DisableImage();
            SetPause(true);
            result.SetConfirmAction(onConfirm);
            return result;
        }

        protected ScenarioAvatar SetInGameAvatar(ScenarioTexts scenarioText, bool enableSkipLabel, Action onConfirm)
        {
            var avatar = SetInGameAvatar(AvatarPosition.Left, scenarioText, onConfirm);
            // Full opacity while the game is paused; OnConfirmInGame lowers it to
            // inGameTransparency.
            avatar.SetTransparency(1.0f);
            avatar.SetActiveSkipLabel(enableSkipLabel);
            return avatar;
        }

        protected ScenarioAvatar SetInGameAvatar(ScenarioTexts scenarioText, bool enableSkipLabel)
        {
            // The default confirm only moves the avatar aside and resumes play.
            return SetInGameAvatar(scenarioText, enableSkipLabel, OnConfirmInGame);
        }

        protected void SetPause(bool state)
        {
            SceneManager().SetPause(state);
        }

        /// <summary>
        /// Moves the avatar out of the way, makes it 70% opaque, hides the skip label and unpauses.
        /// </summary>
        protected void OnConfirmInGame(AvatarPosition avatarPosition)
        {
            var avatar = GetAvatar();
            avatar.Move(avatarPosition);
            avatar.SetTransparency(inGameTransparency);
            avatar.SetActiveSkipLabel(false);
            SetPause(false);
        }

        protected void OnConfirmInGame()
        {
            // On mobile the avatar moves to the joystick position, elsewhere to the confirm-button
            // position.
            OnConfirmInGame(DevelopManager.IsMobile
                ? AvatarPosition.MovedJoystick
                : AvatarPosition.MovedConfirmButton);
        }

        /// <summary>
        /// Sets the target scene and state locally and queues the scene load before reporting the
        /// completed stage to the server.
        /// </summary>
        protected void EndScene(TorriRex.Model.TutorialState nextTutorialState, GameScene nextGameScene, GameState nextGameState)
        {
            Share.SetGameScene(nextGameScene);
            Share.SetCurrentState(nextGameState);
            LoadLevelManager.SetSceneToLoad(nextGameScene);
            Share.Client.Garage.CompleteTutorialStage(nextTutorialState);
        }

        public void SaveTime()
        {
            savedTime = DateTime.UtcNow;
        }

        protected void SaveStartSceneTime()
        {
            sceneUnityTime = Time.time;
        }

        protected TimeSpan TimePassed()
        {
            // Returns zero if the time was never saved, or if the clock now reads earlier than the
            // saved time.
            if (savedTime == DateTime.MinValue)
            {
                Debug.Log("time was not saved, stack: " + Environment.StackTrace);
                return TimeSpan.Zero;
            }
            if (savedTime > DateTime.UtcNow)
            {
                Debug.LogError("saved time is greater then now ");
                return TimeSpan.Zero;
            }
            return DateTime.UtcNow - savedTime;
        }

        /// <summary>
        /// Stays 0 until SaveStartSceneTime runs, in which case SceneTimePassed measures from game
        /// start.
        /// </summary>
        private static float sceneUnityTime = 0;

        protected TimeSpan SceneTimePassed()
        {
            if (sceneUnityTime > Time.time)
            {
                Debug.LogError("saved scene time is greater then now");
                return TimeSpan.Zero;
            }
            // E.g. a scene start at 5.0 and Time.time at 12.5 gives 7.5 seconds.
            return TimeSpan.FromSeconds(Time.time - sceneUnityTime);
        }

        protected void SendFlurryTimedEvent(FlurryEventName eventName, bool saveTime = false)
        {
            // Logs before saving, so the event carries the time since the previous save; with
            // saveTime true, the timer then restarts for the next event.
            FlurryStatManager.LogEvent(eventName, FlurryUtils.TimedParams(TimePassed()));
            if (saveTime)
            {
                SaveTime();
            }
        }

        public override void Act(float dt)
        {
        }

        public override void DoBeforeEntering()
        {
            LogDebug("before enter, state {0}", stateID);
            base.DoBeforeEntering();
            isDone = false;
            // Reports the stage to the server only while the client is active, and never for
            // EndTutorial; the state is sent as an int and the platform as a byte.
            if (Share.Client.Active && stateID != StateID.EndTutorial)
            {
                Share.Client.Garage.DetailedTutorialStage((int)stateID, (byte)DevelopManager.CurrentPlatform);
                LogDebug("send detailed tut stage command, state: {0}, (int){1}", stateID, (int)stateID);
            }
        }

        public override void DoBeforeLeaving()
        {
            LogDebug("before leave, state {0}", stateID);
            base.DoBeforeLeaving();
        }

        /// <summary>
        /// Reset to false on every entry; subclasses set it when their step is finished, and Reason
        /// reads it.
        /// </summary>
        protected bool isDone;

        public const AbilityId tutorialAbilityId = AbilityId.Cannonball;
    }
}
