/*
 * The tutorial guide panel: a text bubble, an avatar picture, confirm and skip buttons, and input
 * hint images. Move finds the MoveEntry for an AvatarPosition and applies its anchors and button
 * visibility. It then shows or hides the avatar picture. Awake gives each ImageEntry a link back
 * to this component, and Enable relies on that link to clear the other hints. Awake must therefore
 * run before any hint is enabled. The other methods set the bubble text, the confirm button's
 * click action and flags, the widgets' transparency and the cursor check.
 */
using System;
using System.Collections;
using Unity.Localization;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityClient.Tutorial
{
	public class ScenarioAvatar : MonoBehaviour
	{
		const float avatarXOffset = 90;

		const float textXOffset = 0.28f;
		const float textYOffset = -0.3f;

		const float textYOffset2 = 0.05f;

		const float textXOffset3 = 0.3f;
		const float textYOffset3 = -0.45f;

		const float textXOffset4 = -0.316f;
		const float textYOffset4 = -0.5f;

		[Serializable]
		class ImageEntry
		{
			[SerializeField]
			GameObject imgObj;
			[SerializeField]
			Vector4 textAnchorParams;
			ScenarioAvatar avatar;
			public void Init(ScenarioAvatar avatar)
			{
				this.avatar = avatar;
			}
			/// <summary>
			/// Turns off all nine entries, this one included, then turns its own object back on, so
			/// only one entry image is shown at a time.
			/// </summary>
			public void Enable()
			{
				avatar.DisableImage();
				GUIUtils.SetActive(true, imgObj);
			}
			public void Disable()
			{
				GUIUtils.SetActive(false, imgObj);
			}
		}

		[SerializeField]
		GameObject interactionObj;
		[SerializeField]
		TMPro.TextMeshPro _textLabel;
		[SerializeField]
		GameObject avatarObj;
		public GameObject confirmButton;
		[SerializeField]
		GameObject skipButton;

		[SerializeField]
		GameObject lmbImage;
		[SerializeField]
		GameObject rmbImage;
		[SerializeField]
		GameObject zKeyImage;
		[SerializeField]
		GameObject wasdKeysImage;
		[SerializeField]
		GameObject wheelImage;

		[SerializeField]
		ImageEntry lmgImageEntry;
		[SerializeField]
		ImageEntry rmbImageEntry;
		[SerializeField]
		ImageEntry zKeyImageEntry;
		[SerializeField]
		ImageEntry wasdKeysImageEntry;
		[SerializeField]
		ImageEntry escImageEntry;
		[SerializeField]
		ImageEntry shiftImageEntry;
		[SerializeField]
		ImageEntry qeImageEntry;
		[SerializeField]
		ImageEntry _accelerationButtonImageEntry;
		[SerializeField]
		ImageEntry _boostButtonsImageEntry;

		[SerializeField]
		Vector4 defaultTextAnchorParams;
		[SerializeField]
		UIWidget[] transparentableWidgets;

		[SerializeField]
		TMPro.TextMeshPro _skipLabel;

		[SerializeField]
		private UIWidget _bubbleBorders;
		[SerializeField]
		private UIWidget _avatarBorders;

		/// <summary>
		/// Set by Move and read by IsCursorRequired.
		/// </summary>
		AvatarPosition currentPosition;

		[Serializable]
		class MoveEntry
		{
			[SerializeField]
			AvatarPosition _position;
			public AvatarPosition position { get { return _position; } }
			[SerializeField]
			Vector4 _bubbleBorderAbsoluteAnchors;
			[SerializeField]
			Vector4 _bubbleBorderRelativeAnchors;
			[SerializeField]
			bool _avatarActiveState;
			[SerializeField]
			Vector4 _avatarBorderAnchors;
			[SerializeField]
			bool _confirmButtonActiveState;

			/// <summary>
			/// Applies the confirm button state and anchors at once, but hands the avatar's
			/// visibility back through the out value so the caller can apply it through a
			/// coroutine.
			/// </summary>
			public void Set(ScenarioAvatar avatar, out bool avatarState)
			{
				avatar.confirmButton.SetActive(_confirmButtonActiveState);
				GUIUtils.ResetAnchor(avatar._bubbleBorders, _bubbleBorderAbsoluteAnchors, _bubbleBorderRelativeAnchors);
				GUIUtils.ResetAnchor(avatar._avatarBorders, _avatarBorderAnchors);
				avatarState = _avatarActiveState;
			}
		}

		[SerializeField]
		MoveEntry[] moveEntries;

		private void Awake()
		{
			lmgImageEntry.Init(this);
			rmbImageEntry.Init(this);
			zKeyImageEntry.Init(this);
			wasdKeysImageEntry.Init(this);
			escImageEntry.Init(this);
			shiftImageEntry.Init(this);
			qeImageEntry.Init(this);
			_accelerationButtonImageEntry.Init(this);
			_boostButtonsImageEntry.Init(this);
			// The skip hint text comes from a localization key chosen by platform.
			var text = DevelopManager.IsMobile ? LangUtils.Lang("Tutorial.MobileSkipDescription") : LangUtils.Lang("Tutorial.SkipDescription");
			_skipLabel.text = text;

			// Outside test builds the skip button is hidden here, and EnableSkipButton checks the
			// same flag, so it cannot be shown later either.
			if (!DevelopManager.TestBuild)
			{
#pragma warning disable 162
				DisableSkipButton();
			}

			// On mobile during battle, the bubble's BoxCollider is turned off so the bubble no
			// longer takes NGUI collider input; a BoxCollider must be present on it.
			if (DevelopManager.IsMobile && Share.IsInBattle())
			{
				_bubbleBorders.GetComponent<BoxCollider>().enabled = false;
			}
		}

		private void OnEnable()
		{
			RefreshPanel();
		}


		private void RefreshPanel()
		{
			// Requires a UIPanel on the same object.
			GetComponent<UIPanel>().Refresh();
		}

		internal GUI_Scripts.InGameGUI.TutorialConfirmButton ConfirmButton
		{
			get
			{
				return confirmButton.GetComponent<GUI_Scripts.InGameGUI.TutorialConfirmButton>();
			}
		}

		/// <summary>
		/// Showing waits one frame before activating; hiding happens at once.
		/// </summary>
		IEnumerator SetActiveAvatar(bool state)
		{
			if (state)
				yield return null;
			avatarObj.SetActive(state);
		}
		public void Move(AvatarPosition pos)
		{
			// Activates this object first, because StartCoroutine below needs it active.
			GUIUtils.SetActive(true, this);
			currentPosition = pos;
			// The first entry matching pos wins. If none matches, the error is logged, but
			// currentPosition already holds pos and the anchors stay as they were.
			foreach (var entry in moveEntries)
			{
				if (entry.position == pos)
				{
					bool avatarActiveState;
					entry.Set(this, out avatarActiveState);
					StartCoroutine(SetActiveAvatar(avatarActiveState));
					return;
				}
			}

			Debug.LogError("not found pos " + pos);
		}

		public void EnableSkipButton()
		{
			if (DevelopManager.TestBuild)
			{
				NGUITools.SetActive(skipButton, true);
			}
		}
		public void DisableSkipButton()
		{
			NGUITools.SetActive(skipButton, false);
		}
		public void DisableConfirmButton()
		{
			confirmButton.SetActive(false);
		}

		public void SetActiveConfirmCollider(bool value)
		{
			// Unity's bool test also skips a destroyed button.
			if (confirmButton)
			{
				confirmButton.GetComponent<BoxCollider>().enabled = value;
			}
		}

		public void EnableLMBImage()
		{
			lmgImageEntry.Enable();
		}
		public void EnableWASDKeysImage()
		{
			wasdKeysImageEntry.Enable();
		}
		public void EnableShiftImage()
		{
			shiftImageEntry.Enable();
		}
		public void EnableQEImage()
		{
			qeImageEntry.Enable();
		}
		public void EnableAccelerationButtonImage()
		{
			_accelerationButtonImageEntry.Enable();
		}
		public void EnableBoostButtonsImage()
		{
			_boostButtonsImageEntry.Enable();
		}
		/// <summary>
		/// Clears the nine ImageEntry hints only; the separate image GameObject fields are not
		/// touched.
		/// </summary>
		public void DisableImage()
		{
			lmgImageEntry.Disable();
			rmbImageEntry.Disable();
			zKeyImageEntry.Disable();
			wasdKeysImageEntry.Disable();
			escImageEntry.Disable();
			shiftImageEntry.Disable();
			qeImageEntry.Disable();
			_accelerationButtonImageEntry.Disable();
			_boostButtonsImageEntry.Disable();
		}
		public void SetActiveSkipLabel(bool state)
		{
			GUIUtils.SetActive(state, _skipLabel);
		}

		public bool SetText(string text, bool enableSkipLabel)
		{
			try
			{
				// The skip label is updated before the null check, so it changes even when setting
				// the text fails.
				SetActiveSkipLabel(enableSkipLabel);

				if (_textLabel == null)
				{
					Debug.LogError("text label not set while trying to set text " + text);
					return false;
				}

				// Returns true only after the text is set and the panel refreshed; a missing label
				// or an exception logs and returns false.
				_textLabel.text = text;
				RefreshPanel();
				return true;
			}
			catch (Exception ex)
			{
				Debug.LogError("exception while setting text " + text + ", stack: " + ex.StackTrace);
				return false;
			}
		}
		public bool SetText(string text)
		{
			return SetText(text, false);
		}

		/// <summary>
		/// Подсказки про курсор
		/// </summary>
		public bool IsCursorRequired()
		{
			// True only for the OverRightEnd and Right positions.
			return currentPosition == AvatarPosition.OverRightEnd || currentPosition == AvatarPosition.Right;
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			// Lets the cursor manager re-check the cursor now that the panel is hidden; a missing
			// manager is logged except in test runs.
			if (CursorManager.Instance)
				CursorManager.Instance.CheckCursorState();
			else if (!GameManager.IsTestRun)
				Debug.LogError("not found cursor manager for hiding");
		}

		/// <summary>
		/// Changes only the alpha of each widget's color, leaving its RGB as it was.
		/// </summary>
		public void SetTransparency(float value)
		{
			for (int i = 0; i < transparentableWidgets.Length; i++)
			{
				var prevColor = transparentableWidgets[i].color;
				transparentableWidgets[i].color = prevColor.ChangeAlpha(value);
			}
		}

		public void SetConfirmAction(Action action)
		{
			// Assigns rather than adds, so the previous confirm action is replaced.
			ConfirmButton.OnClick = action;
			GUIUtils.SetActive(true, confirmButton);
		}

		public void SetConfirmOnBoost(bool value)
		{
			confirmButton.GetComponent<GUI_Scripts.InGameGUI.TutorialConfirmButton>().ConfirmOnBoost = value;
		}
	}
}
