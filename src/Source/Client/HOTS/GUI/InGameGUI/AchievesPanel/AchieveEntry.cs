/*
 * Fills and maintains one row of the achievements list. Set reads the achievement config and the
 * user's progress, then picks the background, stars, stage text, bottom area (progress bar, reward
 * button or done mark) and reward display, recording in _activeLabels every label it wants shown.
 * Update then shows those labels only while the row sits below the list's top edge and hides them
 * once it scrolls past, switching them only when that state changes. The reward button calls
 * TakeReward, which claims the reward, refreshes the garage GUI and can post to the social
 * network. Each call to Set clears and rebuilds the label list.
 */
using System.Collections.Generic;
using TorriRex.Extensions;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.Configs;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Achievements
{
    /// <summary>
    /// Одна запись во вкладке "Достижения" внутри InGameWindow
    /// </summary>
    class AchieveEntry : MonoBehaviour
    {
        /// <summary>
        /// Background used once the prize is available or the achievement is complete; the other
        /// one is for achievements still in progress.
        /// </summary>
        const string CompletedSubstrateSpriteName = "AchieveBG1";
        const string InProgressSubstrateSpriteName = "AchieveBG2";
        /// <summary>
        /// Image attached to the optional social network wall post made in TakeReward.
        /// </summary>
        const string WallPostImageUrl = "http://images.example/mobile/socnet/wallpost.jpg";

        [SerializeField]
        private UISprite _substrate;
        [SerializeField]
        private UISprite _icon;

        [SerializeField]
        private UISprite _starsSubstrate;
        [SerializeField]
        private UISprite _star1;
        [SerializeField]
        private UISprite _star2;
        [SerializeField]
        private UISprite _star3;

        [SerializeField]
        private TMPro.TextMeshPro _label;
        [SerializeField]
        private TMPro.TextMeshPro _sliderProgressLabel;
        [SerializeField]
        private UISlider _progressSlider;
        [SerializeField]
        private TMPro.TextMeshPro _doneLabel;
        [SerializeField]
        private UIButton _getRewardButton;
        [SerializeField]
        private UIToggle _wallPost;
        [SerializeField]
        private TMPro.TextMeshPro _wallPostLabel;
        [SerializeField]
        private TMPro.TextMeshPro _buttonLabel;
        [SerializeField]
        private TMPro.TextMeshPro _rewardLabel;
        [SerializeField]
        private UISprite _rewardSprite;
        [SerializeField]
        private TMPro.TextMeshPro _expRewardLabel;

        /// <summary>
        /// Starts false, so labels prepared by Set stay hidden until Update first finds the row
        /// below the top edge.
        /// </summary>
        bool _isVisible;
        /// <summary>
        /// Only the labels listed here are toggled by scrolling; Set decides which ones belong
        /// here.
        /// </summary>
        readonly List<TMPro.TextMeshPro> _activeLabels = new List<TMPro.TextMeshPro>();

        void Update()
        {
            // способ с точки зрения расчётов оптимален, однако требует наличия в случае прокрутки достаточно большого
            // числа достижений. Если решите опттимизировать по другому, то требуемую координату можно получить так:
            // widget.worldCorners[1].y
            var y = transform.localPosition.y + transform.parent.localPosition.y;
            // The row's own y plus its parent's y is compared with the list's top y, e.g. -50 +
            // 300 = 250 against a top of 200 means the row is above the edge and its labels are
            // hidden.
            var newState = y < Share.GarageScene.Gui.AchievesPanel.AchievesListTopY;
            if (newState != _isVisible)
            {
                foreach (var l in _activeLabels)
                    GUIUtils.SetActive(newState, l);

                _isVisible = newState;
            }
        }

        void TakeReward(AchieveId id)
        {
            // Returns when the prize is not available, e.g. after it has already been claimed.
            if (!Share.Client.User.Achieves.IsPrizeAvailable(id))
            {
                return;
            }

            // Ids below zero or above AchieveConfig.MaxId are logged and ignored.
            if ((int)id < 0 || (int)id > AchieveConfig.MaxId)
            {
                this.LogError("try to take reward for unknown achieve {0}, user {1}", id, Share.Client.User);
                return;
            }

            Share.Client.Garage.GiveAchieveReward(id);

            // выводим деньги/звёзды в верхнюю панель
            Share.GarageScene.Gui.TopPanel.UpdatePanel(2f);

            Share.GarageScene.UpdateGUI();

            if (_wallPost != null)
            {
                if (_wallPost.value && Share.Socnet != null && Share.Socnet.Ready)
                    Share.Socnet.DoPostWall(GUIUtils.GetRandomTextOfPrefix("Entries.TakeAchieveWallPost"), null, WallPostImageUrl);
                // The wall post toggle is set back to checked after every claim, whatever the user
                // chose.
                _wallPost.value = true;
            }
        }

        /// <summary>
        /// Outputs the amount of one reward element and its currency, and returns true only when
        /// the amount is positive.
        /// </summary>
        static bool CheckCurrency(Reward reward, RewardElementType elementType, out Currency cur, out int value)
        {
            value = reward[elementType];
            cur = elementType.AsCurrency();
            return value > 0;
        }

        void SetWalletReward(Reward reward)
        {
            GUIUtils.SetActive(false, _expRewardLabel);
            Currency currency;
            int value;
            // Short-circuit order picks the first positive currency: gold, then stars, then money.
            // A reward with 0 gold, 5 stars and 100 money shows only the 5 stars.
            if (CheckCurrency(reward, RewardElementType.Gold, out currency, out value) ||
                CheckCurrency(reward, RewardElementType.Star, out currency, out value) ||
                CheckCurrency(reward, RewardElementType.Money, out currency, out value))
            {
                GUIUtils.SetActive(true, _rewardSprite);
                // The label follows the row's current visibility and is also added to the list, so
                // later scrolling toggles it.
                GUIUtils.SetActive(_isVisible, _rewardLabel);
                _rewardSprite.spriteName = UnityConfigs.SpriteNames.GetCurrencySpriteName(currency);
                _rewardSprite.MakePixelPerfect();

                _rewardLabel.text = value.ToString();
                _activeLabels.Add(_rewardLabel);

                return;
            }

            this.LogError("unexpected reward {0}", reward);
            GUIUtils.SetActive(false, _rewardSprite, _rewardLabel);
        }

        internal void Set(AchieveId id)
        {
            // Cleared first so labels from the previous achievement stop following the scroll
            // state.
            _activeLabels.Clear();

            var achieve = AchieveConfig.Get(id);
            var achieves = Share.Client.User.Achieves;
            int level = achieves.GetLevel(id);
            bool isPrizeAvailable = achieves.IsPrizeAvailable(id);
            bool isComplete = achieves.IsComplete(id);

            // фон
            _substrate.spriteName = isPrizeAvailable || isComplete ? CompletedSubstrateSpriteName : InProgressSubstrateSpriteName;

            // иконка
            _icon.spriteName = UnityConfigs.SpriteNames.GetAchieveGroupIcon(achieve.Group);

            // звёзды
            GUIUtils.SetActive(isComplete || level > 0, _star1);
            // Star n is lit when the achievement is complete or its level is at least n, e.g.
            // level 2 lights stars 1 and 2.
            GUIUtils.SetActive(isComplete || level > 1, _star2);
            GUIUtils.SetActive(isComplete || level > 2, _star3);

            // текст этапа
            _label.text = ArenaUtils.Text(id, level);
            // The stage text is shown only while the achievement is neither complete nor has a
            // prize waiting.
            if (!isPrizeAvailable && !isComplete)
                _activeLabels.Add(_label);
            GUIUtils.SetActive(!isPrizeAvailable && !isComplete, _label);

            // нижняя часть, с кнопкой/полоской прогресса/меткой "Выполнено"
            if (isComplete)
            {
                // Completed: only the done label stays, and it is shown by the final loop when the
                // row is visible.
                GUIUtils.SetActive(false, _sliderProgressLabel, _progressSlider, _getRewardButton, _wallPost);
                _activeLabels.Add(_doneLabel);
            }
            else if (isPrizeAvailable)
            {
                // Prize waiting: the reward button and wall post toggle replace the progress bar.
                GUIUtils.SetActive(false, _sliderProgressLabel, _progressSlider, _doneLabel);
                GUIUtils.SetActive(true, _getRewardButton, _wallPost);
                // The handler closes over id, so each row's button claims that row's achievement.
                GUIUtils.SetOnClickAction(_getRewardButton, () => TakeReward(id), true);

                _activeLabels.Add(_buttonLabel);
                if (_wallPostLabel != null)
                    _activeLabels.Add(_wallPostLabel);
            }
            else
            {
                GUIUtils.SetActive(false, _doneLabel, _getRewardButton, _wallPost);
                GUIUtils.SetActive(true, _progressSlider);

                int value = achieves.GetValue(id);
                int max = achieves.GetMax(id);
                // The slider is value / max clamped to 0..1, e.g. 3 of 10 gives 0.3 and 15 of 10
                // gives 1.
                _progressSlider.value = Mathf.Clamp01((float)value / (float)max);
                _sliderProgressLabel.text = string.Format("{0} / {1}", value, max);

                _activeLabels.Add(_sliderProgressLabel);
            }

            // награда
            var reward = Common.Nexus.Utils.GetOrNullS(achieve.Reward, level);
            // A null reward for the current level hides all reward widgets.
            if (reward == null)
            {
                GUIUtils.SetActive(false, _rewardSprite, _rewardLabel, _expRewardLabel);
            }
            else if (reward.Value.HasWalletElements())
            {
                SetWalletReward(reward.Value);
            }
            else if (reward.Value.HasExp())
            {
                // Experience rewards show only the amount and the experience label, with no
                // currency sprite.
                GUIUtils.SetActive(false, _rewardSprite);
                _rewardLabel.text = reward.Value.Exp(false).ToString();

                _activeLabels.Add(_rewardLabel);
                _activeLabels.Add(_expRewardLabel);
            }
            else
            {
                this.LogError("unexpected reward: {0}", reward);
                GUIUtils.SetActive(false, _rewardSprite, _rewardLabel, _expRewardLabel);
            }

            // и наконец уберём всё лишнее, если объект сейчас не "в поле зрения"
            foreach (var l in _activeLabels)
                GUIUtils.SetActive(_isVisible, l);
        }
    }
}
