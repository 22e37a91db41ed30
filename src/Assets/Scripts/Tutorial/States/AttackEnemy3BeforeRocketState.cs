/*
 * Introduces the third helicopter as an immortal target and waits until a tutorial rocket comes
 * near the player; then Reason leads to EvadeRocket. Confirming the task dialog stores the time
 * and the battle shot counter in static properties. AttackEnemy3AfterRocketState reads these later
 * to report the whole fight. Entering also switches on counting of hits on the player, which the
 * later kill statistics use.
 */
using System;
using UnityClient.GUI_Scripts.Scenarios;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.Weapons;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
	internal sealed class AttackEnemy3BeforeRocketState : TutorialStateBase, ITargetableState
	{
		public AttackEnemy3BeforeRocketState()
		{
			stateID = StateID.AttackEnemy3BeforeRocket;
			InitTransitions();
		}

		/// <summary>
		/// Static so that a different state instance can read them later; they are set only in
		/// OnConfirm and stay 0 until the first confirm.
		/// </summary>
		public static float ConfirmTime { get; private set; }
		public static int CountShots { get; private set; }

		protected override void InitTransitions()
		{
			base.InitTransitions();
			AddTransition(Transition.RocketNear, StateID.EvadeRocket);
			
		}
		
		private void OnConfirm()
		{
			OnConfirmInGame();
			SendFlurryTimedEvent(FlurryEventName.RunDialogRockets, false);
			ConfirmTime = Time.time;
			CountShots  = Share.CurrentBattle.CountShots;
			// Routes bullet hit reports to OnFirstHit, which logs the time since ConfirmTime with
			// the hit's success flag.
			UnityClient.Weapons.BulletController.OnHitAction = OnFirstHit;
		}

		private void OnFirstHit(bool success)
		{
			FlurryStatManager.LogEvent(FlurryEventName.ShootIntoEnemy2, FlurryUtils.DurableParamsWithFlag(TimeSpan.FromSeconds(Time.time - ConfirmTime), success));
		}

		public override void DoBeforeEntering()
		{
			base.DoBeforeEntering();
			SetInGameAvatar(ScenarioTexts.AttentionAtRocket, true, OnConfirm);
			var sceneManager = SceneManager();
			sceneManager.ActivateEnemy3();
			// Immortal during this step, so the helicopter cannot be killed before the rocket
			// lesson; the after-rocket state clears the flag.
			sceneManager.GetHelicopter(TutorialHelicopter1.TutorialHelicopterType.Helicopter3).isImmortal = true;
			// The rocket's near-player callback sets isDone, and Reason reacts to that flag
			// directly, with no IsDone timing check.
			UnityClient.Weapons.TutorialRocket.OnPlayerNear = () => { isDone = true; };
			SaveTime();
			UnityClient.PlayerScripts.CurrentPlayerController.Instance.CountHitsOnMe = true;
		}
		
		public override Transition Reason()
		{
			return isDone ? Transition.RocketNear : Transition.NullTransition;
		}

		public override void DoBeforeLeaving()
		{
			base.DoBeforeLeaving();
			// Clearing the callback keeps later rocket approaches from touching this state's flag
			// after it is left.
			UnityClient.Weapons.TutorialRocket.OnPlayerNear = null;
		}

		public bool GetMoveTargetPos(out Vector3 pos)
		{
			pos = Vector3.zero;
			return false;
		}

		public Transform GetMoveTarget()
		{
			return null;
		}

		public System.Collections.Generic.List<Transform> GetTargets()
		{
			// The helicopter stays a target for as long as it exists, whatever isDone is.
			var helicopter = SceneManager().GetHelicopter(TutorialHelicopter1.TutorialHelicopterType.Helicopter3);
			if (helicopter)
				return new System.Collections.Generic.List<Transform>() { helicopter.transform };
			
			return new System.Collections.Generic.List<Transform>();
		}
	}
}
