/*
 * Runs a chat panel. Start subscribes to the client's garage-entered, new-message, mute and
 * user-info events. Update then waits a few frames, enters the room that the subclass gives in
 * ConnectToChatRoomId, and after that polls Enter and Escape. Outgoing text goes through DoSubmit:
 * first the chat console, then CheckInputText, then CheckBan for mute and flood limits, and
 * finally SendMyMessage, which shows the text locally and sends it. Incoming messages queue in
 * _waitUsersInfo while the sender's nick is unknown or the panel is disabled; they are shown in
 * order once user info arrives or the panel is enabled again.
 */
using System;
using System.Collections.Generic;
using Client;
using Client.Chat;
using Common.Nexus;
using Model.Messages;
using TorriRex.Model;
using UnityClient.Managers;
using UnityClient.Utility;
using Unity.Localization;
using UnityEngine;
using Input = UnityEngine.Input;

namespace UnityClient.GUI_Scripts.Chat
{
    /// <summary>
    /// Панель чата
    /// </summary>
    public abstract class ChatPanelBase : MonoBehaviour
    {
        /// <summary> Количество подряд идущих сообщений, после которых включается анти-флуд. </summary>
        private const int SpamCheckCount = 5;

        /// <summary> Анти-флуд, что подряд было столько-то сообщений за столько-то секунд. </summary>
        private const int SpamCheckPeriod = 7;

        /// <summary> Время на которое запрещается писать, при срабатывании анти-флуда. </summary>
        private const int SpamBanPeriod = 59;

        /// <summary>
        /// Send times of the local user's recent messages, oldest first; after each counted send,
        /// CheckBan keeps at most SpamCheckCount of them.
        /// </summary>
        private List<DateTime> _antiSpam;

        /// <summary>
        /// Hex RGB colour used in [RRGGBB]...[-] tags around mute and unmute notices.
        /// </summary>
        private string _colorModer = "AF3800";

        /// <summary>
        /// Colour for the local user's own nick; _colorNickname below is used for everyone else.
        /// </summary>
        private string _colorNicknameMy = "FFFD6A";
        private string _colorNickname = "DE8D34";

        /// <summary>
        /// Action flags offered in ChatActionWindow when a nick is clicked: regular users get reply
        /// and complaint, moderators get reply and mute.
        /// </summary>
        private ChatActionWin.ChatActionEnum _actionNormal = ChatActionWin.ChatActionEnum.Answer
                                                           | ChatActionWin.ChatActionEnum.Abuse;

        private ChatActionWin.ChatActionEnum _actionModer = ChatActionWin.ChatActionEnum.Answer
                                                          | ChatActionWin.ChatActionEnum.Mute;

        /// <summary>
        /// Room to enter; zero or below turns off connecting, keyboard handling and the room switch
        /// in OnDestroy.
        /// </summary>
        protected abstract int ConnectToChatRoomId { get; }

        /// <summary>
        /// Must be assigned, since Start subscribes to its clicks without a null check.
        /// </summary>
        public LabelChat LabelChat;

        /// <summary> Окно для ввода сообщений. </summary>
        public UIInput InputText;

        /// <summary>
        /// Optional countdown shown while the user is muted or blocked for flooding.
        /// </summary>
        public TimeLeftLabel SpamBan;

        public UILabel SpamTitle;

        public ChatActionWin ChatActionWindow;

        public ChatDialogWin ChatDialogWin;

        /// <summary>
        /// Optional TextMeshPro line that repeats each incoming message and fades it out.
        /// </summary>
        [SerializeField]
        private HiddenChatLabel _hiddenChat;

		/// <summary>
		/// Console commands skip the ban check and are never sent as chat. Text that is empty after
		/// trimming only clears and refocuses the input. CheckBan(true) records this send for flood
		/// counting, so it runs only for real messages. When it blocks, the typed text stays in the
		/// input.
		/// </summary>
		public void DoSubmit()
		{
		    if (ChatConsole != null)
		    {
                if (ChatConsole.IsCommand(InputText.value))
                {
                    ChatConsole.HandleCommand(InputText.value);
                    InputText.value = string.Empty;
                    InputFocusOn();
                    return;
                }
            }

			string text = CheckInputText(InputText.value);
			if (string.IsNullOrEmpty(text))
			{
				InputText.value = string.Empty;
				InputText.isSelected = true;
				return;
			}

			if (CheckBan(true))
			{
				return;
			}

			InputText.value = string.Empty;

			SendMyMessage(text);
            InputFocusOn();
            StatManager.OnSendChatMessage(text);
		}

        public ChatConsoleBase ChatConsole { get; protected set; }

		/// <summary>
		/// Always false in test runs, so the mute action is never offered there.
		/// </summary>
		public bool IamModerator
		{
		    get
		    {
		        if (GameManager.IsTestRun)
                    return false;

			    return Share.Client.User.Chat.Moderator;
			}
		}

        /// <summary>
        /// Set once Enter has been called for the room; it gates input focus and the room switch in
        /// OnDestroy.
        /// </summary>
        public bool ConnectedChat { get; private set; }

		/// <summary>
		/// Does nothing before the first room entry or while the input is inactive.
		/// </summary>
		public void InputFocusOn()
		{
			if (ConnectedChat && InputText != null && InputText.gameObject.activeInHierarchy)
			{
				InputText.isSelected = true;
			}
		}

		public void InputFocusOff()
		{
			if (InputText != null)
			{
				InputText.isSelected = false;
			}
		}

		/// <summary>
		/// The lists are created here rather than in field initialisers. OnEnable relies on
		/// _waitUsersInfo still being null to skip the first enable, which Unity runs before Start.
		/// </summary>
		public void Start()
		{
			_antiSpam = new List<DateTime>();
			_waitUsersInfo = new List<Message>();
			LabelChat.OnChatClick += OnChatClick;
			InputText.selectAllTextOnFocus = false;

			Share.Client.Garage.Entered += OnUserConnected;
			Share.Client.Chat.Messages.New += ChatOnNewMessage;
			Share.Client.Chat.Muted += ChatOnMuted;
			Share.Client.Info.Users.Updated += OnUsersInfoUpdated;

		    if (!GameManager.IsTestRun)
		    {
		        // A mute already set on the user's profile shows its countdown at once;
		        // CheckBan(false) does not count a message.
		        if (Share.Client.User.Chat.MuteEnd > DateTime.UtcNow)
		        {
		            _muteBanedTo = Share.Client.User.Chat.MuteEnd;
		            CheckBan(false);
		        }
		    }

			Init();

			_enabled = true;
		    // Counted down once per enabled Update, so the room is entered on the third such frame
		    // after Start.
		    _waitToConnectChat = 3;
		}

	    /// <summary>
	    /// Later enables mark the panel live and flush queued messages whose senders are now known.
	    /// </summary>
	    public virtual void OnEnable()
	    {
			if (_waitUsersInfo != null)
			{
                _enabled = true;
				CheckWaitUsers();
			}

            StatManager.OnOpenPanel(StatManager.PanelType.ChatPanel);
		}

		/// <summary>
		/// While disabled, ChatOnNewMessage queues every message instead of showing it.
		/// </summary>
		public void OnDisable()
		{
            if (ChatActionWindow != null)
			{
				ChatActionWindow.Hide();
			}

			if (ChatDialogWin != null)
			{
				ChatDialogWin.Hide();
			}

			if (InputText != null)
            {
                InputText.isSelected = false;
            }

            _enabled = false;

            StatManager.OnClosePanel(StatManager.PanelType.ChatPanel);
		}

		/// <summary>
		/// Switches the client to room 0, but only if this panel entered its own room and the
		/// client is still active.
		/// </summary>
		public void OnDestroy()
		{
			Share.Client.Garage.Entered -= OnUserConnected;
			Share.Client.Chat.Messages.New -= ChatOnNewMessage;
			Share.Client.Chat.Muted -= ChatOnMuted;
			Share.Client.Info.Users.Updated -= OnUsersInfoUpdated;

            if (ConnectedChat && Share.Client.Active && ConnectToChatRoomId > 0)
            {
                Share.Client.Chat.Enter(0);
			    ConnectedChat = false;
            }
		}

		/// <summary>
		/// Nothing runs while disabled or without a room. Keys are ignored until the delayed
		/// connect step has passed, and also while the garage nickname panel is open.
		/// </summary>
		public virtual void Update()
		{
		    if (!_enabled)
		        return;

            if (ConnectToChatRoomId <= 0)
                return;

            if (_waitToConnectChat > 0)
            {
                if (--_waitToConnectChat == 0)
                {
                    ConnectToChat();
                }
            }
            else if (Share.GarageScene == null || !Share.GarageScene.chooseNickPanel.gameObject.activeInHierarchy)
            {
				ListenKeyboard();
			}
		}

		/// <summary>
		/// Enter wins over Escape when both are pressed in the same frame.
		/// </summary>
		protected virtual void ListenKeyboard()
		{
			if (Input.GetKeyDown(KeyCode.Return)
				|| Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				OnKeyEnter();
			}
			else if (Input.GetKeyDown(KeyCode.Escape))
			{
				OnKeyEscape();
			}
		}

		/// <summary>
		/// Antimat is built only for Russian; in other languages _antimat stays null and AddMessage
		/// skips the filter.
		/// </summary>
		protected virtual void Init()
		{
            if (Lang.Instance.Language == "ru")
			{
				_antimat = new Antimat(Lang.Instance["Chat.Matfilter"]);
			}

			if (ChatActionWindow != null)
			{
				ChatActionWindow.OnUserAction += OnUserAction;
				ChatActionWindow.OnUserMute += DoUserMute;
				ChatActionWindow.Hide();
			}

			if (ChatDialogWin != null)
			{
				ChatDialogWin.Hide();
			}
		}

		/// <summary>
		/// Line breaks become spaces before trimming, so "hi\nthere " becomes "hi there"; null
		/// passes through and DoSubmit treats it as empty.
		/// </summary>
		protected virtual string CheckInputText(string text)
		{
            if (text != null)
            {
                text = text.Replace('\n', ' ').Replace('\r', ' ').Trim();
            }
            return text;
        }

		protected virtual void OnKeyEscape()
		{
			if (ChatActionWindow != null)
			{
				ChatActionWindow.Hide();
			}

			if (ChatDialogWin != null)
			{
				ChatDialogWin.Hide();
			}

			InputText.isSelected = false;
        }

		/// <summary>
		/// While banned, Enter neither submits nor focuses. If the input is focused it submits.
		/// Otherwise it takes focus only when no other active NGUI input holds the selection.
		/// </summary>
		protected virtual void OnKeyEnter()
		{
			if (ChatActionWindow != null)
			{
				ChatActionWindow.Hide();
			}

            if (CheckBan(false))
				return;

			if (InputText.isSelected)
			{
				DoSubmit();
			}
			else
			{
				if (UIInput.selection == null || !UIInput.selection.gameObject.activeInHierarchy)
				{
					InputText.isSelected = true;
                }
			}
		}

		/// <summary>
		/// A mute of the local user updates the ban deadline and countdown. A mute of anyone else
		/// removes that user's shown messages. In both cases a notice is added if the victim's nick
		/// is known.
		/// </summary>
		private void ChatOnMuted(ObjectId victim, DateTime dt, ObjectId actor)
		{
			if (victim == Share.Client.User.Id)
			{
				_muteBanedTo = dt;
				CheckBan(false);
			}
			else
			{
				LabelChat.RemoveAllMessagesFrom(victim);
			}

			string formattedNick = FormatNickName(victim);
			if (formattedNick != null)
			{
				string text;
				DateTime now = DateTime.UtcNow;
				TimeSpan diff = dt - now;
				// Remaining time is rounded to whole minutes: 100 seconds gives 2, and 20 seconds
				// gives 0. A result of zero or less, including a time already past, is announced
				// as an unmute.
				int totalMin = Mathf.RoundToInt((float)diff.TotalMinutes);
				if (totalMin > 0)
				{
					diff = TimeSpan.FromMinutes(totalMin);
					text = "[" + _colorModer + "]"
						+ string.Format(LangUtils.Lang("Chat.Action.Muted"), formattedNick, TimeUtils.ToUiString(diff, null, false))
						+ "[-]";
				}
				else
				{
					text = "[" + _colorModer + "]"
						+ string.Format(LangUtils.Lang("Chat.Action.Unmuted"), formattedNick)
						+ "[-]";
				}

				// No nick is passed, so FormatMessage shows only the time and the notice.
				LabelChat.Add(FormatMessage(now, null, text), victim);
			}
		}

		/// <summary>
		/// Only None, Answer and Abuse are accepted; mutes arrive through the separate OnUserMute
		/// event, and any other value, combined flags included, throws.
		/// </summary>
		private void OnUserAction(ObjectId userid, ChatActionWin.ChatActionEnum action)
		{
			switch (action)
			{
				case ChatActionWin.ChatActionEnum.None:
					break;
				case ChatActionWin.ChatActionEnum.Answer:
					DoAnswer(userid);
					break;
				case ChatActionWin.ChatActionEnum.Abuse:
					AscAbuse(userid);
					break;
				default:
					throw new ArgumentOutOfRangeException("action", action, null);
			}
		}

		/// <summary> Сообщить серверу что нужно замутить юзера. </summary>
		protected void DoUserMute(ObjectId userid, int duration)
		{
            // duration is in seconds from now; the line is logged even when the request is not
            // sent because the user is not a moderator.
            Debug.Log("Do mute user=" + userid + " duration seconds=" + duration);
			if (IamModerator)
			{
                Share.Client.Chat.Mute(userid, DateTime.UtcNow.AddSeconds(duration));
            }
        }

        /// <summary> Сообщить серверу жалобу на юзера. </summary>
        protected void AscAbuse(ObjectId userid)
        {
            // Asks for confirmation first; the complaint goes out only from the dialog's submit
            // button, and nothing happens without a dialog or a known nick.
            if (ChatDialogWin == null)
            {
                return;
            }

            string nick = Share.Client.Info.Users.Get(userid, true).Nick;
            if (string.IsNullOrEmpty(nick))
            {
                return;
            }

            ChatDialogWin.Init(LangUtils.Lang("Chat.Action.DoAbuse", nick), 
                LangUtils.Lang("Chat.Action.Abuse"), // button
                () => DoAbuse(userid), // submit button
                LangUtils.Lang("Chat.Cancel"), // cancel button
                null); // cancel callback
        }

        /// <summary> Сообщить серверу жалобу на юзера. </summary>
        protected void DoAbuse(ObjectId userid)
        {
            Debug.Log("Do abuse " + userid);
            Share.Client.Chat.Complaint(userid, null);
        }

        /// <summary>
        /// Puts "&gt;nick: " before the input and replaces an earlier reply prefix. With input
        /// "&gt;Bob: hi" and nick Ann the result is "&gt;Ann: hi". A leading "&gt;" with no colon
        /// is kept whole, so "&gt;x" becomes "&gt;Ann: &gt;x". The cursor is then placed at the
        /// end.
        /// </summary>
        protected void DoAnswer(ObjectId userid)
        {
            string nick = Share.Client.Info.Users.Get(userid, true).Nick;
            if (string.IsNullOrEmpty(nick))
            {
                return;
            }

            string text = InputText.value;
            if (text == null)
            {
                text = string.Empty;
            }
            else if (text.StartsWith(">"))
            {
                int n = text.IndexOf(':');
                if (n > 0)
                {
                    text = text.Substring(n + 1).Trim();
                }
            }
            text = ">" + nick + ": " + text;

            InputText.isSelected = true;
            InputText.value = text;
            InputText.cursorPosition = text.Length;
        }

        /// <summary>
        /// Frames left before Update calls ConnectToChat; zero means the delayed step has passed.
        /// </summary>
        private int _waitToConnectChat;

        /// <summary>
        /// Reached both from the delayed Update step and from every garage entry, so Enter can be
        /// called more than once.
        /// </summary>
        protected void ConnectToChat()
        {
            if (Share.Client.Active && ConnectToChatRoomId > 0)
            {
                MonoBehaviourUtils.LogDebug(this, "Chat enter room #" + ConnectToChatRoomId);

                Share.Client.Chat.Enter(ConnectToChatRoomId);
                ConnectedChat = true;
            }
        }

        private void OnUserConnected()
        {
            ConnectToChat();
        }

        /// <summary>
        /// Returns true while a mute or a flood block is active and shows whichever has more time
        /// left. Only with addNewMessage and no active block is the send time recorded and checked
        /// for flooding.
        /// </summary>
        protected bool CheckBan(bool addNewMessage)
        {
            DateTime now = DateTime.UtcNow;

            int banSecondsTotal = 0;
            int floodSecondsTotal = 0;

            // check ban
            if (_muteBanedTo.HasValue)
            {
                // The cast truncates, so 1.9 seconds left counts as 1; a mute with under 2 seconds
                // left is cleared.
                banSecondsTotal = (int)(_muteBanedTo.Value - now).TotalSeconds;
                if (banSecondsTotal < 2)
                {
                    _muteBanedTo = null;
                    banSecondsTotal = 0;
                }
            }

            // check flood
            if (_fludBanedTo.HasValue)
            {
                floodSecondsTotal = (int)(_fludBanedTo.Value - now).TotalSeconds;
                if (floodSecondsTotal < 1)
                {
                    _fludBanedTo = null;
                    floodSecondsTotal = 0;
                }
            }

            // check flood
            if (addNewMessage)
            {
                if (banSecondsTotal <= 0 && floodSecondsTotal <= 0)
                {
                    _antiSpam.Add(now); // add current message time
                    // Checks begin from the sixth recorded send. With sends at 0, 1, 2, 3, 4 and 5
                    // seconds, the sixth trims the list to 1..5, 5 - 1 = 4 is under 7, and a
                    // 59-second block starts that also rejects this message.
                    if (_antiSpam.Count > SpamCheckCount)
                    {
                        _antiSpam.RemoveAt(0);

                        // check is last N messages quckly
                        double t = (now - _antiSpam[0]).TotalSeconds;
                        if (t < SpamCheckPeriod)
                        {
                            // flood!
                            _fludBanedTo = now.AddSeconds(SpamBanPeriod);
                            floodSecondsTotal = SpamBanPeriod;
                        }
                    }
                }
            }

            // check bans end
            if (banSecondsTotal > 0 || floodSecondsTotal > 0)
            {
                // When both are equal, the flood text is shown.
                if (banSecondsTotal > floodSecondsTotal)
                {
                    ShowBan(banSecondsTotal, LangUtils.Lang("Chat.Banned"));
                }
                else
                {
                    ShowBan(floodSecondsTotal, LangUtils.Lang("Chat.Flud"));
                }
                return true;
            }

            // hide ban title
            if (SpamBan != null && SpamBan.Enabled)
            {
                ShowBan(0, null);
            }
            return false;
        }

        /// <summary>
        /// A positive value drops input focus and restarts the countdown only if that lengthens it,
        /// so a shorter flood block never cuts a running mute timer short. Zero passes 0 to an
        /// enabled timer.
        /// </summary>
        protected void ShowBan(int banSeconds, string banTitle)
        {
            if (banSeconds > 0)
            {
                InputText.isSelected = false;

                if (SpamTitle != null)
                {
                    SpamTitle.text = banTitle;
                }

                if (SpamBan != null && SpamBan.SecondsLeft < banSeconds)
                {
                    SpamBan.StartTimer(banSeconds);
                }
            }
            else if (SpamBan != null)
            {
                if(SpamBan.Enabled)
                    SpamBan.StartTimer(0);
            }
        }

        /// <summary>
        /// Without a valid nickname the text is dropped and the nickname panel opens; DoSubmit has
        /// already cleared the input. The local copy is added here because ChatOnNewMessage ignores
        /// the user's own messages, and that copy does not pass through the antimat filter.
        /// </summary>
        protected virtual void SendMyMessage(string text)
        {
            if (!User.IsValidNick(Share.Client.User.NickName))
            {
                AscEnterNickname();
                return;
            }

            LabelChat.Add(FormatMessage(DateTime.UtcNow, FormatNickName(Share.Client.User.Id), CleanText(text)),
                          Share.Client.User.Id);
            LabelChat.DoAutoscroll();
            Share.Client.Chat.Message(text);
        }

        private void AscEnterNickname()
        {
            if (Share.GarageScene != null && Share.GarageScene.chooseNickPanel != null)
            {
                GUIUtils.SetActive(true, Share.GarageScene.chooseNickPanel);
            }
        }

        /// <summary>
        /// A sender without cached info goes to the queue, which CheckWaitUsers flushes later.
        /// </summary>
        private void AddMessage(Message message)
        {
            string fromNick = FormatNickName(message.Header.From);
            if (fromNick == null)
            {
                AddWait(message);
                return;
            }

            string text = CleanText(message.Header.Text);    
            if (_antimat != null)         
            {
				text = _antimat.RemoveMat(text, IamModerator);
            }

            LabelChat.Add(FormatMessage(message.Time, fromNick, text), message.Header.From);

            if (_hiddenChat != null)
                _hiddenChat.SetText(FormatMessage(message.Time, TextMeshFormatNickName(message.Header.From), text));
        }

        /// <summary>
        /// "[b]" becomes "{b}", so user text holds no square brackets that could be read together
        /// with the colour tags added around it.
        /// </summary>
        protected string CleanText(string text)
        {
            return text.Replace('[', '{').Replace(']', '}');
        }

        /// <summary>
        /// Gives "[DE8D34]|Bob|[-]" for another user, and null when the sender's info is not cached
        /// yet; callers use null to queue a message or skip a notice.
        /// </summary>
        protected string FormatNickName(ObjectId id)
        {
            if (id == Share.Client.User.Id)
                return "[" + _colorNicknameMy + "]|" + CleanText(Share.Client.User.NickName) + "|[-]";
            if (Share.Client.Info.Users.Has(id, true))
                return "[" + _colorNickname + "]|" + CleanText(Share.Client.Info.Users.Get(id, true).Nick) + "|[-]";

            return null; // not known yet
        }

        /// <summary>
        /// Same lookup as FormatNickName, but the colour gets an "FF" alpha suffix for the
        /// TextMeshPro helper.
        /// </summary>
        protected string TextMeshFormatNickName(ObjectId id)
        {
            if (id == Share.Client.User.Id)
                return GUIUtils.TextMeshColoredString(CleanText(Share.Client.User.NickName), _colorNicknameMy + "FF");
            if (Share.Client.Info.Users.Has(id, true))
                return GUIUtils.TextMeshColoredString(CleanText(Share.Client.Info.Users.Get(id, true).Nick), _colorNickname + "FF");

            return null; // not known yet
        }

        /// <summary>
        /// Converts from UTC to local time; a message at 14:05 from Bob reads "14:05 Bob hi", and
        /// without a nick only the time and text are shown.
        /// </summary>
        protected virtual string FormatMessage(DateTime time, string userName, string text)
        {
            time = time.ToLocalTime();

            if (string.IsNullOrEmpty(userName))
            {
                return string.Format("{0:00}:{1:00} {2}",
                                     time.Hour, time.Minute,
                                     text);
            }
            else
            {
                return string.Format("{0:00}:{1:00} {2} {3}",
                                     time.Hour, time.Minute,
                                     userName,
                                     text);
            }
        }

        /// <summary>
        /// Пользователи еще не имеют ника (негде взять) показывает ранее записанные сообщения.
        /// </summary>
        private List<Message> _waitUsersInfo;

        /// <summary>
        /// Set in Start and OnEnable and cleared in OnDisable; it gates Update and decides whether
        /// incoming messages are shown or queued.
        /// </summary>
        private bool _enabled;

        private void AddWait(Message message)
        {
            _waitUsersInfo.Add(message);
        }

        private void ChatOnNewMessage(Message message)
        {
            if (message.Header.From == Share.Client.User.Id)
                return; // ignore my messages

            // Once anything is queued, later messages queue behind it even if their sender is
            // known, which keeps the order of arrival.
            if (_waitUsersInfo.Count > 0 || !_enabled)
            {
                AddWait(message);
            }
            else
            {
                AddMessage(message);
            }
        }

        private void OnUsersInfoUpdated(ObjectId objectId, UserInfo userInfo)
        {
            CheckWaitUsers();
        }

        /// <summary>
        /// Flushes from the front and stops at the first sender still unknown, so messages behind
        /// it keep waiting. It is also reached from user-info updates while the panel is disabled.
        /// </summary>
        private void CheckWaitUsers()
        {
            while (_waitUsersInfo.Count > 0)
            {
                var msg = _waitUsersInfo[0];
                if (Share.Client.Info.Users.Has(msg.Header.From, true))
                {
                    _waitUsersInfo.RemoveAt(0);
                    AddMessage(msg);
                }
                else
                {
                    break;
                }
            }
        }

        private void OnChatClick(ObjectId id)
        {
            // Ignores clicks on no one, on the local user or on users without cached info, and
            // does not reopen an action window that is already showing.
            if (id == ObjectId.Bad ||
                id == Share.Client.User.Id ||
                !Share.Client.Info.Users.Has(id, true))
                return;

            if (ChatActionWindow != null && !ChatActionWindow.Visible)
            {
                ChatActionWindow.Init(id, IamModerator ? _actionModer : _actionNormal);
            }
        }

        #region Anti Flood

        /// <summary>
        /// Есть список последних сообщений и время на которое бан.
        /// </summary>
        private DateTime? _fludBanedTo;

        #endregion

        #region Mute / Ban

        /// <summary>
        /// UTC end of the server mute, taken from the profile at Start or from a mute event;
        /// CheckBan clears it near expiry.
        /// </summary>
        private DateTime? _muteBanedTo;

        #endregion

        #region Anti-Mat

        /// <summary>
        /// Null unless the UI language is Russian.
        /// </summary>
        private Antimat _antimat;

		#endregion
	}
}
