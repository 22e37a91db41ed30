/*
 * Teaches dodging the rocket with a boost. After the dialog is confirmed, the player is stopped
 * and blocked, and the game is paused on the next frame. A boost press (ConfirmOnBoost) or the
 * confirm action then runs OnDone, which boosts, unpauses and leads to AttackEnemy3AfterRocket. If
 * the third helicopter dies during this step, Reason prefers Enemy3Die and goes straight to
 * TutorialDone.
 */
using System.Collections;
using UnityClient.GUI_Scripts.Animation;
using UnityClient.Mobs;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Scenarios;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
	internal sealed class EvadeRocketState : TutorialStateBase, ITargetableState
	{
		/// <summary>
		/// Set only by the helicopter's death callback and reset on every entry.
		/// </summary>
		private bool isHelicopterDie;

		public EvadeRocketState()
		{
			stateID=StateID.EvadeRocket;
			InitTransitions();
		}

		protected override void InitTransitions()
		{
			base.InitTransitions();
			AddTransition(Transition.RocketDodged,	StateID.AttackEnemy3AfterRocket);
			AddTransition(Transition.Enemy3Die,	StateID.TutorialDone);
		}

		private IEnumerator PauseRoutine()
		{
			SceneManager().StopPlayer();
			Share.CurrentBattle.Me.ForceBlocked = true;
			// The pause is set one frame after the stop and the block were issued.
			yield return null;
			SetPause(true);
		}

		private void OnConfirm()
		{
			OnConfirmInGame();
			GameManager.Instance.StartCoroutine(PauseRoutine());

			SendFlurryTimedEvent(UnityClient.Network.FlurryEventName.RunDialogTrickEvading, false);
		}
		
		private void OnDone()
		{
			GetAvatar(true).DisableImage();
			SceneManager().Boost();
			
			// Stops the mobile boost shines started in DoBeforeEntering.
			if (DevelopManager.IsMobile)
			{
				Share.GameScene.Gui.MobileControls.LeftBoostShine.StopAnimation();
				Share.GameScene.Gui.MobileControls.RightBoostShine.StopAnimation();
			}

			isDone = true;
			SetPause(false);
		}

		private void OnHelicopterDie()
		{
			var avatar = GetAvatar(true);
			avatar.DisableImage();
			// After the helicopter dies, a boost press no longer confirms the dialog.
			avatar.ConfirmButton.ConfirmOnBoost = false;
			isHelicopterDie = true;
			SetPause(false);
		}

		public override void DoBeforeEntering()
		{
			base.DoBeforeEntering();
			ScenarioTexts scenarioText = DevelopManager.IsMobile ? ScenarioTexts.BoostFront2Mobile : ScenarioTexts.BoostFront2;
			ScenarioAvatar avatar = SetInGameAvatar(AvatarPosition.Left, scenarioText, OnConfirm);
			
			if (DevelopManager.IsMobile)
			{
				avatar.EnableBoostButtonsImage();
				Share.GameScene.Gui.MobileControls.LeftBoostShine.StartAnimation(ShineAnimation.ShineType.UpDownConst);
				Share.GameScene.Gui.MobileControls.RightBoostShine.StartAnimation(ShineAnimation.ShineType.UpDownConst);
			}
			else
				avatar.EnableQEImage();
			
			avatar.SetConfirmAction(OnDone);
			// Lets a boost press count as confirming the dialog, which runs OnDone.
			avatar.ConfirmButton.ConfirmOnBoost = true;
			// Reset so that a death from an earlier entry does not end this one at once.
			isHelicopterDie = false;

			var helicopter = SceneManager().GetHelicopter(TutorialHelicopter1.TutorialHelicopterType.Helicopter3);
			// If the helicopter is gone, only the boost path can finish the step.
			if (helicopter)
				helicopter.onDeath = OnHelicopterDie;
			SaveTime();
		}
		
		public override Transition Reason()
		{
			// Death is checked first, so if both flags are set, Enemy3Die wins over RocketDodged.
			if (isHelicopterDie)
				return Transition.Enemy3Die;
			return isDone ? Transition.RocketDodged : Transition.NullTransition;
		}

		public override void DoBeforeLeaving()
		{
			base.DoBeforeLeaving();
			// Unpauses on leave, so a pause set by PauseRoutine cannot outlast the state.
			SetPause(false);
			GetAvatar(true).Hide();
		}
		
		public bool GetMoveTargetPos(out Vector3 pos)
		{
			// Points the move target at the boost area when the scene has one; otherwise it
			// reports no target.
			if (SceneManager().boostArea != null)
			{
				pos = SceneManager().boostArea.transform.position;
				return true;
			}
			pos = Vector3.zero;
			return false;
		}

		public Transform GetMoveTarget()
		{
			return null;
		}

		public System.Collections.Generic.List<Transform> GetTargets()
		{
			return new System.Collections.Generic.List<Transform>();
		}
	}
}
