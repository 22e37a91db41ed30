/*
 * Button handler that adds experience to the ship shown in the garage. It takes the ship id from
 * the mobile ship panel or from the upgrade panel, then refreshes both ship views.
 */
using UnityClient.Managers;
using TorriRex.Model.Config;
using UnityClient.Network;
using UnityEngine;
using UnityClient.Network.Users;

namespace UnityClient.test
{
    class DevelopAddExp : MonoBehaviour
    {
        void OnClick()
        {
            var shipId = DevelopManager.IsMobile ? Share.GarageScene.Gui.ShipPanel.ShipId : Share.GarageScene.upgradeShipPanel.ShipId;
            var fit = Share.Client.User.Ships[shipId];
            if (fit == null)
            {
                return;
            }
            DevelopClass.AddExp(shipId);
            Share.GarageScene.UpdateShipsPanel();
            Share.GarageScene.upgradeShipPanel.UpdatePanel();
        }
    }
}
