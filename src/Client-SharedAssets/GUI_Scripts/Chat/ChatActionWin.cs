/*
 * Popup menu of actions for one chat user. Init sets the title to the user's nick, builds one
 * button per flag in the requested set, places the menu at the last NGUI hit point and shows it.
 * Buttons come from a pool seeded with the OneLine template and grown by cloning it; a click hides
 * the menu and raises OnUserAction or, for moderator mutes, OnUserMute with a duration in seconds.
 * Choosing Mute rebuilds the menu one frame later with the moderator mute options, and a click
 * outside hides it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorriRex;
using Unity.Localization;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Chat
{
	public class ChatActionWin : MonoBehaviour
	{
		[Flags]
		public enum ChatActionEnum
		{
			None = 0,

			Answer = (1 << 0),

			Abuse = (1 << 1),
			Mute = (1 << 2),

			ModeratorMuteOff = (1 << (0 + 8)),
			ModeratorMute1 = (1 << (1 + 8)),
			ModeratorMute2 = (1 << (2 + 8)),
			ModeratorMute3 = (1 << (4 + 8)),
			ModeratorMute4 = (1 << (5 + 8)),
			ModeratorMute5 = (1 << (6 + 8))
			//Duration 1 week
		}

		public delegate void ChatUserAction(Common.Nexus.ObjectId userId, ChatActionEnum action);

		public delegate void ChatUserMute(Common.Nexus.ObjectId userId, int duration);

        /// <summary>
        /// Seconds per moderator mute option, from ten minutes to one week; ModeratorMute1 to
        /// ModeratorMute5 use indices 0 to 4.
        /// </summary>
        private static readonly int[] ModeratorMuteDuration = { 600, 3600, 10800, 86400, 604800 };

		public UIWidget Background;
		public UILabel TitleLabel;
		public UIButton OneLine;

		private List<UIButton> _buttons;
		private int _buttonsIndex;
		private Common.Nexus.ObjectId _userId;
		private float _startYpos;

		public event ChatUserAction OnUserAction;
		public event ChatUserMute OnUserMute;

		
		public bool Visible
		{
			get { return gameObject.activeSelf; }
		}

		public void Init(Common.Nexus.ObjectId userId, ChatActionEnum actions)
		{
			Debug.Log("Open ChatActionWin. userId=" + userId + " actions=" + actions);
			_userId = userId;
			var userInfo = Share.Client.Info.Users.Get(userId, true);
			TitleLabel.text = userInfo != null ? userInfo.Nick : "";

			CreateActionButtons(actions);

			var p = Background.transform.localPosition;
			// The menu's y is the hit point converted into the parent's local space, raised by 5
			// units.
			p.y = transform.parent.InverseTransformPoint(UICamera.lastHit.point).y + 5;
			Background.transform.localPosition = p;
			gameObject.SetActive(true);
		}

		private void CreateActionButtons(ChatActionEnum actions)
		{
			_buttonsIndex = 0;
			// Read once from the template and reused as the top button's y on every rebuild; 0
			// means not yet read.
			if (_startYpos == 0)
				_startYpos = OneLine.transform.localPosition.y;
			var y = _startYpos;

			// Enum.GetValues returns values in ascending order, so buttons follow flag order; None
			// never matches because ANDing with zero gives zero.
			var acts = from ChatActionEnum act in Enum.GetValues(typeof (ChatActionEnum))
				where (actions & act) != ChatActionEnum.None
				select act;
			foreach (ChatActionEnum act in acts)
			{
				var b = GetNextButton();
				EventDelegate.Set(b.onClick, GetEvent(act));
				var labels = b.GetComponentsInChildren<UILabel>(true);
				labels[0].text = GetText(act);
				var p = b.transform.localPosition;
				p.y = y;
				b.transform.localPosition = p;
				var w = b.GetComponent<UIWidget>();
				// Each button sits its height plus 5 below the previous one; starting at -20 with
				// two 30-high buttons, y ends at -90.
				y -= w.height + 5;
			}

			DisableUnusedButtons();

			// The background height becomes |y|, e.g. 90, and the collider grows by the difference
			// with its center moved down by half, keeping its top edge in place; from an old
			// height of 60 it grows 30 and its center drops 15.
			var height = Mathf.RoundToInt(Mathf.Abs(y));
			var dif = height - Background.height;
			Background.height = height;
			
			var bc = Background.GetComponent<BoxCollider>();
			if (bc != null)
			{
				var size = bc.size;
				size.y += dif;
				bc.size = size;

				var c = bc.center;
				c.y -= dif / 2f;
				bc.center = c;
			}
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Hides the menu on a frame where ArenaUtils.NGUIClickOutside reports a click outside this
		/// transform.
		/// </summary>
		public void Update()
		{
			if (ArenaUtils.NGUIClickOutside(transform))
			{
				Hide();
			}
		}

		private void DisableUnusedButtons()
		{
			// Hides pooled buttons left over from a longer previous menu; _buttonsIndex is the
			// count used by this build.
			while (_buttons != null && _buttonsIndex < _buttons.Count)
			{
				_buttons[_buttonsIndex++].gameObject.SetActive(false);
			}
		}

		private string GetModeratorMuteText(int muteDurationIndex)
		{
            return "Chat.Action.MuteDuration".Lang(TimeSpan.FromSeconds(ModeratorMuteDuration[muteDurationIndex]).ToUiString(null, false, true));
        }

		private string GetText(ChatActionEnum act)
		{
			switch (act)
			{
				case ChatActionEnum.None:
					return "";
				case ChatActionEnum.Answer:
					return "Chat.Action.Answer".Lang();
				case ChatActionEnum.Abuse:
					return "Chat.Action.Abuse".Lang();
				case ChatActionEnum.Mute:
					return "Chat.Action.Moderator".Lang();

				case ChatActionEnum.ModeratorMute1:
					return GetModeratorMuteText(0);
				case ChatActionEnum.ModeratorMute2:
					return GetModeratorMuteText(1);
				case ChatActionEnum.ModeratorMute3:
					return GetModeratorMuteText(2);
				case ChatActionEnum.ModeratorMute4:
					return GetModeratorMuteText(3);
				case ChatActionEnum.ModeratorMute5:
					return GetModeratorMuteText(4);

				case ChatActionEnum.ModeratorMuteOff:
					return "Chat.Action.MuteOff".Lang();
				default:
					throw new ArgumentOutOfRangeException("act", act, null);
			}
		}

		private EventDelegate.Callback GetEvent(ChatActionEnum act)
		{
			switch (act)
			{
				case ChatActionEnum.None:
					return null;
				case ChatActionEnum.Answer:
					return OnAnswer;
				case ChatActionEnum.Abuse:
					return OnAbuse;
				case ChatActionEnum.Mute:
					return OnMute;

				case ChatActionEnum.ModeratorMute1:
					return OnModeratorMute1;
				case ChatActionEnum.ModeratorMute2:
					return OnModeratorMute2;
				case ChatActionEnum.ModeratorMute3:
					return OnModeratorMute3;
				case ChatActionEnum.ModeratorMute4:
					return OnModeratorMute4;
				case ChatActionEnum.ModeratorMute5:
					return OnModeratorMute5;

				case ChatActionEnum.ModeratorMuteOff:
					return OnModeratorMuteOff;
				default:
					throw new ArgumentOutOfRangeException("act", act, null);
			}
		}

		private void OnMute()
		{
			StartCoroutine(UpdateForMute());
		}

		private System.Collections.IEnumerator UpdateForMute()
		{
			// Waits one frame, so the rebuild happens after the running Mute click callback has
			// returned.
			yield return null;
			CreateActionButtons(ChatActionEnum.ModeratorMuteOff
			                    | ChatActionEnum.ModeratorMute1
			                    | ChatActionEnum.ModeratorMute2
			                    | ChatActionEnum.ModeratorMute3
			                    | ChatActionEnum.ModeratorMute4
			                    | ChatActionEnum.ModeratorMute5);
		}

		private void OnAbuse()
		{
			DoUserAction(ChatActionEnum.Abuse);
		}

		private void OnAnswer()
		{
			DoUserAction(ChatActionEnum.Answer);
		}

		private void DoUserAction(ChatActionEnum act)
		{
			// Nothing happens when the menu is already hidden or no handler is attached; the menu
			// hides before the handler runs.
			if (gameObject.activeSelf && OnUserAction != null)
			{
				Hide();
				OnUserAction(_userId, act);
			}
		}

		private void OnModeratorMuteOff()
		{
			DoModeratorAction(-1);
		}

		private void OnModeratorMute1()
		{
			DoModeratorAction(0);
		}

		private void OnModeratorMute2()
		{
			DoModeratorAction(1);
		}

		private void OnModeratorMute3()
		{
			DoModeratorAction(2);
		}

		private void OnModeratorMute4()
		{
			DoModeratorAction(3);
		}

		private void OnModeratorMute5()
		{
			DoModeratorAction(4);
		}

		private void DoModeratorAction(int moderatorDurationIndex)
		{
			if (gameObject.activeSelf && OnUserMute != null)
			{
				Hide();
                // Index -1 (mute off) sends duration 0; ModeratorMute3 uses index 2 and sends
                // 10800 seconds.
                OnUserMute(_userId, moderatorDurationIndex >= 0 ? ModeratorMuteDuration[moderatorDurationIndex] : 0);
			}
		}

		private UIButton GetNextButton()
		{
			if (_buttons == null)
			{
				// The template button is the first pool entry and the source of every clone.
				_buttons = new List<UIButton> {OneLine};
			}

			UIButton b;
			if (_buttonsIndex < _buttons.Count)
			{
				b = _buttons[_buttonsIndex++];
			}
			else
			{
				var prefab = _buttons[0].gameObject;
				var go = Instantiate(prefab);
				// Passing false keeps the clone's local position, rotation and scale as copied
				// from the template instead of its world placement.
				go.transform.SetParent(prefab.transform.parent, false);
				b = go.GetComponent<UIButton>();
				_buttons.Add(b);
				++_buttonsIndex;
			}
			b.gameObject.SetActive(true);
			return b;
		}
	}

}
