/*
 * Ship geometry whose Awake does nothing, so the ship stays unbuilt until InitShip stores the id
 * and builds it.
 */
using TorriRex.Model.Config;

namespace UnityClient.PlayerScripts
{
    public class AnotherPlayerShipGeometry : CurrentPlayerShipGeometry
    {
        protected override void Awake() {}

        public void InitShip(ShipId shipId)
        {
            ShipId = shipId;
            Init(shipId);
        }
    }
}
