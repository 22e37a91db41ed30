/*
 * Final fight with the third helicopter after the rocket lesson: it makes the helicopter mortal
 * and waits for its death, then Reason leads to TutorialDone. The kill event measures time and
 * shots from the static baselines that AttackEnemy3BeforeRocketState stored on confirm. It also
 * reports the hits the player took, the Q and E counts and the player's hp. If the helicopter no
 * longer exists on entry, OnDeath runs at once so the step still completes.
 */
using System;
using UnityClient.GUI_Scripts.Scenarios;
using UnityClient.Mobs;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
	internal sealed class AttackEnemy3AfterRocketState : TutorialStateBase, ITargetableState
	{
		private float dieTime;

		public AttackEnemy3AfterRocketState()
		{
			stateID = StateID.AttackEnemy3AfterRocket;
			InitTransitions();
		}

		protected override void InitTransitions()
		{
			base.InitTransitions();
			AddTransition(Transition.Enemy3Die, StateID.TutorialDone);
		}

		private void OnDeath()
		{
			isDone = true;
			dieTime = Time.time;
			// The fourth figure is HelicopterScript.RocketsLaunched minus HitsOnMeNum; for
			// example, 3 launched and 1 hit give 2.
			FlurryStatManager.LogEvent(FlurryEventName.KillEnemy3, FlurryUtils.Kill3rdHelicopterParams(TimeSpan.FromSeconds(Time.time - AttackEnemy3BeforeRocketState.ConfirmTime), Share.CurrentBattle.CountShots - AttackEnemy3BeforeRocketState.CountShots, CurrentPlayerController.Instance.HitsOnMeNum, HelicopterScript.RocketsLaunched - CurrentPlayerController.Instance.HitsOnMeNum, CurrentPlayerController.Instance.NumQ, CurrentPlayerController.Instance.NumE, Share.CurrentBattle.Me.Hp));
		}
		
		public override void DoBeforeEntering()
		{
			base.DoBeforeEntering();
			var helicopter = SceneManager().GetHelicopter(TutorialHelicopter1.TutorialHelicopterType.Helicopter3);
			// A destroyed Unity object compares as false here, which sends control to the
			// immediate OnDeath branch.
			if (helicopter)
			{
				// Clears the immortality set in AttackEnemy3BeforeRocketState, so the helicopter
				// can now be killed.
				helicopter.isImmortal = false;
				helicopter.onDeath = OnDeath;
			}
			else
				OnDeath();
		}
		
		public override Transition Reason()
		{
			return IsDone(isDone, dieTime) ? Transition.Enemy3Die : Transition.NullTransition;
		}

		public override void DoBeforeLeaving()
		{
			base.DoBeforeLeaving();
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
			// No targets after the kill, and none if the helicopter object is gone.
			if (isDone)
				return new System.Collections.Generic.List<Transform>();
			var helicopter = SceneManager().GetHelicopter(TutorialHelicopter1.TutorialHelicopterType.Helicopter3);
			if (helicopter)
				return new System.Collections.Generic.List<Transform>() { helicopter.transform };
			return new System.Collections.Generic.List<Transform>();
		}
	}
}
