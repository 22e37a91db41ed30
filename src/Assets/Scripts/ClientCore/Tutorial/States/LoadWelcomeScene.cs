/*
 * Tutorial state that loads the garage scene and moves to the Welcome state on the GarageLoaded
 * transition. It picks the mobile or desktop variant of the scene from DevelopManager.IsMobile,
 * and records the time through SaveTime when entered.
 */
using TorriRex.Model.Config;
using UnityClient.Managers;

namespace UnityClient.Tutorial.States {
  internal sealed class LoadWelcomeScene : LoadSceneState {
    public LoadWelcomeScene() {
      stateID = StateID.LoadWelcomeScene;
      InitTransitions();
    }

    protected override string loadingSceneName {
      get {
        return GameSceneUtils.Name(GameScene.Garage, DevelopManager.IsMobile);
      }
    }

    protected override Transition transition {
      get {
        return Transition.GarageLoaded;
      }
    }

    protected override StateID nextState {
      get {
        return StateID.Welcome;
      }
    }

    public override void DoBeforeEntering() {
      base.DoBeforeEntering();
      SaveTime();
    }
  }
}
