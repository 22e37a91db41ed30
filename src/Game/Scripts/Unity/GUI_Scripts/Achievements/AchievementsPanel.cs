/*
 * Achievements window with one tab per group. Awake builds a pool of entry rows from a template
 * and wires each tab to SetTab. SetTab refreshes the tab badges, the completed count and the rows.
 * Rows are filled in the order claimable, in progress, done, and unused rows are hidden. On enable
 * the window draws from the data already held, then asks the server for fresh achievements and
 * redraws through UpdatePanel when they arrive. The garage scene's GUI update event also triggers
 * UpdatePanel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorriRex.Model.Config;
using TMPro;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.Garage;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Achievements
{
    internal class AchievementsPanel : MonoBehaviour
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
        private AchievementEntry _entryTemplate;

        [SerializeField]
        private UIScrollView _achievesScrollView;

        [SerializeField]
        private UIGrid _entriesGrid;

        [SerializeField]
        private TooltipController _tooltip;

        [SerializeField]
        private UIButton _closeButton;

        /// <summary>
        /// Group shown when the panel first opens; later openings reuse the last selected group.
        /// </summary>
        [SerializeField]
        private AchieveGroup _startSelectedGroup;

        /// <summary>
        /// Pool of row instances, filled in the inspector or grown by InitEntries.
        /// </summary>
        [SerializeField]
        private List<AchievementEntry> _entries;

        private AchieveGroup _selectedGroup;

        /// <summary>
        /// Used only as the initial capacity of a newly created pool.
        /// </summary>
        private static int AchievementsCount
        {
            get
            {
                return AchieveConfig.MaxId;
            }
        }

        private void Awake()
        {
            _selectedGroup = _startSelectedGroup;
            // The pool is sized to AchieveConfig.MaxId rows up front.
            InitEntries(AchieveConfig.MaxId);

            // Each tab is optional. The bool passed to OnChange is ignored; the tab's own group
            // selects the rows.
            if (_allTypesTab)
            {
                _allTypesTab.OnChange = b => SetTab(AchieveGroup.All);
            }

            if (_pvpTab)
            {
                _pvpTab.OnChange = b => SetTab(AchieveGroup.Pvp);
            }

            if (_generalTab)
            {
                _generalTab.OnChange = b => SetTab(AchieveGroup.General);
            }

            if (_developmentTab)
            {
                _developmentTab.OnChange = b => SetTab(AchieveGroup.Development);
            }

            Share.GarageScene.OnUpdateGUI += UpdatePanel;
            GUIUtils.SetOnClickAction(_closeButton, () =>
            {
                GUIUtils.SetActive(false, this);
            }, false);
        }

        private void OnEnable()
        {
            SetTab(_selectedGroup);
            // The request is skipped when the client is inactive or a request is already pending,
            // so reopening the panel does not stack requests. The rows drawn above then stay until
            // new data arrives.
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

            // The bounds restriction is deferred to the frame after the panel is enabled.
            StartCoroutine(RestrictOnEnable());

            _achievesScrollView.ResetPosition();
            StatManager.OnOpenPanel(StatManager.PanelType.AchievementsPanel);
        }

        private void OnDisable()
        {
            StatManager.OnClosePanel(StatManager.PanelType.AchievementsPanel);
        }

        private IEnumerator RestrictOnEnable()
        {
            yield return null;
            _achievesScrollView.RestrictWithinBounds(true);
        }

        /// <summary>
        /// Simulates a press and, a frame later, a release on the scroll view, so its release
        /// handling runs after the rows have changed.
        /// </summary>
        private IEnumerator FixAutoRestrictInBounds()
        {
            yield return null;
            _achievesScrollView.Press(true);

            yield return null;
            _achievesScrollView.Press(false);
        }

        /// <summary>
        /// Selects the tab when its group matches and shows the count of claimable rewards in its
        /// badge; with none, Hide is called instead. Missing tabs are skipped.
        /// </summary>
        private void SetToggle(
            AchieveTabController toggle, AchieveGroup selectedGroup, AchieveGroup toggleGroup)
        {
            if (toggle == null)
            {
                return;
            }

            toggle.SetState(selectedGroup == toggleGroup);

            int availableCount = Share.Client.User.Achieves.CountAvailable(toggleGroup);

            if (availableCount > 0)
            {
                toggle.SetNotification(availableCount.ToString());
            }
            else
            {
                toggle.Hide();
            }
        }

        private void SetTabToggles(AchieveGroup group)
        {
            SetToggle(_allTypesTab, group, AchieveGroup.All);
            SetToggle(_pvpTab, group, AchieveGroup.Pvp);
            SetToggle(_generalTab, group, AchieveGroup.General);
            SetToggle(_developmentTab, group, AchieveGroup.Development);
        }

        /// <summary>
        /// Shows completed over total for the group, for example 4 / 12.
        /// </summary>
        private void SetTabProgress(AchieveGroup group)
        {
            int completedCount = Share.Client.User.Achieves.CountCompleted(group);
            int totalCount = AchieveConfig.Count(group);

            if (_currentTabProgressLabel)
            {
                _currentTabProgressLabel.text = string.Format("{0} / {1}", completedCount, totalCount);
            }
        }

        /// <summary>
        /// Grows the pool to count rows or, when it already has enough, hides the rows past count.
        /// With 10 rows and a count of 25, 15 rows are created.
        /// </summary>
        private void InitEntries(int count)
        {
            if (_entries == null)
            {
                _entries = new List<AchievementEntry>(AchievementsCount);
            }

            if (_entries.Count < count)
            {
                int needEntriesCount = count - _entries.Count;
                for (int i = 0; i < needEntriesCount; i++)
                {
                    var entryObj = Instantiate(_entryTemplate.gameObject);
                    // Setting the parent keeps the world scale, so the local scale is reset to one
                    // to match the grid.
                    entryObj.transform.parent = _entriesGrid.transform;
                    entryObj.transform.localScale = Vector3.one;
                    _entries.Add(entryObj.GetComponent<AchievementEntry>());
                }
            }
            else
            {
                for (int i = 0; i < _entries.Count; ++i)
                {
                    GUIUtils.SetActive(i < count, _entries[i]);
                }
            }

            _entriesGrid.Reposition();
            _achievesScrollView.RestrictWithinBounds(true);
        }

        /// <summary>
        /// id is a shared cursor, so successive calls fill consecutive rows.
        /// </summary>
        private void SetEntries(List<AchieveId> achieves, ref int id)
        {
            for (int i = 0; i < achieves.Count; ++i)
            {
                _entries[id].SetState(achieves[i]);
                GUIUtils.SetActive(true, _entries[id]);
                ++id;
            }
        }

        /// <summary>
        /// Rows are grouped by state in config order. With 2 claimable, 3 in progress and 1 done,
        /// rows 0-1, 2-4 and 5 are used and rows from 6 on are hidden. Prize availability is
        /// checked first, so a claimable achievement never lands among the done ones.
        /// </summary>
        private void SetEntries(AchieveGroup group)
        {
            List<AchieveId> available = new List<AchieveId>();
            List<AchieveId> inProgress = new List<AchieveId>();
            List<AchieveId> done = new List<AchieveId>();

            foreach (var info in AchieveConfig.Enumerate(group))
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

            int entryId = 0;
            SetEntries(available, ref entryId);
            SetEntries(inProgress, ref entryId);
            SetEntries(done, ref entryId);

            for (; entryId < _entries.Count; ++entryId)
            {
                GUIUtils.SetActive(false, _entries[entryId]);
            }

            _achievesScrollView.RestrictWithinBounds(true);
            // StartCoroutine cannot run on an inactive object, so the fix is queued only while the
            // panel is active.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(FixAutoRestrictInBounds());
            }
        }

        private void UpdatePanel()
        {
            SetTab(_selectedGroup);
        }

        /// <summary>
        /// The scroll position resets only when the group changes, so refreshing the same tab keeps
        /// the list where it was.
        /// </summary>
        public void SetTab(AchieveGroup group)
        {
            SetTabToggles(group);
            SetTabProgress(group);
            SetEntries(group);

            if (_selectedGroup != group)
            {
                _selectedGroup = group;
                _achievesScrollView.ResetPosition();
            }
        }
    }
}
