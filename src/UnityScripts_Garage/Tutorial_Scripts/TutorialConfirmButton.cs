using TorriRex.Model.Config;
using UnityClient.Controllers;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
	/// <summary>
	/// Confirms the current tutorial step by calling OnClick on the expected input. That input is a
	/// simple confirm press, one of the enabled gameplay inputs, or selecting AbilityId.
	/// </summary>
	public class TutorialConfirmButton : MonoBehaviour
	{
		bool _lastFrameConfirmedBySimpleAction;
		float _confirmActionSetTime;
		System.Action _onClick;

		/// <summary>
		/// Setting OnClick restarts the MinConfirmationDelay window, so input meant for the
		/// previous step cannot confirm the new one.
		/// </summary>
		public System.Action OnClick
		{
			get
			{
				return _onClick;
			}

			set
			{
				_onClick = value;
				// set time to guarantee one-frame action lost
				_confirmActionSetTime = Time.unscaledTime;
			}
		}
		public bool ConfirmOnCancel { get; set; }
		public bool ConfirmOnMovement { get; set; }
		public bool ConfirmOnAttack { get; set; }
		// set only on attack enter battle main tutorial task
		// since attack dispatching works in Update of MouseControl, which was started
		// BEFORE confirmation, so will immediately cause attack exit task
		public bool ConfirmOnBoost { get; set; }

		public AbilityId AbilityId { get; set; }
		bool ConfirmOnAbility { get { return AbilityId != AbilityId.None; } }
		public bool BlockLmbOnConfirm { get; set; }
		/// <summary>
		/// Minimum time after OnClick is set before any input confirms: 0.15 s, or 0.01 s in the
		/// editor.
		/// </summary>
		static float MinConfirmationDelay {
			get {	// workaround: delay is too short in editor tests
				return DevelopManager.IsEditor ? 0.01f : 0.15f;
			}
		}
		static bool StandaloneConfirmActive
		{	// check any standalone button to allow dispatching several actions per frame
			get { return Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return)
				|| Input.GetMouseButtonDown(0); }
		}
		static bool MobileConfirmActive { get { return MobileControl.TouchExists; } }
		static bool StandaloneCancelActive { get { return Input.GetKeyDown(KeyCode.Escape); } }
		static bool StandaloneMovementActive
		{	// WASD
			get { return Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.A)
				|| Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.D); }
		}
		static bool MobileMovementActive { get { return Share.GameScene.Gui.MobileControls.MoveJoystick.Pressed; } }
		static bool StandaloneAttackActive { get { return Input.GetMouseButtonDown(0); } }
		static bool MobileAttackActive { get { return Share.IsInBattle() && Share.GameScene.AttackPressed; } }
		static bool StandaloneBoostActive { get { return Input.GetKeyDown(KeyCode.Q) || Input.GetKeyDown(KeyCode.E); } }
		static bool MobileBoostActive { get { return Share.IsInBattle() && (MobileControl.SkySwipeDirection != null || Share.GameScene.Gui.MobileControls.BoostActive); } }

		void Awake()
		{
			BlockLmbOnConfirm = true;
		}
		void Update()
		{
			// do not confirm with arbitrary events in garage to avoid phantom clicking (because of touches allowed)
			if (Share.GarageScene != null && ! Share.GarageScene.IsValid) {
				return;
			}
			// GUI-controlled actions
			var confirmedBySimpleAction = DevelopManager.IsMobile ? MobileConfirmActive : StandaloneConfirmActive;
			// Simple confirm is ignored while a boost is expected, so Space, Return or the left
			// mouse button cannot pass that step.
			if ( ! ConfirmOnBoost && confirmedBySimpleAction && HandleConfirmAction(true))
			{
				if (BlockLmbOnConfirm)
				{
					MouseControl_Script.BlockLMB();
				}
				return;	// do not dispatch several confirming actions per frame
			}
			// gameplay-controlled actions
			bool confirmOnCancel = ConfirmOnCancel && (DevelopManager.IsMobile ? MobileConfirmActive : StandaloneCancelActive);
			bool confirmOnMovement = ConfirmOnMovement && Share.GameScene != null
				&& (DevelopManager.IsMobile ? MobileMovementActive : StandaloneMovementActive);
			bool confirmOnBoost = ConfirmOnBoost && (DevelopManager.IsMobile ? MobileBoostActive : StandaloneBoostActive);
			bool confirmOnAttack = ConfirmOnAttack && (DevelopManager.IsMobile ? MobileAttackActive : StandaloneAttackActive);
			if ((confirmOnCancel || confirmOnMovement || confirmOnBoost || confirmOnAttack)
				&& HandleConfirmAction(false))
			{
				return;
			}
			bool confirmOnAbility = ConfirmOnAbility
				&& CurrentPlayerController.Instance != null
				&& CurrentPlayerController.Instance.ShipAbilitiesController.selectedAbility == AbilityId;
			// Ability confirmation leaves the other confirm flags as they are. It clears AbilityId
			// so it fires only once.
			if (confirmOnAbility && HandleConfirmAction(false, false))
			{
				AbilityId = AbilityId.None;
				return;
			}
			// Remembered so that a confirm press still active on the next frame is not taken as a
			// second click.
			_lastFrameConfirmedBySimpleAction = confirmedBySimpleAction;
		}
		bool HandleConfirmAction(bool confirmedBySimpleAction, bool resetKeys = true)
		{
			if (Time.unscaledTime - _confirmActionSetTime < MinConfirmationDelay)
			{
				// tutorial fsm Update does not instant until MinConfirmationDelay - we will catch confirmation
				// for previous task with new action, so prevent it for new actions
				return false;
			}
			if (confirmedBySimpleAction && _lastFrameConfirmedBySimpleAction)
			{	// don't call action, if press state was active on previous frame to avoid accidental double-click
				return false;
			}
			if (OnClick != null)
			{
				OnClick();
			}
			// After a confirm, all gameplay triggers are cleared and LMB blocking returns to its
			// default; the next step sets them again.
			if (resetKeys)
			{
				ConfirmOnMovement = false;
				ConfirmOnBoost = false;
				ConfirmOnCancel = false;
				BlockLmbOnConfirm = true;
				ConfirmOnAttack = false;
			}
			_lastFrameConfirmedBySimpleAction = confirmedBySimpleAction;
			return true;
		}
	}
}
