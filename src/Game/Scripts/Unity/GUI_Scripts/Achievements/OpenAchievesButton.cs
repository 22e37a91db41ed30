/*
 * Shows a badge with the number of claimable achievement rewards on a button, refreshed on Start
 * and whenever the garage reports an achievement level change.
 */
using TorriRex.Model.Config;
using TMPro;
using UnityClient.Configs;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Achievements
{
    internal class OpenAchievsButton : MonoBehaviour
    {
        [SerializeField]
        private UISprite _notificationSubstrate;

        [SerializeField]
        private TextMeshPro _notificationLabel;

        /// <summary>
        /// Looks up the UIButton on this object at each access.
        /// </summary>
        public UIButton Button
        {
            get
            {
                return GetComponent<UIButton>();
            }
        }

        private void Start()
        {
            UpdateButton();
            Share.Client.Garage.OnAchieveLevel += OnAchieveLevel;
        }

        private void OnDestroy()
        {
            // Unsubscribes so the garage event no longer calls into a destroyed button.
            Share.Client.Garage.OnAchieveLevel -= OnAchieveLevel;
        }

        private void OnAchieveLevel(AchieveId id, int lvl)
        {
            UpdateButton();
        }

        internal void UpdateButton()
        {
            int count = Share.Client.User.Achieves.Available;
            // The badge and count are hidden together when nothing is claimable.
            if (count > 0)
            {
                GUIUtils.SetActive(true, _notificationSubstrate, _notificationLabel);
                _notificationLabel.text = count.ToString();
            }
            else
            {
                GUIUtils.SetActive(false, _notificationLabel, _notificationSubstrate);
            }
        }
    }
}
