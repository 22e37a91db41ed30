/*
 * Tutorial step shown after the ship upgrade. On entry it puts a farewell text on the scenario
 * avatar, and confirming that text sets isDone. Reason then returns UpgradeShipStageDone, which
 * leads to the LoadTutorial2Scene state. On leaving, EndScene is called with the Exam tutorial
 * stage together with the tutorial scene and game state.
 */
using TorriRex.Model;
using TorriRex.Model.Config;
using UnityClient.Managers;

namespace UnityClient.Tutorial.States {
  sealed class UpgradeShipDoneState : TutorialStateBase {

    public UpgradeShipDoneState() {
      stateID = StateID.UpgradeShipDone;
      InitTransitions();
    }

    void Farewell() {
      var avatar = GetAvatar();
      // Reuses the avatar from an earlier step when it is still active; otherwise a new one is
      // placed on the left.
      if (avatar == null || !avatar.gameObject.activeInHierarchy) {
        avatar = SetAvatar(AvatarPosition.Left, false, false, false);
      }
      avatar.SetText(GetText(ScenarioTexts.AfterBuyAbilityText2), animateNewText : true);
      avatar.SetConfirmAction(() => isDone = true);
      BacklightScenarioAvatar();
    }

    protected override void InitTransitions() {
      base.InitTransitions();
      AddTransition(Transition.UpgradeShipStageDone, StateID.LoadTutorial2Scene);
    }

    public override void DoBeforeEntering() {
      base.DoBeforeEntering();
      Farewell();
    }

    public override Transition Reason() {
      return isDone ? Transition.UpgradeShipStageDone : Transition.NullTransition;
    }

    public override void DoBeforeLeaving() {
      base.DoBeforeLeaving();
      EndScene(TutorialState.Exam, GameScene.Tutorial, GameState.Tutorial);
    }

  }
}
