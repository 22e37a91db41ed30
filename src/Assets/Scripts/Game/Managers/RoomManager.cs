/*
 * Receives room-service callbacks from the network client and turns them into changes to the
 * shared game state, scene loads and updates to whichever scene is open. Garage-side events go to
 * Share.GarageScene and battle-side events go to Share.GameScene, each only when that scene object
 * is set. This way a callback that arrives while the other scene, or the loading scene, is active
 * does nothing.
 */
using System;
using TorriRex.Client.Net;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Game;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace UnityClient.Managers
{
    public class RoomManager : IRoomServiceListener
    {
        /// <summary>
        /// Registers itself as the listener on Share.Client.Rooms, so Share.Client must already
        /// exist when this is constructed.
        /// </summary>
        internal RoomManager()
        {
            Rooms.Listener = this;
        }

        void IRoomServiceListener.StartDeathmatch()
        {
            Share.SetCurrentState(GameState.Deathmatch);
        }

        void IRoomServiceListener.EndDeathmatch()
        {
            Share.SetCurrentState(GameState.EndDeathmatch);

            if (Share.GameScene != null)
                Share.GameScene.ResetGameForCurrentState();
        }

        void IRoomServiceListener.LoadScene(GameScene scene, CombatState state)
        {
            // The scene and state are set before the reset, so ResetGameForCurrentState sees the
            // new state. The level load is requested only after that.
            Share.SetGameScene(scene);
            
            Share.SetCurrentState(ArenaUtils.ConvertState(state));
            if (Share.GameScene != null)
                Share.GameScene.ResetGameForCurrentState();

            LoadLevelManager.SetSceneToLoad(scene);
            UnityConfigs.Audio.GUISounds.Play(GUISoundManager.GUISoundType.StartBattle, 0);
            StartDeathmatchScript.OnReceiveResponse();
            StatManager.OnStartBattle();
        }

        void IRoomServiceListener.UpdateShipsPanel()
        {
            if (Share.GarageScene != null)
                Share.GarageScene.UpdateShipsPanel();
        }

        void IRoomServiceListener.FightCancelled()
        {
            if (Share.GarageScene != null)
                Share.GarageScene.OnFightCancelled();
        }

        void IRoomServiceListener.NoFightingBeforeRestart()
        {
            // The flag is set even when no garage scene is open, so it can be read later.
            Share.AwaitingRestart = true;
            if (Share.GarageScene != null)
                Share.GarageScene.NoFightingBeforeRestart();
        }

        void IRoomServiceListener.UpdateRoomProgress(int count, TimeSpan leftToWait)
        {
            if (Share.GarageScene != null)
                Share.GarageScene.UpdateRoomProgress(count, leftToWait);
        }
        
        void IRoomServiceListener.SetGameStats(TorriRex.Model.GameStatistic gameStat, bool showWindow)
        {
            if (Share.GameScene != null)
                Share.GameScene.SetGameStats(gameStat, showWindow);
        }

        void IRoomServiceListener.ResetGameForCurrentState()
        {
            if (Share.GameScene != null)
                Share.GameScene.ResetGameForCurrentState();
        }

        /// <summary>
        /// Returns the client to the garage state and starts loading the garage scene.
        /// </summary>
        void IRoomServiceListener.Removed()
        {
            Share.SetCurrentState(GameState.Garage);
            LoadLevelManager.SetSceneToLoad(GameScene.Garage);
        }

        public CurrentPlayerController CurrentPlayerController
        {
            get { return CurrentPlayerController.Instance; }
        }

        public RoomsService Rooms
        {
            // Read through Share.Client on every access rather than cached.
            get { return Share.Client.Rooms; }
        }
    }
}
