using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace UnityClient.Network
{
    /// <summary>Developer buttons (DevelopAddMoney, DevelopAddExp): admin commands through the client's AdminService.</summary>
    internal static class DevelopClass
    {
        /// <summary>How much money one press of the developer button adds.</summary>
        private const int MoneyStep = 10000;

        public static void AddMoney()
        {
            Share.Client.Admin.ForceAddMoney(Currency.Money, MoneyStep);
            if (Share.GarageScene)
                Share.GarageScene.UpdateGUI();
        }

        public static void AddExp(ShipId shipId)
        {
            Share.Client.Admin.ForceAddExp(shipId);
        }
    }
}
