/*
 * Drives a matchmaking wait screen. While the panel is enabled, a coroutine rewrites the title
 * every _titleAnimationDelay seconds with a cycling dot suffix, using the waiting text or, after
 * Cancel, the canceling text. Each frame the panel hides itself once Share.Client.Active is false.
 * UpdateLabels takes the found-player count and the estimated time; OnEnable passes 0 and
 * TimeSpan.MinValue so the time label starts hidden.
 */
using UnityEngine;
using Unity.Localization;
using System.Collections;
using System;
using TorriRex.Model.Types;
using TorriRex.Model;
using TorriRex.Model.Config;
using UnityClient.Managers;
using TMPro;
namespace UnityClient.GUI_Scripts.Garage
{
    public class AwaitingGamePanel : MonoBehaviour
    {

        [SerializeField]
        private TextMeshPro _title;
      
        [SerializeField]
        private TextMeshPro _foundLabel;
        
        [SerializeField]
        private TextMeshPro _timeLabel;
        
        [SerializeField]
        private float _titleAnimationDelay = 1f;

        /// <summary>
        /// Chooses which title text the animation shows. Cancel clears it, and OnEnable sets it
        /// back to true for the next wait.
        /// </summary>
        private bool _awaitGame = true;

        private void OnEnable()
        {
            StartCoroutine(AnimateTitleRoutine(_titleAnimationDelay));
            _awaitGame = true;
            UpdateLabels(0, TimeSpan.MinValue);
        }

        void Update()
        {
            // The panel closes itself as soon as the client goes inactive, so no explicit close
            // call is needed when the connection ends.
            if(!Share.Client.Active)
            {
                GUIUtils.SetActive(false, this);
            }

        }

        void OnDisable()
        {
            // Ends the title animation; OnEnable starts a fresh one on the next show.
            StopAllCoroutines();
        }

        private IEnumerator AnimateTitleRoutine(float delay)
        {
            string dots = string.Empty;
            int dotsCount = 0;
            while(true)
            {
                _title.text = _awaitGame ? LangUtils.Lang("AwaitingGamePanel.Title", dots) 
                                        : LangUtils.Lang("AwaitingGamePanel.Canceling", dots);
                yield return new WaitForSeconds(delay);

                // The suffix cycles "", ".", "..", "..." and then back to "" on the fourth step,
                // advancing one step per delay.
                if(++dotsCount > 3)
                {
                    dotsCount = 0;
                    dots = string.Empty;
                }
                else
                {
                    dots += ".";
                }
            }
        }

        public void Cancel()
        {
            Share.Client.Rooms.CancelFight();
            _awaitGame = false;

            StatManager.OnCancelWaitingFight();
        }

        public void UpdateLabels(int foundPlayers, TimeSpan time)
        {
            // Picks a plural form: 1 uses Found1Players, 2 to 4 use Found2_4Players, and any other
            // count, including 0 and 5 or more, uses FoundXPlayers. The count is passed as the
            // format argument.
            string foundKey = foundPlayers == 1
                ? "AwaitingGamePanel.Found1Players"
                : (foundPlayers >= 2 && foundPlayers <= 4)
                    ? "AwaitingGamePanel.Found2_4Players"
                    : "AwaitingGamePanel.FoundXPlayers";

            _foundLabel.text = LangUtils.Lang(foundKey, foundPlayers);

            // TimeSpan.MinValue means no estimate, so the time label is hidden instead of being
            // formatted.
            if(time == TimeSpan.MinValue)
            {
                GUIUtils.SetActive(false, _timeLabel);
            }
            else
            {
                GUIUtils.SetActive(true, _timeLabel);
                _timeLabel.text = LangUtils.Lang("AwaitingGamePanel.EstimatingTime", time.ToUiStringMinSec());
            }

        }
    }
}
