/*
 * Clicking builds a Reward for the current ship with fixed amounts (100 money, 50 premium money,
 * 200 exp, 80 premium exp, 300 stars, 100 premium stars) and passes it to the garage scene's
 * ShowReward.
 */
using TorriRex.Model.Config;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    class GetRewardButton : MonoBehaviour
    {
        private void OnClick()
        {
            Reward reward = new Reward(
                Share.Client.User.CurrentShipId,
                money: 100,
                premMoney: 50,
                exp: 200,
                premExp: 80,
                stars: 300,
                premStars: 100);
            Share.GarageScene.ShowReward(reward);
        }
    }
}
