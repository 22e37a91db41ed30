/*
 * Runs the tutorial step in which the player must shoot down the second helicopter. Entering shows
 * a task dialog, activates the enemy and hooks its death callback. Confirming the dialog records
 * the time and the battle shot counter, so the kill event can report the time taken and the shots
 * fired after that point. On death the state sets isDone and dieTime, and Reason passes both to
 * IsDone to decide when Enemy2Die leads to TramplinExplain.
 */
using System;
using TorriRex.Model;
using TorriRex.Model.Config;
using UnityClient.Managers;
using UnityClient.Network;
using UnityEngine;

namespace UnityClient.Tutorial.States
{
	internal sealed class AttackEnemy2State : TutorialStateBase, ITargetableState
	{
		/// <summary>
		/// Time.time at the kill, passed with isDone to IsDone in Reason.
		/// </summary>
		private float dieTime;
		/// <summary>
		/// Baselines taken in OnConfirm: the time and the shot counter at the moment the task
		/// dialog was confirmed.
		/// </summary>
		private float _confirmTime;
		private int _countShots;

		public AttackEnemy2State()
		{
			stateID = StateID.AttackEnemy2;
			InitTransitions();
		}

		protected override void InitTransitions()
		{
			base.InitTransitions();
			AddTransition(Transition.Enemy2Die,	StateID.TramplinExplain);
		}

		private void OnDeath()
		{
			isDone   = true;
			dieTime = Time.time;
			// The kill also brings out the ramp (TramplinEmerge) for the next step.
			SceneManager().TramplinEmerge();
			
			var cpc = UnityClient.PlayerScripts.CurrentPlayerController.Instance;
			// The tutorial double-damage effect is removed only if it is still active.
			if (cpc.Model.Effects.IsActive(EffectId.TutorialDoubleDamage))
				cpc.Model.Effects.Remove(EffectId.TutorialDoubleDamage);
			
			// Example: confirm at 10 s with 4 shots, kill at 25 s with 9 shots and 70 hp; this
			// logs 15 s, 5 shots and 70.
			FlurryStatManager.LogEvent(FlurryEventName.KillEnemy2, FlurryUtils.KillParams(TimeSpan.FromSeconds(Time.time - _confirmTime), Share.CurrentBattle.CountShots - _countShots, Share.CurrentBattle.Me.Hp));
		}

		private void OnConfirm()
		{
			OnConfirmInGame();
			SendFlurryTimedEvent(FlurryEventName.DialogBoosterLossCheck, false);
			_confirmTime = Time.time;
			_countShots  = Share.CurrentBattle.CountShots;
			// From here on, bullet hit reports go to OnFirstHit, which logs the time since confirm
			// together with the hit's success flag.
			UnityClient.Weapons.BulletController.OnHitAction = OnFirstHit;
		}

		private void OnFirstHit(bool success)
		{
			FlurryStatManager.LogEvent(FlurryEventName.ShootIntoEnemy2, FlurryUtils.DurableParamsWithFlag(TimeSpan.FromSeconds(Time.time - _confirmTime), success));
		}

		public override void DoBeforeEntering()
		{
			base.DoBeforeEntering();
			SetInGameAvatar(ScenarioTexts.TutorialTask2, true, OnConfirm);
			SceneManager().ActivateEnemy2();
			// Only this helicopter's onDeath reaches OnDeath, so the step ends on the second
			// helicopter's death and no other.
			SceneManager().GetHelicopter(TutorialHelicopter1.TutorialHelicopterType.Helicopter2).onDeath = OnDeath;
			SaveTime();
		}
		
		public override Transition Reason()
		{
			return IsDone(isDone, dieTime) ? Transition.Enemy2Die : Transition.NullTransition;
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
			// A new list is built on each call, and it is empty once the helicopter is dead.
			return isDone ? new System.Collections.Generic.List<Transform>() : new System.Collections.Generic.List<Transform>() { SceneManager().GetHelicopter(TutorialHelicopter1.TutorialHelicopterType.Helicopter2).transform };
		}
	}
}
