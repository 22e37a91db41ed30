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
                type1: 100,
                additionalType1: 50,
                type2: 200,
                additionalType2: 80,
                type3: 300,
                additionalType3: 100);
            Share.GarageScene.ShowReward(reward);
        }
    }
}
