using TorriRex.Model.Config;
using Unity.Localization;
using UnityClient.Social;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    /// <summary>Offers the daily bonus in the garage: shows which day in a row it is; its button gives the bonus
    /// (more for friends in the game when a social network is ready) and shows the reward.</summary>
    public class DailyBonusPanel : MonoBehaviour
    {
        [SerializeField]
        private UILabel _dayLabel;
        [SerializeField]
        private UIButton _takeButton;

        void Awake()
        {
            GUIUtils.SetOnClickAction(_takeButton, Take);
        }

        void OnEnable()
        {
            _dayLabel.text = LangUtils.Lang("Entries.DailyBonusDay", Share.Client.User.DailyBonus.DaysReceived() + 1);
        }

        void Take()
        {
            if (Share.Socnet != null && Share.Socnet.Ready)
                Share.Socnet.GetFriendsInApp(friends => Give(friends != null ? friends.Length : 0));
            else
                Give(0);
        }

        void Give(int friends)
        {
            var user = Share.Client.User;
            Reward reward = user.DailyBonus.NextReward(user);
            reward.ShipId = user.CurrentShipId; // the reward panel shows a reward on a ship
            Share.Client.Garage.GiveDailyBonus(friends);
            GUIUtils.SetActive(false, gameObject);
            if (Share.GarageScene)
                Share.GarageScene.ShowReward(reward);
        }
    }
}
