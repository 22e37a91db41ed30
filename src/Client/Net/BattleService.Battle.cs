using Client.Net;
using TorriRex.Model.Battle.RPC;
using TorriRex.Model.Config;

namespace TorriRex.Client.Net
{
    public partial class BattleService
    {
        /// <summary>
        /// Makes the battle the client shows. A local one (the tutorial) runs on the client alone; a
        /// network one takes the server's battle events (packet 3) and sends the own ship's actions to
        /// the server with local times turned into server times, while the pinger keeps the clocks' offset.
        /// </summary>
        internal void CreateBattle(bool local, BattleInfo info)
        {
            _log.Info("CreateBattle({0})", local);
            _local = local;
            _tickTime = System.DateTime.MinValue;
            Battle = new ClientBattle(Mediator, info, _pinger);
            Battle.Listener = _listener;
            if (local)
            {
                _pinger.Stop();
                _battleHandler = null;
                Actions = null;
            }
            else
            {
                _battleHandler = new BattleEventsHandler(Battle, _log);
                Actions = new ClientBattleActions(Battle, _server, time => ServerDeltaProviderUtils.LocalToServer(_pinger, time));
                _pinger.Start(false);
            }
        }
    }
}
