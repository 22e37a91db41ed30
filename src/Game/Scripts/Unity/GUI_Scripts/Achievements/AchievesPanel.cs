/*
 * Achievements window built on AchieveEntry rows. Tabs set the selected group, and UpdatePanel
 * redraws the tab badges, the completed count and the rows in the order claimable, in progress,
 * done. Awake records the top and bottom y of the scroll view's clip region, exposed through two
 * properties. On enable the window redraws from current data and requests fresh achievements,
 * which redraw through UpdatePanel when they arrive.
 */
using System.Collections.Generic;
using System.Linq;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.Utility;
using TorriRex.Model.Config;
using TorriRex.Model.Config.Extensions;
using TMPro;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Achievements
{
    internal class AchievesPanel : MonoBehaviour
    {
        [SerializeField]
        private AchieveTabController _allTypesTab;

        [SerializeField]
        private AchieveTabController _generalTab;

        [SerializeField]
        private AchieveTabController _pvpTab;

        [SerializeField]
        private AchieveTabController _developmentTab;

        [SerializeField]
        private TextMeshPro _currentTabProgressLabel;

        [SerializeField]
        private UIScrollView _achievesScrollView;

        [SerializeField]
        private UIButton _closeButton;

        [SerializeField]
        private List<AchieveEntry> _entries;

        private AchieveGroup _selectedGroup;

        /// <summary>
        /// Top and bottom edges of the list's clip region, computed once in Awake.
        /// </summary>
        internal float AchievesListTopY { get; private set; }

        internal float AchievesListBottomY { get; private set; }

        private void Awake()
        {
            _allTypesTab.OnChange = b => SetTab(AchieveGroup.All);
            _pvpTab.OnChange = b => SetTab(AchieveGroup.Pvp);
            _generalTab.OnChange = b => SetTab(AchieveGroup.General);
            _developmentTab.OnChange = b => SetTab(AchieveGroup.Development);

            GUIUtils.SetOnClickAction(_closeButton, () => GUIUtils.SetActive(false, this), false);

            var panel = _achievesScrollView.GetComponent<UIPanel>();
            // finalClipRegion holds centre x, centre y, width and height, so the edges are the
            // centre y plus or minus half the height. A centre of 10 and a height of 400 give 210
            // and -190.
            AchievesListTopY = panel.finalClipRegion.y + panel.finalClipRegion.w * 0.5f;
            AchievesListBottomY = panel.finalClipRegion.y - panel.finalClipRegion.w * 0.5f;
        }

        private void OnEnable()
        {
            SetTab(_selectedGroup);
            // The request is skipped when the client is inactive or a request is already pending.
            if (Share.Client.Active && !Share.Client.Garage.IsRequestingAchieves())
            {
                this.LogDebug("send request for achieves");
                Share.Client.Garage.RequestAchieves(UpdatePanel);
            }
            else
            {
                Debug.LogFormat(
                    "request for achieves was not sended, server active: {0}, is requesting: {1}",
                    Share.Client.Active,
                    Share.Client.Garage.IsRequestingAchieves());
            }

            _achievesScrollView.ResetPosition();
            _achievesScrollView.RestrictWithinBounds(true);

            StatManager.OnOpenPanel(StatManager.PanelType.AchievementsPanel);
        }

        private void OnDisable()
        {
            StatManager.OnClosePanel(StatManager.PanelType.AchievementsPanel);
        }

        /// <summary>
        /// The badge shows the number of claimable rewards in the group; with none, Hide is called.
        /// </summary>
        private static void UpdateToggle(AchieveTabController tab, AchieveGroup group, bool state)
        {
            tab.SetState(state);

            int availableCount = Share.Client.User.Achieves.CountAvailable(group);

            if (availableCount > 0)
            {
                tab.SetNotification(availableCount.ToString());
            }
            else
            {
                tab.Hide();
            }
        }

        /// <summary>
        /// id is advanced after each row, so the three calls fill consecutive rows.
        /// </summary>
        private void SetEntries(IEnumerable<AchieveId> achieves, ref int id)
        {
            foreach (var achId in achieves)
            {
                var entry = _entries[id++];
                entry.Set(achId);
                GUIUtils.SetActive(true, entry);
            }
        }

        /// <summary>
        /// The group is stored before redrawing, since UpdatePanel reads only _selectedGroup.
        /// </summary>
        private void SetTab(AchieveGroup group)
        {
            _selectedGroup = group;
            UpdatePanel();
        }

        /// <summary>
        /// Does nothing while the panel is inactive, so a server answer that arrives after closing
        /// is dropped; OnEnable redraws on the next opening.
        /// </summary>
        internal void UpdatePanel()
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            UpdateToggle(_allTypesTab, AchieveGroup.All, _selectedGroup == AchieveGroup.All);
            UpdateToggle(_pvpTab, AchieveGroup.Pvp, _selectedGroup == AchieveGroup.Pvp);
            UpdateToggle(_generalTab, AchieveGroup.General, _selectedGroup == AchieveGroup.General);
            UpdateToggle(_developmentTab, AchieveGroup.Development, _selectedGroup == AchieveGroup.Development);

            if (_currentTabProgressLabel != null)
            {
                var completedCount = Share.Client.User.Achieves.CountCompleted(_selectedGroup);
                var totalCount = AchieveConfig.Count(_selectedGroup);
                _currentTabProgressLabel.text = string.Format("{0} / {1}", completedCount, totalCount);
            }

            var available = new List<AchieveId>();
            var inProgress = new List<AchieveId>();
            var done = new List<AchieveId>();

            // Prize availability is checked before completion, so a claimable achievement is
            // listed first rather than among the done ones.
            foreach (var info in AchieveConfig.Enumerate(_selectedGroup))
            {
                var id = info.Id;
                if (Share.Client.User.Achieves.IsPrizeAvailable(id))
                {
                    available.Add(id);
                }
                else if (Share.Client.User.Achieves.IsComplete(id))
                {
                    done.Add(id);
                }
                else
                {
                    inProgress.Add(id);
                }
            }

            var entryId = 0;
            SetEntries(available, ref entryId);
            SetEntries(inProgress, ref entryId);
            SetEntries(done, ref entryId);

            for (; entryId < _entries.Count; ++entryId)
            {
                GUIUtils.SetActive(false, _entries[entryId]);
            }

            _achievesScrollView.RestrictWithinBounds(true);
            // Every redraw, including the server refresh, returns the list to its start position.
            _achievesScrollView.ResetPosition();
        }
    }
}
