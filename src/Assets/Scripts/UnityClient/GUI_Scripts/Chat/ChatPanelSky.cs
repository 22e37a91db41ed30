/*
 * Sky variant of the chat that switches between a compact and an expanded view. In the compact
 * view Enter only expands it. Escape, sending, submitting empty text or clicking outside collapses
 * it. Init saves the widget's designed height and text alpha as the expanded values, then starts
 * compact and installs the sky console. Messages are shown without a timestamp.
 */
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Chat
{
	public class ChatPanelSky : ChatPanelBase
    {
        public int SmallChatBodyHeight = 45;
        public GameObject[] OnlyForBigChat;
        public GameObject[] OnlyForSmallChat;

        [Range(0, 1)]
		public float SmallChatTextAlpha = 0.8f;

        private bool _isChatBig;
        private UIWidget _chatWidget;
        private int _chatBigHeight;
        private Collider _chatCollider;
        private UILabel _chatLabel;
        private float _chatTextAlphaNormal;

        /// <summary>
        /// Expanded view focuses the input, restores the saved height and alpha and enables the
        /// collider. Compact view drops focus, uses SmallChatBodyHeight and SmallChatTextAlpha and
        /// disables the collider. Init must run first, since _chatWidget is read without a check.
        /// </summary>
        public void SetChatSize(bool big)
        {
            _isChatBig = big;

            foreach (var obj in OnlyForBigChat)
            {
                obj.SetActive(big);
            }

            foreach (var obj in OnlyForSmallChat)
            {
                obj.SetActive(!big);
            }

			InputText.isSelected = big;
            _chatWidget.height = big ? _chatBigHeight : SmallChatBodyHeight;

			if (_chatLabel != null)
            {
                var color = _chatLabel.color;
                color.a = big ? _chatTextAlphaNormal : SmallChatTextAlpha;
                _chatLabel.color = color;
            }

			if (_chatCollider != null)
			{
    			_chatCollider.enabled = big;
			}
        }

        public void OnClickButtonSetBig()
        {
            SetChatSize(true);
        }

        public void OnClickButtonSetSmall()
        {
            SetChatSize(false);
        }

        protected override int ConnectToChatRoomId
        {
            get
            {
                // Room id is 100 plus the low part of the current battle id, so Lo 7 gives room
                // 107.
                return 100 + (int)Share.Client.Rooms.BattleId.Lo;
            }
        }

	    protected override void Init()
	    {
			base.Init();

			_chatWidget = LabelChat.GetComponent<UIWidget>();
            _chatBigHeight = _chatWidget.height;
			_chatCollider = LabelChat.GetComponent<Collider>();
			if (_chatCollider == null)
			{
				Debug.LogWarning("Chat body has not collider");
			}

			_chatLabel = LabelChat.GetComponent<UILabel>();
            if (_chatLabel != null)
            {
                _chatTextAlphaNormal = _chatLabel.color.a;            
            }

			// Must follow the reads above, because SetChatSize uses _chatBigHeight and
			// _chatTextAlphaNormal.
			SetChatSize(false);

			ChatConsole = new ChatConsoleSky();
	    }

		protected override string FormatMessage(System.DateTime time, string userName, string text)
		{
			if (string.IsNullOrEmpty(userName))
			{
				return text;
			}

			return string.Format("{0} {1}", userName, text);
		}

        protected override void ListenKeyboard()
        {
            base.ListenKeyboard();

            if (_isChatBig && ArenaUtils.NGUIClickOutside(transform))
            {
                SetChatSize(false);
            }
        }

	    protected override void OnKeyEnter()
	    {
            if (!_isChatBig)
			{
				SetChatSize(true);
				return;
			}

			base.OnKeyEnter();
        }

		protected override void OnKeyEscape()
		{
			if (_isChatBig)
			{
                SetChatSize(false);            
            }

			base.OnKeyEscape();
		}

		protected override void SendMyMessage(string text)
		{
            base.SendMyMessage(text);
			SetChatSize(false);
		}

		/// <summary>
		/// Empty input collapses the chat and returns null, so DoSubmit only clears the field.
		/// </summary>
		protected override string CheckInputText(string text)
		{
            if (string.IsNullOrEmpty(text))
            {
				SetChatSize(false);
				return null;
			}

			return base.CheckInputText(text);
		}
	}
}
