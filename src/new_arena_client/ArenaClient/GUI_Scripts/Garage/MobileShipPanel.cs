/*
 * A mobile ship panel that adds nothing to ShipPanelBase; all behaviour comes from the base class.
 */
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Game;
using TorriRex.Model.Message.ClientGateway;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    class MobileShipPanel : ShipPanelBase
    {

    }
}
