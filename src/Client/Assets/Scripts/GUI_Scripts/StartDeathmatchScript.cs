/*
 * Joins a room for the configured scene when clicked, then blocks repeat joins for a while. Play
 * runs at most one coroutine at a time. The coroutine notifies the level select scene, waits for
 * the client to become active, joins, and then waits until OnReceiveResponse sets the flag or
 * timeBlockingJoining seconds pass.
 */
using System.Collections;
using UnityEngine;
using TorriRex.Model.Config;

namespace UnityClient.GUI_Scripts
{
    class StartDeathmatchScript : MonoBehaviour
    {
        public GameScene gameScene;
        [SerializeField]
        private float timeBlockingJoining = 5.0f;

        private Coroutine playRoutine;

        /// <summary>
        /// Static, so it is shared by every instance, and a response clears the wait for all of
        /// them.
        /// </summary>
        private static bool canSendCommand;
        void Awake()
        {
            canSendCommand = true;
        }

        void OnClick()
        {
            Play();
        }

        IEnumerator PlayRoutine()
        {
            if (Share.SelectLevelScene)
            {
                Share.SelectLevelScene.OnStartPlay();
            }

            while (!Share.Client.Active)
            {
                yield return new WaitForFixedUpdate();
            }
            Share.Client.Rooms.JoinByScene(gameScene);
            canSendCommand = false;
            var startTime = Time.time;
            // With the default 5 seconds and no response, the wait ends 5 seconds after the join
            // request.
            while (!canSendCommand && Time.time < startTime + timeBlockingJoining)
            {
                yield return new WaitForFixedUpdate();
            }
            canSendCommand = true;
            // Clearing the handle is what lets Play start a new join.
            playRoutine = null;
        }

        public void Play()
        {
            if (playRoutine == null)
            {
                playRoutine = StartCoroutine(PlayRoutine());
            }
        }

        public static void OnReceiveResponse()
        {
            canSendCommand = true;
        }
    }
}
