/*
 * Sends admin commands to the server through an AdminProxy on the session, and for most of them
 * also applies the same change to the local User state. SetModerationWeight is the only one that
 * calls just the server. The order of the local and remote steps differs between methods: money,
 * ships, bulk upgrades and the tutorial reset change locally first, while experience is sent to
 * the server before the local ship is updated.
 */
using Common.Nexus;
using TorriRex.Common.Net;
using TorriRex.Common.Net.RPC;
using TorriRex.Model;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Client.Net
{
    public class AdminService : ServiceBase
    {
        private readonly ILogger _log;
        private readonly IAdmin _server;

        internal AdminService(Mediator mediator)
            : base(mediator)
        {
            _log = LogMaker.GetCurrentClassLogger(mediator.LogFactory);
            _server = new AdminProxy(Session, ObjectId.None);
        }

        // Administration

        public void SetModerationWeight(int value)
        {
            _log.Debug("SetModerationWeight");
            _server.SetModerationWeight(value);
        }

        public void ForceAddMoney(Currency currency, int value)
        {
            _log.Debug("SendAddMoney");
            User.Wallet.AddMoney(currency, value);
            _server.ForceAddMoney(new Cost(currency, value));
        }

        public void ForceAddExp(ShipId shipId)
        {
            _log.Debug("AddExp");
            _server.ForceAddExp(shipId);
            // Runs after the server call, against the locally held ship with this id.
            User.Ships[shipId].ForceAddExp();
        }

        public void ForceAddShip(ShipId shipId)
        {
            _log.Debug("AddShip");
            // The same Ship instance is added to the local collection and then passed to the
            // server.
            var ship = new Ship(shipId);
            User.Ships.ForceAdd(ship);
            _server.ForceAddShip(ship);
        }

        public void ForceBuyAndUpgradeAllShips()
        {
            _log.Debug("BuyAndUpgradeAllShips");
            User.Ships.ForceBuyAndUpgradeAll();
            _server.ForceBuyAndUpgradeAllShips();
        }

        public void RestartTutorial()
        {
            _log.Debug("RestartTutorial");
            User.ForceSetTutorialStage(TutorialState.Welcome, false);
            _server.RestartTutorial();
        }
    }
}
