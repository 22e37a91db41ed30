/*
 * Modal dialog with a text, an OK button and an optional Cancel button. Init shows it, and either
 * button hides it before running its callback.
 */
using System;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Chat
{
	public class ChatDialogWin : MonoBehaviour 
	{
		public UILabel TextLabel;
		public GameObject OkButton;
		public UILabel OkButtonLabel;
		public GameObject CancelButton;
		public UILabel CancelButtonLabel;
		
		Vector3? _okButtonNormalPos;
		Action _onOkClick;
		Action _onCancelClick;
		
		public void Init(string text, string okButtonLabel, Action onOkClick, string cancelButtonLabel = null, Action onCancelClick = null)
		{
			// The OK button's designed position is captured once, on the first Init, so later
			// calls can restore it after centring.
			if (!_okButtonNormalPos.HasValue)
			{
				_okButtonNormalPos = OkButton.transform.localPosition;
			}
			TextLabel.text = text;
			OkButtonLabel.text = okButtonLabel;
			// With no cancel label, the Cancel button is hidden and OK is centred at x = 0. With a
			// label, OK returns to its saved position.
			if (string.IsNullOrEmpty(cancelButtonLabel))
			{
				CancelButton.SetActive(false);
				var pos = OkButton.transform.localPosition;
				pos.x = 0f;
				OkButton.transform.localPosition = pos;
			}
			else
			{
				CancelButton.SetActive(true);
				CancelButtonLabel.text = cancelButtonLabel;
				OkButton.transform.localPosition = _okButtonNormalPos.Value;
			}
			_onOkClick = onOkClick;
			_onCancelClick = onCancelClick;
			this.gameObject.SetActive(true);
		}
		
		
		public void OnClickButtonOk()
		{
			// Hiding first lets the callback open the dialog again with a new Init.
			Hide ();
			if (_onOkClick != null) _onOkClick();
		}

		public void OnClickButtonCancel()
		{
			Hide ();
			if (_onCancelClick != null) _onCancelClick();
		}
		
		public void Hide()
		{
			this.gameObject.SetActive(false);
		}
	}
}
