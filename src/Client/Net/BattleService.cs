/*
 * Runs battles for the client. It registers on the session as handler 3 and forwards incoming
 * commands to the current battle handler. The tutorial builds a battle locally from the tutorial
 * map and spawns the player's ship. Tick advances the active battle in fixed steps against
 * wall-clock time. The Pinger measures round trips, which feed LastPing and ServerToLocal. Stop
 * and StopTutorial both clear the battle, the actions and the handler, but only Stop halts the
 * pinger and notifies the listener.
 */
using System;
using Client.Net;
using Common.Net;
using Common.Nexus;
using TorriRex.Model.Battle;
using TorriRex.Model.Battle.RPC;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;

namespace TorriRex.Client.Net
{
    public partial class BattleService : ServiceBase, ICommandHandler
    {
        private readonly ILogger _log;
        private readonly IBattleActions _server;
        private readonly Pinger _pinger;
        /// <summary>
        /// Starts as NullBattleListener.Instance rather than null; the Listener setter also passes
        /// the new value on to the current Battle.
        /// </summary>
        private IBattleListener _listener = NullBattleListener.Instance;

        private IBattleActions _actions;
        private bool _local;
        /// <summary>
        /// MinValue means Tick has not run yet, so the first call anchors the step clock at the
        /// current time.
        /// </summary>
        private DateTime _tickTime = DateTime.MinValue;
        private ICommandHandler _battleHandler;

        internal BattleService(Mediator mediator)
            : base(mediator)
        {
            _log = mediator.LogFactory("Battle");
            _server = new BattleActionsProxy(Session, ObjectId.None);
            // Pings are sent through Mediator.Rooms.Ping via the mediator's queue, and the results
            // arrive through Pong.
            _pinger = new Pinger(mediator.LogFactory, mediator.Enqueue, Mediator.Rooms.Ping);

            // Registers this service for code 3 on the session, which routes commands into
            // ObjectCommand below.
            Session.ListenHandler(3, this);
        }

        void ICommandHandler.ObjectCommand(IReplyWaiter waiter, int code, ByteReader reader)
        {
            // Commands that arrive while no battle handler is set are dropped.
            if (_battleHandler != null)
                _battleHandler.ObjectCommand(waiter, code, reader);
        }

        public ClientBattle Battle { get; private set; }

        public IBattleActions Actions
        {
            get { return _actions; }
            private set
            {
                _log.Info("set actions");
                _actions = value;
            }
        }

        public IBattleListener Listener
        {
            get { return _listener; }
            set
            {
                _listener = value;
                // A battle that is already running gets the new listener at once.
                if (Battle != null)
                    Battle.Listener = _listener;
            }
        }

        public TimeSpan LastPing => _pinger.Last;

        public DateTime ServerToLocal(DateTime input)
        {
            return _pinger.ServerToLocal(input);
        }

        public void StartTutorial(bool bossFight)
        {
            _log.Info("StartTutorial()");
            var map = Mediator.Garage.Config.Maps[GameScene.Tutorial];
            CreateBattle(true, map.BattleInfo);

            var playerData = User.MakePlayerInfo(ShipId.Fisher);
            var battleShip = Battle.CreateBattleShip(playerData);
            Actions = battleShip;

            Battle.AddPlayer(battleShip);
            battleShip.Respawn(true, bossFight ? 3 : 0);
        }

        public void StopTutorial()
        {
            _log.Info("StopTutorial()");
            // Unlike Stop, this leaves the pinger running and does not call the listener's
            // Finished.
            Battle = null;
            Actions = null;
            _battleHandler = null;
        }

        public void Tick()
        {
            var now = DateTime.UtcNow;

            if (_tickTime == DateTime.MinValue)
                _tickTime = now;

            // Fixed-step catch-up: there is one battle tick per TickLen of elapsed time, and any
            // leftover carries over to the next call. For example, with a 50 ms TickLen and
            // _tickTime 120 ms behind now, ticks run at +0, +50 and +100, and _tickTime ends at
            // +150.
            while (_tickTime <= now)
            {
                // The step time advances even with no battle, so a battle started later does not
                // get a burst of catch-up ticks.
                if (Battle != null)
                {
                    Battle.Tick(_local, _tickTime);
                }

                _tickTime += Model.Battle.Battle.TickLen;
            }
        }

        internal void Stop()
        {
            _log.Info("Stop()");
            _pinger.Stop();
            // The listener is read before Battle is cleared so Finished can still be called on it;
            // Battle must therefore be non-null here.
            var listener = Battle.Listener;
            Battle = null;
            Actions = null;
            _battleHandler = null;
            // Finished is called last, after the service state is cleared.
            listener.Finished();
        }

        internal void Pong(int serial, DateTime sent, DateTime serverTime)
        {
            _pinger.Pong(serial, sent, serverTime);
        }
    }
}
