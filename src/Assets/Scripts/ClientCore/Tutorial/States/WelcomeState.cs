/*
 * First tutorial dialogue in the garage: a chain of avatar texts in which each confirm action
 * installs the next one. On mobile, the first confirm jumps straight to the second text. On
 * desktop, an extra step highlights the fullscreen switch and waits for the confirm button or the
 * switch, and CheckFullscreen adds a further fullscreen text only when the screen is already
 * fullscreen. The last confirm sets isDone, which Reason turns into WelcomeStateDone and a move to
 * LoadTutorial1Scene. Flurry timed events mark each dialogue step.
 */
using System.Collections.Generic;
using TorriRex.Model.Config;
using UnityClient.SoundScripts;
using UnityClient.Network;
using UnityClient.GUI_Scripts;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.Tutorial.States {
  sealed class WelcomeState : TutorialStateBase {

    readonly AvatarPosition avatarPosition = AvatarPosition.Left;
    readonly bool enableSkipButton = true;
    /// <summary>
    /// When true, only clicking the fullscreen switch advances the desktop step. When false, the
    /// confirm button and the switch both go through CheckFullscreen.
    /// </summary>
    readonly bool _fullscreenRequired = false;

    public WelcomeState() {
      stateID = StateID.Welcome;
      InitTransitions();
    }

    void SetWelcomeAvatar() {
      var avatar = SetAvatar(avatarPosition, enableSkipButton);
      BacklightScenarioAvatar();
      avatar.SetText(GetText(ScenarioTexts.WelcomeText1));

      avatar.SetConfirmAction(OnFirstConfirm);
      avatar.SetActiveSkipLabel(true);
    }

    void OnFirstConfirm() {
      if (DevelopManager.IsMobile) {
        OnSecondConfirm();
      } else {
        var avatar = GetAvatar(true);
        UIWidget switchSprite = Share.GarageScene.tutorialObjs.fullscreenSwitchSprite;
        BacklightWidget(switchSprite, false, 0, 0);
        avatar.SetText(GetText(ScenarioTexts.WelcomeTextFullScreen1));
        avatar.DisableConfirmButton();
        if (_fullscreenRequired) {
          avatar.SetActiveSkipLabel(false);
          if(Share.GarageScene.tutorialObjs.fullscreenSwitcher != null) {
            Share.GarageScene.tutorialObjs.fullscreenSwitcher.onClick += OnSetFullscreen;
          }
        } else {
          avatar.SetActiveSkipLabel(true);
          avatar.SetConfirmAction(CheckFullscreen);
          if(Share.GarageScene.tutorialObjs.fullscreenSwitcher != null) {
            Share.GarageScene.tutorialObjs.fullscreenSwitcher.onClick += CheckFullscreen;
          }
        }

        SendFlurryTimedEvent(FlurryEventName.RunDialogIntro1);
      }
    }

    /// <summary>
    /// If the screen is fullscreen when this runs, the extra fullscreen text is shown first;
    /// otherwise the dialogue goes straight to OnSecondConfirm.
    /// </summary>
    void CheckFullscreen() {
      if (Screen.fullScreen) {
        OnSetFullscreen();
      } else {
        OnSecondConfirm();
      }
    }

    void OnSetFullscreen() {
      var avatar = GetAvatar(true);
      avatar.SetText(GetText(ScenarioTexts.WelcomeTextFullScreen2), animateNewText : true);
      avatar.ConfirmButton.ConfirmOnCancel = true;
      avatar.SetConfirmAction(OnSecondConfirm);
      BacklightScenarioAvatar();

      SendFlurryTimedEvent(FlurryEventName.RunDialogIntro2);
      SendFlurryTimedEvent(FlurryEventName.RunFullscreen);
      SaveTime();
    }

    void OnSecondConfirm() {
      var avatar = GetAvatar(true);
      avatar.SetText(GetText(ScenarioTexts.WelcomeText2), animateNewText : true);
      avatar.DisableImage();
      avatar.SetConfirmAction(OnDone);
      BacklightScenarioAvatar();

      SendFlurryTimedEvent(FlurryEventName.RunDialogIntro3);

      // RunFullscreenOut is sent only when this text is reached while the screen is not
      // fullscreen.
      if (Screen.fullScreen == false) {
        SendFlurryTimedEvent(FlurryEventName.RunFullscreenOut);
      }
    }

    void OnDone() {
      isDone = true;
      SendFlurryTimedEvent(FlurryEventName.RunDialogBasicTraining, false);
    }

    protected override void InitTransitions() {
      base.InitTransitions();
      AddTransition(Transition.WelcomeStateDone, StateID.LoadTutorial1Scene);
    }

    public override void DoBeforeEntering() {
      GUIUtils.SetActive(false, Share.GarageScene.tutorialObjs.addPremiumButton);
      base.DoBeforeEntering();
      SetWelcomeAvatar();

      // RunLoadLayoutFix is logged with an empty parameter dictionary.
      var parameters = new Dictionary<FlurryParameterType, string>();
      FlurryStatManager.LogEvent(FlurryEventName.RunLoadLayoutFix, parameters);
      
      SaveTime();
    }

    public override Transition Reason() {
      return isDone ? Transition.WelcomeStateDone : Transition.NullTransition;
    }

    public override void DoBeforeLeaving() {
      base.DoBeforeLeaving();

      // Both handlers are removed whichever branch added them. Removing a delegate that was never
      // added leaves the event unchanged, so either one may be absent.
      if(Share.GarageScene.tutorialObjs.fullscreenSwitcher != null) {
        Share.GarageScene.tutorialObjs.fullscreenSwitcher.onClick -= OnSetFullscreen;
        Share.GarageScene.tutorialObjs.fullscreenSwitcher.onClick -= CheckFullscreen;
      }
 
      // EndScene runs only when the dialogue was finished; leaving this state for any other reason
      // skips it.
      if (isDone) {
        EndScene(TorriRex.Model.TutorialState.TutorialMap, GameScene.Tutorial, GameState.Tutorial);
      }
    }
  }
}
