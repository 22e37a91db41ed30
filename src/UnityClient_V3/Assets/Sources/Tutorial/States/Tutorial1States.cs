/*
 * States for the last part of the tutorial state machine. The two LoadSceneState subclasses each
 * give a scene name, the transition to fire and the next state: the garage scene leads to
 * TutorialComplete, and the tutorial scene leads to BossFight. The completion state has a fixed
 * sequence: an optional reward, then a farewell message, then the nickname panel. It sets isDone
 * when the nickname changes, and Reason then fires OnTutorialDone toward EndTutorial. The end
 * state hides the avatar and marks the tutorial as ended on the server.
 */
using Unity.Localization;
using UnityClient.GUI_Scripts;
using UnityClient.Managers;
using UnityClient.Network;
using UnityEngine.SceneManagement;

namespace UnityClient.Tutorial.States
{
	using TorriRex.Model.Config;

	#region Tutorial States

	internal sealed class LoadTutorialCompleteScene : LoadSceneState
	{
		public LoadTutorialCompleteScene()
		{
			stateID = StateID.LoadTutorialCompleteScene;
			InitTransitions();
		}
		protected override string loadingSceneName
		{
			get
			{
				// The garage scene name depends on whether this is a mobile build.
				return GameSceneUtils.Name(GameScene.Garage, DevelopManager.IsMobile);
			}
		}

		protected override Transition transition
		{
			get
			{
				return Transition.OnCompleteSceneLoad;
			}
		}
		protected override StateID nextState
		{
			get
			{
				return StateID.TutorialComplete;
			}
		}
	}
	internal sealed class CompleteTutorialState : TutorialStateBase
	{
		public CompleteTutorialState()
		{
			stateID = StateID.TutorialComplete;
			InitTransitions();
		}
		/// <summary>
		/// Gives the reward only while current money is below the configured money reward; for
		/// example, wallet 300 against a reward of 500 returns true.
		/// </summary>
		static bool IsRewardRequired()
		{
			return Share.Client.User.Wallet[TorriRex.Model.Types.Currency.Money]
				< RewardConfig.Get(RewardReason.CompleteTutorialScene2).Value[RewardElementType.Money];
		}

		void GiveReward()
		{
			// Farewall is handed to GiveReward, so the farewell step does not run directly from
			// this method.
			Share.GarageScene.GiveReward(RewardReason.CompleteTutorialScene2, true, Farewall);
			BacklightWidget(Share.GarageScene.rewardPanel.Borders);
			SendFlurryTimedEvent(FlurryEventName.RunLoadingReward2, true);
		}

		void Farewall()
		{
			var avatar = SetAvatar(AvatarPosition.Left, false, true, true);
			avatar.SetText(GetText(ScenarioTexts.TutorialCompleteText), true);

			// Confirming the farewell opens the nickname stage, and the panel's onChange then
			// calls Complete.
			avatar.SetConfirmAction(SetNickStage);
			SendFlurryTimedEvent(FlurryEventName.RunPressOk2, true);
		}

		void SetNickStage()
		{
			var avatar = SetAvatar(AvatarPosition.OverLeft4, false, true);
			avatar.SetText(GetText(ScenarioTexts.ChooseNickText));
			// Complete removes this handler again, so it runs only for the first change.
			Share.GarageScene.chooseNickPanel.onChange += Complete;

			GUIUtils.SetActive(true, Share.GarageScene.chooseNickPanel);
			BacklightWidget(Share.GarageScene.chooseNickPanel.borders);
			// Marks the start time that TimePassed measures from in Complete.
			SaveTime();
		}
		void Complete()
		{
			Share.GarageScene.chooseNickPanel.onChange -= Complete;

			// Reason reads this flag on later checks to fire OnTutorialDone.
			isDone = true;
			// Logs time taken, the panel's counter and its first reject reason as an int.
			FlurryStatManager.LogEvent(FlurryEventName.RunEnterNameFinish, FlurryUtils.SetNickParams(TimePassed(),
				Share.GarageScene.chooseNickPanel.Counter, (int)Share.GarageScene.chooseNickPanel.FirstRejectReason));
		}
		protected override void InitTransitions()
		{
			base.InitTransitions();
			AddTransition(Transition.OnTutorialDone, StateID.EndTutorial);
		}
		public override void DoBeforeEntering()
		{
			GUIUtils.SetActive(true, Share.GarageScene.tutorialObjs.addPremiumButton);
			base.DoBeforeEntering();
			// A player who already has at least the reward amount goes straight to the farewell.
			if (IsRewardRequired())
			{
				GiveReward();
			}
			else
			{
				Farewall();
			}
		}
		public override Transition Reason()
		{
			return isDone ? Transition.OnTutorialDone : Transition.NullTransition;
		}
		public override void DoBeforeLeaving()
		{
			base.DoBeforeLeaving();
			// Sends stage 26 with the platform cast to a byte.
			Share.Client.Garage.DetailedTutorialStage(26, (byte)DevelopManager.CurrentPlatform);
			LogDebug("send detailed tut stage command, state: {0}, (int){1}", StateID.EndTutorial, 26);
		}
	}

	internal sealed class TutorialEndState : TutorialStateBase
	{
		public TutorialEndState()
		{
			stateID = StateID.EndTutorial;
			InitTransitions();
		}

		public override void DoBeforeEntering()
		{
			base.DoBeforeEntering();
			GUIUtils.SetActive(false, GetAvatar(false), GetBacklighter(false));
			// Skips the server call for a user already marked as done.
			if (!Share.Client.User.IsTutorialDone)
				Share.Client.Garage.CompleteTutorialStage(TorriRex.Model.TutorialState.Ended);
		}

		public override Transition Reason()
		{
			// The final state; it never asks for a transition.
			return Transition.NullTransition;
		}
	}

	internal sealed class LoadTutorial2State : LoadSceneState
	{
		public LoadTutorial2State()
		{
			stateID = StateID.LoadTutorial2Scene;
			InitTransitions();
		}
		protected override string loadingSceneName
		{
			get
			{
				return "TutorialScene";
			}
		}

		protected override Transition transition
		{
			get
			{
				return Transition.OnExamSceneLoad;
			}
		}
		protected override StateID nextState
		{
			get
			{
				return StateID.BossFight;
			}
		}

		public override void DoBeforeLeaving()
		{
			base.DoBeforeLeaving();
		}
	}
	#endregion
}
