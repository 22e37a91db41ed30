/*
 * Test panel for the social network interface. Its button methods open posting, invite and
 * purchase dialogs or request friend and user lists, and the callbacks log whatever comes back.
 * Once Socnet reports ready, Update runs Init a single time to log the platform's details and
 * request the user's own info. Every Unity log message is captured into a 100-entry ring buffer,
 * and on the next Update the buffer is written, newest first, into the LogText field.
 */
using System;
using System.Linq;
using UnityClient.Social;
using UnityEngine;
using System.Text;
using UnityEngine.UI;

namespace UnityClient.test
{
    public class TestSocial : MonoBehaviour
    {
        public InputField LogText;

        /// <summary>
        /// Fixed ids queried by ButtonGetUsersInfo through GetUsersId.
        /// </summary>
        private readonly string[] _getUsersInfo = { "100000001", "100000002" };
        /// <summary>
        /// Ring buffer of formatted log lines. _logIndex is the next slot to write and wraps back
        /// to 0 after slot 99.
        /// </summary>
        private readonly string[] _log = new string[100];
        private readonly StringBuilder _sb = new StringBuilder();
        private bool _inited, _doUpdateLog;
        private int _logIndex;

        public ISocnet Socnet { get; private set; }

        /// <summary>Вызов диалога публикации в соц.сети.</summary>
        public void ButtonPostWall()
        {
            Debug.Log("Do PostWall");
            // Every button method dereferences Socnet directly, so each one needs a social network
            // to be present. Start only warns when it is missing.
            Socnet.DoPostWall("Test post wall text.", "Title post wall", null);
        }

        /// <summary>Вызов диалога приглашения друзей.</summary>
        public void ButtonInviteFriend()
        {
            Debug.Log("Do InviteFriend");
            Socnet.DoInviteFriend("Test invite friend text.");
        }

        /// <summary>Вызов диалога покупки лотов.</summary>
        public void ButtonBuyLot()
        {
            var lot = SocialBuyLot.gold1;
            Debug.Log("Do BuyLot. lot=" + lot);
            Socnet.BuyLot(lot, OnBuyLotSuccess, OnBuyLotError);
        }

        /// <summary>Состав друзей в этом приложении.</summary>
        public void ButtonGetAppFriends()
        {
            Debug.Log("Do GetAppFriends.");
            Socnet.GetFriendsInApp(OnGetAppFriends);
        }

        /// <summary>Все мои друзья.</summary>
        public void ButtonGetMyFriends()
        {
            Debug.Log("Do GetMyFriends.");
            Socnet.GetMyFriends(OnGetMyFriends);
        }

        /// <summary>Информация по списку пользователей.</summary>
        public void ButtonGetUsersInfo()
        {
            var userIds = GetUsersId();
            Debug.Log("Do GetUsersInfo: " + String.Join(",", userIds));
            Socnet.GetUsersInfo(userIds, OnGetUsersInfo);
        }

        public void Start()
        {
            if (Socnet == null)
            {
                Debug.LogWarning("Undefined Socnet. Check PlayerSettings.DefineSymbols");
                return;
            }
            Debug.Log("Started at platform " + Socnet.Type);
        }

        public void Awake()
        {
            // Subscribed in Awake, so messages logged before Start are captured, including Start's
            // own warning about a missing Socnet.
            Application.logMessageReceived += GlobalHandleLog;
        }

        public void Update()
        {
            // _inited limits Init to one call, even though readiness is checked every frame.
            if (!_inited && Socnet != null && Socnet.Ready)
            {
                Init();
            }

            // Log messages only set a flag, so the text field is rebuilt at most once per frame
            // however many messages arrived.
            if (_doUpdateLog)
            {
                _doUpdateLog = false;
                UpdateLog();
            }
        }

        private void Init()
        {
            _inited = true;
            Debug.Log("Socnet is ready. " +
                      "MySocialId=" + Socnet.MySocialId + " " +
                      "BaseUrl=" + Socnet.BaseUrl + " " +
                      "CanWallPost=" + Socnet.CanWallPost + " " +
                      "CanInviteFriend=" + Socnet.CanInviteFriend);
            Debug.Log("Do GetMyInfo()");
            Socnet.GetMyInfo(OnGetMyInfo);
        }

        private void OnGetMyFriends(SocialFriend[] friends)
        {
            Debug.Log("OnGetMyFriends. Fiends count=" + friends.Length + " List:");
            foreach (var friend in friends)
            {
                Debug.Log(" " + friend);
            }
        }

        private void OnGetMyInfo(SocialFriend user)
        {
            Debug.Log("OnGetMyInfo. " + user);
        }

        private void OnGetAppFriends(SocialFriend[] friends)
        {
            Debug.LogFormat("OnGetAppFriends [{0}].\n  {1}", friends.Length,
                String.Join("\n  ", friends.Select(x => x.ToString()).ToArray()));
        }

        private void OnGetUsersInfo(SocialFriend[] users)
        {
            Debug.LogFormat("OnGetUsersInfo [{0}].\n  {1}", users.Length,
                String.Join("\n  ", users.Select(x => x.ToString()).ToArray()));
        }

        private void OnBuyLotSuccess()
        {
            Debug.Log("OnBuyLotSuccess");
        }

        private void OnBuyLotError()
        {
            Debug.Log("OnBuyLotError");
        }

        private string[] GetUsersId()
        {
            return _getUsersInfo;
        }

        private void GlobalHandleLog(String text, String stackTrace, LogType type)
        {
            var now = DateTime.Now;
            if (_logIndex >= _log.Length)
            {
                _logIndex = 0;
            }
            // Plain logs keep just the text. Warnings, errors and exceptions get a [Type] prefix,
            // followed by their stack trace on a new line when one is present.
            _log[_logIndex++] = (now.ToString("H:mm:ss.ff | ")) +
                                (type == LogType.Log
                                    ? text
                                    : ("[" + type + "] " + text + (String.IsNullOrEmpty(stackTrace) ? String.Empty : "\n" + stackTrace)));
            _doUpdateLog = true;
        }

        private void UpdateLog()
        {
            if (LogText == null)
            {
                return;
            }

            // Reuses one builder by clearing its length instead of allocating a new one.
            _sb.Length = 0;
            // Walks backwards from the newest entry through all 100 slots, wrapping from 0 to 99
            // and skipping empty slots. For example, after three messages _logIndex is 3, so slots
            // 2, 1 and 0 are shown and slots 99 down to 3 are still empty.
            var id = _logIndex - 1;

            for (var i = 0; i < _log.Length; i++)
            {
                if (id < 0)
                {
                    id = _log.Length - 1;
                }

                var value = _log[id--];
                if (!String.IsNullOrEmpty(value))
                {
                    _sb.Append(value).Append("\n");
                }
            }

            LogText.text = _sb.ToString();
        }
    }
}
