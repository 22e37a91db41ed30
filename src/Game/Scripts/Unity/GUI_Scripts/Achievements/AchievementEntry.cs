/*
 * Shows one achievement row. SetState reads the player's achievement list and config for an id and
 * picks one of three states: complete, reward ready to claim, or in progress. It pushes that state
 * into the nested icon, progress and reward components. Each component keeps a list of state
 * labels that it shows or hides as a group. Update polls a set of sprites every frame so those
 * labels follow whether the row is on screen. In the reward-ready state the claim button calls
 * TakeReward, which hands the reward to the garage, refreshes the garage GUI and may post to the
 * social network.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Nexus;
using UnityClient.Configs;
using UnityClient.Utility;
using TorriRex.Model;
using TorriRex.Model.Achieves;
using TorriRex.Model.Config;
using TorriRex.Model.Config.Extensions;
using TorriRex.Model.Types;
using TMPro;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Achievements
{
    internal class AchievementEntry : MonoBehaviour
    {
        /// <summary>
        /// Image link passed to the social wall post that is made when a reward is claimed with the
        /// post toggle checked.
        /// </summary>
        private const string WallPostImageUrl = "http://game.example/mobile/socnet/wallpost.jpg";

        [SerializeField]
        private UISprite _substrate;

        /// <summary>
        /// The row counts as visible only when every sprite here reports isVisible. With an empty
        /// array All returns true, so the row is then always treated as visible.
        /// </summary>
        [SerializeField]
        private UISprite[] _checkVisibleSprites;

        /// <summary>
        /// The completed substrate is used for both claimable and complete rows; the in-progress
        /// substrate is used otherwise.
        /// </summary>
        [SerializeField]
        private string _completedSubstrateSprite;

        [SerializeField]
        private string _inProgressSubstrateSprite;

        [SerializeField]
        private IconComponent _icon;

        [SerializeField]
        private TextMeshPro _label;

        [SerializeField]
        private ProgressComponent _progress;

        [SerializeField]
        private RewardComponent _rewardComponent;

        /// <summary>
        /// Last visibility passed to OnBecomeVisible. It starts false, so the first visible frame
        /// triggers a call.
        /// </summary>
        private bool _wasVisible;

        private void Update()
        {
            // Polled every frame, but OnBecomeVisible runs only when the result differs from the
            // last one.
            bool isVisible = _checkVisibleSprites.All(sprite => sprite.isVisible);

            if (isVisible != _wasVisible)
            {
                OnBecomeVisible(isVisible);
            }
        }

        /// <summary>
        /// Records the new state first so Update compares against it. It then hands the state to
        /// the label and both components, which toggle only the labels registered for their current
        /// state.
        /// </summary>
        private void OnBecomeVisible(bool state)
        {
            _wasVisible = state;
            GUIUtils.SetActive(state, _label);
            _progress.OnBecomeVisible(state);
            _rewardComponent.OnBecomeVisible(state);
        }

        /// <summary>
        /// Availability is checked again before claiming, so a reward that is no longer claimable
        /// is not requested.
        /// </summary>
        private void TakeReward(AchieveId id)
        {
            if (!Share.Client.User.Achieves.IsPrizeAvailable(id))
            {
                return;
            }

            Share.Client.Garage.GiveAchieveReward(id);
            Share.GarageScene.Gui.TopPanel.UpdatePanel(2f);
            Share.GarageScene.UpdateGUI();
            // Rows without a wall post toggle stop after the claim.
            if (_progress.WallPost == null)
            {
                return;
            }

            // Posting needs the toggle checked and the social network object present and ready;
            // otherwise nothing is posted.
            if (_progress.WallPost.value && Share.Socnet != null && Share.Socnet.Ready)
            {
                Share.Socnet.DoPostWall(
                    GUIUtils.GetRandomTextOfPrefix("Entries.TakeAchieveWallPost"), null, WallPostImageUrl);
            }

            // The toggle is set back to checked after every claim, whether or not a post was made.
            _progress.WallPost.value = true;
        }

        /// <summary>
        /// Must be called again whenever achievement data changes, since the row keeps no reference
        /// to it. Completion is checked before reward availability, so an achievement that is both
        /// shows as done.
        /// </summary>
        public void SetState(AchieveId id)
        {
            AchieveInfo info = AchieveConfig.Get(id);
            AchieveList achieves = Share.Client.User.Achieves;
            int level = achieves.GetLevel(id);
            bool isPrizeAvailable = Share.Client.User.Achieves.IsPrizeAvailable(id);
            bool isComplete = Share.Client.User.Achieves.IsComplete(id);

            _substrate.spriteName = isPrizeAvailable || isComplete ? _completedSubstrateSprite : _inProgressSubstrateSprite;
            // Stars follow the level unless the achievement is complete; see IconComponent.Set.
            _icon.Set(info.Group, isComplete, level);
            _label.text = ArenaUtils.Text(id, level);
            GUIUtils.SetActive(!isPrizeAvailable && !isComplete, _label);

            if (isComplete)
            {
                _progress.SetDone();
            }
            else if (isPrizeAvailable)
            {
                _progress.SetLvlUp(() => TakeReward(id));
            }
            else
            {
                // The in-progress bar shows the current value against the maximum from the
                // achievement list.
                _progress.SetInProgress(achieves.GetValue(id), achieves.GetMax(id));
            }

            // Reward for the current level. An empty result hides the whole reward area.
            _rewardComponent.Set(info.Reward.GetOrNullS(level));
            // Syncs labels with the current visibility right away rather than waiting for Update
            // to see a change, because the components just replaced their state label lists.
            OnBecomeVisible(_checkVisibleSprites.All(sprite => sprite.isVisible));
        }

        /// <summary>
        /// Base for row parts whose state labels are switched together when visibility changes.
        /// </summary>
        private abstract class AchieveComponent
        {
            /// <summary>
            /// Labels toggled by OnBecomeVisible. The list is replaced each time a state is set, so
            /// only the current state's labels are touched.
            /// </summary>
            private readonly List<TextMeshPro> stateLabels = new List<TextMeshPro>();

            protected bool isVisible;

            protected AchieveComponent()
            {
            }

            /// <summary>
            /// Calling with no arguments empties the list, so later visibility changes touch no
            /// labels.
            /// </summary>
            protected void SetStateLabels(params TextMeshPro[] labels)
            {
                stateLabels.Clear();
                stateLabels.AddRange(labels);
            }

            public virtual void OnBecomeVisible(bool state)
            {
                foreach (var label in stateLabels)
                {
                    GUIUtils.SetActive(state, label);
                }
            }
        }

        /// <summary>
        /// Group icon with up to three stars showing the achievement stage.
        /// </summary>
        [Serializable]
        private class IconComponent
        {
            [SerializeField]
            private UISprite _icon;

            [SerializeField]
            private UISprite _substrate;

            [SerializeField]
            private UISprite _star1;

            [SerializeField]
            private UISprite _star2;

            [SerializeField]
            private UISprite _star3;

            /// <summary>
            /// MakePixelPerfect resizes each sprite to its atlas size after spriteName changes. The
            /// substrate is not passed in and keeps its set size.
            /// </summary>
            private void ResetSprites(params UISprite[] sprites)
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    sprites[i].MakePixelPerfect();
                }
            }

            /// <summary>
            /// Stars show the stage: stage 0 shows none, stage 2 shows the first two, and a done
            /// achievement shows all three whatever its stage.
            /// </summary>
            public void Set(AchieveGroup group, bool isDone, int stage)
            {
                _icon.spriteName = UnityConfigs.SpriteNames.GetAchieveGroupIcon(group);

                GUIUtils.SetActive(true, _substrate);
                if (isDone)
                {
                    GUIUtils.SetActive(true, _star1);
                    GUIUtils.SetActive(true, _star2);
                    GUIUtils.SetActive(true, _star3);
                }
                else
                {
                    GUIUtils.SetActive(stage > 0, _star1);
                    GUIUtils.SetActive(stage > 1, _star2);
                    GUIUtils.SetActive(stage > 2, _star3);
                }
                ResetSprites(_icon, _star1, _star2, _star3);
            }
        }

        [Serializable]
        private class ProgressComponent : AchieveComponent
        {
            [SerializeField]
            private TextMeshPro _sliderProgressLabel;

            [SerializeField]
            private UISlider _slider;

            [SerializeField]
            private TextMeshPro _doneValueLabel;

            [SerializeField]
            private UIButton _getRewardButton;

            [SerializeField]
            private UIToggle _wallPost;

            [SerializeField]
            private TextMeshPro _wallPostLabel;

            [SerializeField]
            private TextMeshPro _buttonLabel;

            /// <summary>
            /// Exposed so TakeReward can read and reset the post checkbox; it may be null.
            /// </summary>
            internal UIToggle WallPost
            {
                get
                {
                    return _wallPost;
                }
            }

            /// <summary>
            /// Only the slider and its value label are shown in this state.
            /// </summary>
            internal void SetInProgress(int currentValue, int targetValue)
            {
                GUIUtils.SetActive(false, _doneValueLabel);
                GUIUtils.SetActive(false, _getRewardButton);
                GUIUtils.SetActive(false, _wallPost);

                GUIUtils.SetActive(true, _slider);
                GUIUtils.SetActive(isVisible, _sliderProgressLabel);
                // The float cast avoids integer division: 3 of 4 gives 0.75, and 6 of 4 clamps to
                // a full bar of 1.
                _slider.value = Mathf.Clamp01((float)currentValue / targetValue);
                _sliderProgressLabel.text = string.Format("{0} / {1}", currentValue, targetValue);

                SetStateLabels(_sliderProgressLabel);
            }

            /// <summary>
            /// Earlier handlers are cleared before the claim callback is added, so a press runs one
            /// claim. oneShot removes the delegate after it fires, so a second tap does nothing
            /// until SetState runs again.
            /// </summary>
            internal void SetLvlUp(EventDelegate.Callback takeRewardCallback)
            {
                GUIUtils.SetActive(false, _sliderProgressLabel);
                GUIUtils.SetActive(false, _slider);
                GUIUtils.SetActive(false, _doneValueLabel);

                GUIUtils.SetActive(true, _getRewardButton);
                GUIUtils.SetActive(true, _wallPost);
                GUIUtils.SetActive(isVisible, _buttonLabel);

                _getRewardButton.onClick.Clear();
                _getRewardButton.onClick.Add(new EventDelegate(takeRewardCallback) { oneShot = true });

                SetStateLabels(_buttonLabel, _wallPostLabel);
            }

            /// <summary>
            /// Only the finished-value label is shown and registered in this state.
            /// </summary>
            internal void SetDone()
            {
                GUIUtils.SetActive(false, _sliderProgressLabel);
                GUIUtils.SetActive(false, _slider);
                GUIUtils.SetActive(false, _getRewardButton);
                GUIUtils.SetActive(false, _wallPost);

                GUIUtils.SetActive(isVisible, _doneValueLabel);
                SetStateLabels(_doneValueLabel);
            }
        }

        [Serializable]
        private class RewardComponent : AchieveComponent
        {
            [SerializeField]
            private TextMeshPro _rewardLabel;

            [SerializeField]
            private UISprite _image;

            [SerializeField]
            private TextMeshPro _expLabel;

            [SerializeField]
            private float _imageSizeRatio = 1f;

            /// <summary>
            /// Reads the amount of one element type and its matching currency. It returns true only
            /// for a positive amount.
            /// </summary>
            private bool IsWalletElement(
                Reward reward, RewardElementType elementType, out Currency cur, out int value)
            {
                value = reward[elementType];
                cur = elementType.AsCurrency();
                return value > 0;
            }

            /// <summary>
            /// Checks gold, then star, then money, and stops at the first positive amount. For
            /// example, a reward with 0 gold and 50 stars yields Star and 50. When none is
            /// positive, the out values are those of the money check.
            /// </summary>
            private bool IsWalletElement(Reward reward, out Currency cur, out int value)
            {
                return
                    IsWalletElement(reward, RewardElementType.Gold, out cur, out value) ||
                    IsWalletElement(reward, RewardElementType.Star, out cur, out value) ||
                    IsWalletElement(reward, RewardElementType.Money, out cur, out value);
            }

            /// <summary>
            /// Sizes the image from the atlas sprite scaled by _imageSizeRatio, with at least 1
            /// pixel per side. A ratio of 0.5 on a 45 by 30 sprite gives 22 by 15.
            /// </summary>
            private void SetCurrencyImage(Currency currency)
            {
                GUIUtils.SetActive(false, _expLabel);
                GUIUtils.SetActive(true, _image);

                _image.spriteName = UnityConfigs.SpriteNames.GetCurrencySpriteName(currency);
                var atlasSprite = _image.GetAtlasSprite();

                _image.width = Math.Max(1, (int)(_imageSizeRatio * atlasSprite.width));
                _image.height = Math.Max(1, (int)(_imageSizeRatio * atlasSprite.height));
                _image.MarkAsChanged();
            }

            /// <summary>
            /// Wallet currencies take precedence over experience, and only the first positive
            /// currency is shown. The reward label is left for OnBecomeVisible to show through the
            /// state label list.
            /// </summary>
            public void Set(Reward? reward)
            {
                if (!reward.HasValue)
                {
                    GUIUtils.SetActive(false, _rewardLabel);
                    GUIUtils.SetActive(false, _image);
                    GUIUtils.SetActive(false, _expLabel);
                    // No labels are toggled while there is no reward.
                    SetStateLabels();
                    return;
                }

                if (reward.Value.HasWalletElements())
                {
                    GUIUtils.SetActive(true, _image);
                    GUIUtils.SetActive(isVisible, _rewardLabel);

                    SetStateLabels(_rewardLabel);

                    Currency cur;
                    int value;
                    if (IsWalletElement(reward.Value, out cur, out value))
                    {
                        SetCurrencyImage(cur);
                        _rewardLabel.text = value.ToString();
                    }
                    else
                    {
                        // HasWalletElements found something other than gold, star or money, so the
                        // whole reward area is hidden.
                        Debug.LogError("not wallet reward not supported");
                        GUIUtils.SetActive(false, _image);
                        GUIUtils.SetActive(false, _rewardLabel);
                        GUIUtils.SetActive(false, _expLabel);
                    }
                }
                else if (reward.Value.HasExp())
                {
                    GUIUtils.SetActive(false, _image);
                    GUIUtils.SetActive(true, _expLabel);

                    // Experience shows its amount in the reward label, with the experience label
                    // beside it in place of a currency image.
                    _rewardLabel.text = reward.Value.Exp(false).ToString();

                    SetStateLabels(_rewardLabel, _expLabel);
                }
                else
                {
                    Debug.Log("unexpected reward: " + reward);
                    GUIUtils.SetActive(false, _image);
                    GUIUtils.SetActive(false, _rewardLabel);
                }
            }
        }
    }
}
