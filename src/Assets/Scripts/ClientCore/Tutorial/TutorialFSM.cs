/*
 * Static entry point to the tutorial state machine. The machine is built lazily on first use and
 * holds every tutorial state, and the game drives it through OnUpdate: the current state acts,
 * then its Reason picks the transition to perform. SetTutorial jumps to the right part of the
 * tutorial from the user's stored TutorialStage, using one of three forced transitions. The query
 * methods tell other code whether this is the boss fight and, when the current state implements
 * ITargetableState, where to move and what to attack.
 */
using TorriRex.Model;
using TorriRex.Model.Config;
using UnityClient.Managers;
using UnityClient.Utility;
using System;
using System.Collections.Generic;
using UnityClient.Tutorial.States;
using UnityEngine;

namespace UnityClient.Tutorial {

  public static class TutorialFSM {
    static FSMSystem<TutorialStateBase, Transition, StateID> _fsm;

    /// <summary>
    /// Every member goes through this property, so whichever one is accessed first builds the
    /// machine.
    /// </summary>
    static FSMSystem<TutorialStateBase, Transition, StateID> fsm {
      get {
        if (_fsm == null) {
          InitFSM();
        }
        return _fsm;
      }
    }

    private static void InitFSM() {
      _fsm = new FSMSystem<TutorialStateBase, Transition, StateID>();
      _fsm.AddStates(
        new LoadWelcomeScene(),
        new WelcomeState(),
        new LoadTutorialScene(),
        new MovementExplainState(),
        new AttackExplainState(),
        new AttackEnemy1State(),
        new DDBonusExplainState(),
        new HealBonusExplainState(),
        new AttackEnemy2State(),
        new TramplinExplainState(),
        new AttackEnemy3BeforeRocketState(),
        new EvadeRocketState(),
        new AttackEnemy3AfterRocketState(),
        new TutorialDoneState(),
        new LoadUpgradeShipScene(),
        new GetTutorialRewardState(),
        new ExplainUpgradeShipState(),
        new BuyAbilityState(),
        new PresentPremiumState(),
        new UpgradeShipDoneState(),
        new LoadTutorial2State(),
        new BossFightState(),
        new ExamDoneState(),
        new LoadTutorialCompleteScene(),
        new CompleteTutorialState(),
        new TutorialEndState());
    }

    public static void SetTutorial() {
      // Time is saved on the current state before any forced transition moves away from it.
      fsm.CurrentState.SaveTime();
      // Stages map in pairs: Welcome or TutorialMap restarts at the welcome, UpgradeShip or Exam
      // resumes at the ship upgrade, and Complete or Ended goes to the end. Any other stage throws
      // ArgumentException.
      switch (Share.Client.User.TutorialStage) {
      case TutorialState.Welcome:
      case TutorialState.TutorialMap:
        StartTutorial();
        break;

      case TutorialState.UpgradeShip:
      case TutorialState.Exam:
        StartUpgradeShip();
        break;

      case TutorialState.Complete:
      case TutorialState.Ended:
        EndTutorial();
        break;

      default:
        throw new ArgumentException();
      }
    }

    public static void StartTutorial() {
      fsm.PerformTransition(Transition.ForceWelcome);
    }

    public static void StartUpgradeShip() {
      fsm.PerformTransition(Transition.ForceUpgradeShip);
    }

    public static void EndTutorial() {
      fsm.PerformTransition(Transition.ForceDone);
    }

    public static void OnUpdate(float dt) {
      fsm.CurrentState.Act(dt);
      // Reason may return NullTransition, and that value is still passed to PerformTransition.
      var p = fsm.CurrentState.Reason();

      fsm.PerformTransition(p);
    }

    public static bool IsBossFight() {
      switch (Share.Client.User.TutorialStage) {

      case TutorialState.Welcome:
      case TutorialState.TutorialMap:
        return false;

      case TutorialState.UpgradeShip:
      case TutorialState.Exam:
        return true;

      // Complete, Ended and every other stage land here. A test run counts as a boss fight;
      // otherwise an error is logged, the garage is set as the scene to load, and false is
      // returned.
      default:
        if (GameManager.IsTestRun) {
          return true;
        }
        Debug.LogError("unexpected tutorial state for determine tutorial boss fight: " + Share.Client.User.TutorialStage);
        LoadLevelManager.SetSceneToLoad(GameScene.Garage);

        return false;
      }
    }

    public static bool GetMoveTargetPos(out Vector3 res) {
      if (fsm.CurrentState is ITargetableState) {
        return (fsm.CurrentState as ITargetableState).GetMoveTargetPos(out res);
      }
      // Without a targetable state, the output is Vector3.zero and the result is false, so callers
      // should check the return value before using the position.
      res = Vector3.zero;
      return false;
    }

    public static Transform GetMoveTarget() {
      var probablyTargetableState = fsm.CurrentState as ITargetableState;
      if (probablyTargetableState != null) {
        return probablyTargetableState.GetMoveTarget();
      }
      return null;
    }

    public static List<Transform> GetTargetEnemies() {
      if (fsm.CurrentState is ITargetableState) {
        return (fsm.CurrentState as ITargetableState).GetTargets();
      }
      // A new empty list is returned on each call instead of null.
      return new List<Transform>();
    }
  }
}
