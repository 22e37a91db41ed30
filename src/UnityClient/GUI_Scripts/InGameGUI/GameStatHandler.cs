/*
 * Drives the in-battle statistics panel: a ranked player list, the deathmatch time-left readout,
 * the respawn countdown while the local player is dead in deathmatch, and the current ping.
 * SetPlayersStat copies and sorts incoming stats and redraws the rows. Update refreshes the timers
 * and the ping every frame, and toggles the respawn labels only when the dead state changes.
 * Enabling the panel asks the server for fresh stats.
 */
namespace UnityClient.GUI_Scripts.InGameGUI
{
    using System.Collections.Generic;

    using Controllers;

    using Unity.Localization;

    using Managers;

    using TorriRex.Model.Battle;

    using TMPro;

    using UnityEngine;
    using System;

    public class GameStatHandler : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private List<Respawn_Player_Element_Script> _entries;
        [SerializeField]
        private TextMeshPro _timeLeftValueLabel;
        [SerializeField]
        private TextMeshPro _timeToRespawnDescrLabel;
        [SerializeField]
        private TextMeshPro _timeToRespawnLabel;
        [SerializeField]
        private UIButton _leaveButton;
        [SerializeField]
        private DonateRespButton _respButton;

        public Color anotherPlayerStatColor;

        public Color currentPlayerStatColor;

        [SerializeField]
        private TextMeshPro _pingValueLabel;

        /// <summary>
        /// The dead state last applied to the respawn labels, so their visibility changes only on
        /// transitions.
        /// </summary>
        private bool _wasDead;

        private readonly List<BattleStatsShort> _stats = new List<BattleStatsShort>();
        private string timeLeftTemplateText = string.Empty;
        private string timeForNextBattleText = string.Empty;

        #endregion

        #region Methods

        private void Start()
        {
            GUIUtils.SetActive(true, _leaveButton);

            timeLeftTemplateText = "InGame.TimeLeft".Lang();
            timeForNextBattleText = "Entries.TimeForNextBattle".Lang();

            RenderStats();

            var deathmatchDead = Share.CurrentState == GameState.Deathmatch && Share.CurrentBattle != null && Share.CurrentBattle.Me != null && !Share.CurrentBattle.Me.Alive;
            // Seeded with the opposite of the current state, so the Update call just below sees a
            // change and sets the respawn labels' visibility.
            _wasDead = !deathmatchDead;

            Update();
        }

        private void Update()
        {
            var deathmatchDead = Share.CurrentState == GameState.Deathmatch && Share.CurrentBattle != null && Share.CurrentBattle.Me != null && !Share.CurrentBattle.Me.Alive;
            if (_wasDead != deathmatchDead)
            {
                GUIUtils.SetActive(deathmatchDead, _timeToRespawnDescrLabel, _timeToRespawnLabel);
                // The donation respawn button is hidden on every transition, both when the player
                // dies and when the player respawns.
                GUIUtils.SetActive(false, _respButton);
                _wasDead = deathmatchDead;
            }
            
            _timeLeftValueLabel.text = GetTimeLeftLabelText();
            if (deathmatchDead)
            {
                _timeToRespawnLabel.text = TimeToRespawnText();
            }

            _pingValueLabel.text = Share.Client.Battle.LastPing.Milliseconds.ToString();
        }

        private void OnEnable()
        {
            CursorManager.Instance.CheckCursorState();

            // Stats are requested only inside a battle.
            if (Share.CurrentBattle != null)
            {
                Share.Client.Rooms.RequestStats();
            }
        }

        private void OnDisable()
        {
            CursorManager.Instance.CheckCursorState();
        }

        private string GetTimeLeftLabelText()
        {
            if (!Share.IsDeathmatch())
            {
                return string.Empty;
            }

            // Remaining time until the room's game time. In the EndDeathmatch state the same
            // countdown is labelled as the time until the next battle.
            var timeLeft = Share.Client.Rooms.TimeForGame - DateTime.UtcNow;

            return Share.CurrentState == GameState.EndDeathmatch ? timeForNextBattleText + timeLeft.ToUiStringMinSec() :
                timeLeftTemplateText + timeLeft.ToUiStringMinSec();
        }

        private void RenderStats()
        {
            if (_entries == null)
            {
                return;
            }

            // Fills as many rows as both lists allow; for example, 8 rows and 5 stats show rows 0
            // to 4 and hide rows 5 to 7.
            var max = Mathf.Min(_entries.Count, _stats.Count);
            for (var index = 0; index < max; index++)
            {
                GUIUtils.SetActive(true, _entries[index]);
                var stat = _stats[index];
                // The local user's row gets currentPlayerStatColor, and every other row gets
                // anotherPlayerStatColor.
                var isCurrentPlayer = stat.Id == Share.Client.Auth.User;

                _entries[index].SetEntry(stat, isCurrentPlayer ? currentPlayerStatColor : anotherPlayerStatColor);
            }

            for (var i = max; i < _entries.Count; i++)
            {
                GUIUtils.SetActive(false, _entries[i]);
            }
            
            _timeLeftValueLabel.text = GetTimeLeftLabelText();
        }

        public void SetPlayersStat(List<BattleStatsShort> stats)
        {
            _stats.Clear();
            _stats.AddRange(stats);

            // Sorting by place puts the rows in ranking order before they are drawn.
            _stats.Sort(BattleStatsUtils.PlaceComparer);

            RenderStats();
        }

        /// <summary>
        /// Returns the respawn delay in whole seconds. It returns an empty string when there is no
        /// battle, or when the delay is negative or rounds to 0.
        /// </summary>
        public static string TimeToRespawnText()
        {
            if (Share.CurrentBattle == null)
            {
                return string.Empty;
            }

            var respawnDelay = Share.CurrentBattle.RespawnDelay;

            if (respawnDelay.Ticks < 0)
            {
                return string.Empty;
            }

            // Math.Round rounds halves to even, so 2.6 seconds shows "3", 2.5 shows "2", and 0.4
            // gives an empty string.
            var seconds = (int)Math.Round(respawnDelay.TotalSeconds);

            return seconds <= 0 ? string.Empty : seconds.ToString();
        }
        #endregion
    }
}
