/*
 * Garage chat panel that toggles between a compact and a full view and installs the garage
 * console.
 */
using TorriRex.Model.Types;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Chat
{
	public class ChatPanel : ChatPanelBase	
	{		
		public GameObject[] FullChatOn;
		public GameObject[] FullChatOff;
		public UISprite BorderSprite;
		public GameObject[] VisibleObjs;

		public bool IsFullChat
		{
			// The full view counts as open when the chat label exists and is active in the
			// hierarchy.
			get { return LabelChat != null && LabelChat.gameObject.activeInHierarchy; }
		}

		public void SwitchFullChat()
		{
			// Both object groups and the input focus are set to the opposite of the current view.
			var fullChatOn = !IsFullChat;

			foreach (var obj in FullChatOff)
			{
				obj.SetActive(!fullChatOn);
			}

			foreach (var obj in FullChatOn)
			{
				obj.SetActive(fullChatOn);
			}

			if (fullChatOn)
			{
				InputFocusOn();
			}
			else
			{
				InputFocusOff();
			}
		}

		

		protected override int ConnectToChatRoomId { get { return 1; } }
		protected override void OnKeyEnter()
		{
			// The first Enter only opens the full view; later presses go to the base handling.
			if (!IsFullChat)
			{
				SwitchFullChat();
				return;
			}

			base.OnKeyEnter();
		}

		protected override void Init()
		{
			base.Init();
			ChatConsole = new ChatConsoleGarage();
		}
	}
}
