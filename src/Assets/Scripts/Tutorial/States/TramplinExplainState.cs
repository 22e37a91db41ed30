/*
 * Teaches jumping from the ramp. Confirming the dialog shows the acceleration hint and hooks the
 * player's first move, which logs whether forced acceleration was used and then unhooks itself.
 * Ramp contacts reported through the player's trigger events are counted as attempts, with a 0.5 s
 * debounce. Reaching invisible wall 3 logs the result and leads to AttackEnemy3BeforeRocket. On
 * mobile the move toggle shine runs until the toggle is switched on or the wall is reached.
 */
using UnityClient.GUI_Scripts.Animation;
using UnityClient.Mobs;
using UnityClient.PlayerScripts;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.Scenarios;
using UnityClient.Managers;
using UnityClient.Network;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
	internal sealed class TramplinExplainState : TutorialStateBase, ITargetableState
	{
		/// <summary>
		/// Minimum seconds between two counted ramp contacts.
		/// </summary>
		private const float _minTramplinClashDelay = 0.5f;
		/// <summary>
		/// Counted ramp contacts, reported in the TramplinFinished event.
		/// </summary>
		private int _attempts;
		private float _prevTimeClashing;
		private bool _shineAnimating;

		public TramplinExplainState()
		{
			stateID = StateID.TramplinExplain;
			InitTransitions();
		}

		protected override void InitTransitions()
		{
			base.InitTransitions();
			AddTransition(Transition.TramplinUsed, StateID.AttackEnemy3BeforeRocket);
		}

		private void OnConfirm()
		{
			OnConfirmInGame();

			ScenarioAvatar avatar = GetAvatar(true);
			if (DevelopManager.IsMobile)
				avatar.EnableAccelerationButtonImage();
			else
				avatar.EnableShiftImage();

			SaveTime();

			// OnStartMovement removes itself after the first call, so the move event is logged
			// once for each confirm.
			UnityClient.PlayerScripts.CurrentPlayerController.Instance.AddOnMoveAction(OnStartMovement);
		}

		private void OnStartMovement()
		{
			FlurryStatManager.LogEvent(FlurryEventName.TramplinMoving, FlurryUtils.DurableParamsWithFlag(TimePassed(), UnityClient.PlayerScripts.CurrentPlayerController.Instance.UsedForceAcceleration()));
			SaveTime();
			UnityClient.PlayerScripts.CurrentPlayerController.Instance.RemoveOnMoveAction(OnStartMovement);
		}
		
		private void OnEnterWall()
		{
			GetAvatar(true).DisableImage();
			
			if (DevelopManager.IsMobile)
				Share.GameScene.Gui.MobileControls.MoveToggleShine.StopAnimation();
			
			isDone = true;
			// TimePassed here measures from the last SaveTime, normally the one made in
			// OnStartMovement.
			FlurryStatManager.LogEvent(FlurryEventName.TramplinFinished, FlurryUtils.TramplinJumpParams(TimePassed(), UnityClient.PlayerScripts.CurrentPlayerController.Instance.UsedForceAcceleration(), _attempts));
			SaveTime();
		}

		private void OnEnterTrigger(Collider col)
		{
			// Example: last contact at 10.0 s; a trigger at 10.4 s is ignored and one at 10.6 s
			// counts. Exactly 10.5 s is also ignored, because the test is >=.
			if (_prevTimeClashing + _minTramplinClashDelay >= Time.time)
				return;
			// Only colliders that carry TramplinSpeedScript count as ramp contacts.
			if (col.GetComponent<TramplinSpeedScript>() == null)
				return;

			_attempts++;
			_prevTimeClashing = Time.time;
		}

		public override void DoBeforeEntering()
		{
			base.DoBeforeEntering();
			ScenarioTexts scenarioText = DevelopManager.IsMobile ? ScenarioTexts.TramplinHelpWay1Mobile : ScenarioTexts.TramplinHelpWay1;
			ScenarioAvatar avatar = SetInGameAvatar(scenarioText, true, OnConfirm);
			
			if (DevelopManager.IsMobile)
			{
				avatar.EnableAccelerationButtonImage();
				Share.GameScene.Gui.MobileControls.MoveToggleShine.StartAnimation(ShineAnimation.ShineType.UpDownConst);
				_shineAnimating = true;
			}
			
			// In DoBeforeLeaving, onEnterWall3 is set to null, which removes every handler and not
			// only this one.
			InvisibleWall.onEnterWall3                  += OnEnterWall;
			UnityClient.PlayerScripts.CurrentPlayerController.Instance.OnEnterTrigger += OnEnterTrigger;
		}

		public override void Act(float dt)
		{
			base.Act(dt);
			
			//when player turn jump mode, stop shine animation
			if (_shineAnimating && Share.GameScene.Gui.MobileControls.MoveToggle.State)
			{
				Share.GameScene.Gui.MobileControls.MoveToggleShine.StopAnimation();
				_shineAnimating = false;
			}
		}

		public override Transition Reason()
		{
			return isDone ? Transition.TramplinUsed : Transition.NullTransition;
		}

		public override void DoBeforeLeaving()
		{
			base.DoBeforeLeaving();
			InvisibleWall.onEnterWall3 = null;
		}

		public bool GetMoveTargetPos(out Vector3 pos)
		{
			// Uses the third move target, so moveTargets needs at least three entries.
			pos = SceneManager().moveTargets[2].transform.position;
			return true;
		}

		public Transform GetMoveTarget()
		{
			return SceneManager().moveTargets[2].transform;
		}

		public System.Collections.Generic.List<Transform> GetTargets()
		{
			return new System.Collections.Generic.List<Transform>();
		}
	}
}
