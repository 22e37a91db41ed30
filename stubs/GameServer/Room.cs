// Stand-in for the game server's battle room: the project's own battle model (TorriRex.Model.Battle.Battle with
// a BattleShip per player) runs the battle, the players' calls go to their ships (IBattleActions) and the model's
// listener calls go to every player of the room as battle events. Not the real server's simulation: bots are
// plain ships that drive towards the nearest player and fire at it; the room ends after its length with the
// model's statistics and rewards.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Geometry;
using Common.Net;
using Common.Nexus;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace GameServerStandIn
{
    internal sealed class Room : Battle, IDataSender, IBugReporter
    {
        private const float BotRange = 50;
        private const float BotKeepDistance = 20;
        private const float BotSpeed = 8;

        private readonly GameServer _server;
        private readonly Map _map;
        private readonly Dictionary<BattleShip, DateTime> _bots = new Dictionary<BattleShip, DateTime>();
        private DateTime _closeTime = DateTime.MaxValue;
        private int _shotSerial;

        public readonly ObjectId Id;
        public readonly DateTime EndTime;
        public readonly List<Session> Members = new List<Session>();

        public Room(GameServer server, Map map, int bots, ShipId like)
            : base(server.LogFactory, map.BattleInfo)
        {
            _server = server;
            _map = map;
            Id = server.NewRoomId();
            EndTime = DateTime.UtcNow + server.BattleLength;
            Listener = new BattleEventsWriter(this);
            for (var i = 1; i <= bots; ++i)
            {
                var template = ShipConfig.RandomShip(ShipConfig.Tier(like)) ?? ShipConfig.Get(ShipId.Fisher);
                var bot = new BattleShip(this, new PlayerInfo { Id = GenerateBotId(), Nick = "Bot " + i, Ship = new Ship(template.Id) }, this);
                _bots[bot] = DateTime.MinValue;
                Spawn(bot, DateTime.UtcNow);
                AddPlayer(bot);
            }
            GameServer.Log("room {0}: {1} with {2} bots until {3:T}", Id, map.Scene, bots, EndTime);
        }

        public bool Open { get { return !Finished && Users.Count() < _map.MaxPlayers; } }

        /// <summary>The battle is over: the room shows its summary until it closes.</summary>
        public bool Finished { get { return _closeTime != DateTime.MaxValue; } }

        /// <summary>When the room's present state ends: the battle, then its summary.</summary>
        public DateTime StateEndTime { get { return _closeTime == DateTime.MaxValue ? EndTime : _closeTime; } }

        /// <summary>A player's scene is loaded: it gets what the battle holds, then its ship is respawned.</summary>
        public void Ready(Session session)
        {
            if (session.Ship != null || _closeTime != DateTime.MaxValue) return;
            IBattleEvents events = new BattleEventsWriter(session.Connection);
            foreach (var obj in Objects.Where(obj => obj.Alive))
            {
                var ship = obj as BattleShip;
                if (ship != null) events.PlayerState(ship.Info, ship.MakeState());
                else events.BotState(((BattleMob)obj).Info, obj.MakeState());
            }
            events.InitialState(Bonuses.MakeUnavailable());
            session.RoomEvents.StartNewDeathmatchGame(EndTime);

            session.User.Journal.Inc(UserJournalCounter.BattlesStarted);
            session.Ship = new BattleShip(this, session.User.MakePlayerInfo(session.User.CurrentShipId), session);
            session.Ship.Respawn(false);
            AddPlayer(session.Ship);
        }

        public void Leave(Session session)
        {
            Members.Remove(session);
            if (session.Ship != null && _closeTime == DateTime.MaxValue) Remove(session.Ship.Id);
            session.Ship = null;
            session.Room = null;
            if (Members.Count == 0) Close();
        }

        public GameStatistic Statistics(List<BattleShip> places, DateTime end)
        {
            return new GameStatistic
            {
                PlayersStat = places.Select((ship, i) => ship.Stats.MakeShort(ship.Info.Nick, i + 1)).ToArray(),
                StateEndTime = end,
            };
        }

        public List<BattleShip> Places()
        {
            var places = Users.ToList();
            places.Sort((a, b) => BattleStatsUtils.PlaceComparer(a.Stats, b.Stats));
            return places;
        }

        public void Tick(DateTime now)
        {
            if (_closeTime != DateTime.MaxValue)
            {
                if (now >= _closeTime) Close();
                return;
            }
            if (now >= EndTime)
            {
                Finish(now);
                return;
            }
            foreach (var bot in _bots.Keys.ToArray())
                BotTick(bot, now);
            Tick(true, now);
        }

        /// <summary>The end: every player gets the summary and the model's reward for its place; the ship's repair time follows its deaths.</summary>
        private void Finish(DateTime now)
        {
            var places = Places();
            var statistics = Statistics(places, now + _server.SummaryLength);
            _closeTime = statistics.StateEndTime;
            foreach (var member in Members.Where(member => member.Ship != null))
            {
                var ship = member.Ship;
                var reward = ship.Stats.MakeReward(places.IndexOf(ship) + 1);
                var user = member.User;
                user.GiveReward(reward);
                user.Journal.Inc(UserJournalCounter.BattlesFinished);
                var userShip = user.Ships[ship.Ship.Id];
                if (userShip != null)
                {
                    userShip.SetBreaking(ship.Stats.GetRepairTime());
                    user.Ships.Modified(userShip.Id);
                }
                member.RoomEvents.Summary(statistics);
                if (userShip != null) member.RoomEvents.SetBreaking(user.Id, userShip.Id, userShip.RepairTime);
                member.UserEvents.AfterBattleReward(reward);
                member.Ship = null;
            }
            GameServer.Log("room {0}: finished", Id);
        }

        /// <summary>The room closes: the players still in it are removed (the client goes back to its garage).</summary>
        private void Close()
        {
            _closeTime = DateTime.MinValue;
            foreach (var member in Members.ToArray())
            {
                member.Ship = null;
                member.Room = null;
                member.RoomEvents.Removed();
            }
            Members.Clear();
            _server.Rooms.Remove(this);
            GameServer.Log("room {0}: closed", Id);
        }

        private void Spawn(BattleShip bot, DateTime now)
        {
            var where = Common.Nexus.Random.Next(_map.SpawnPoints.Length);
            var point = _map.SpawnPoints[where];
            bot.Respawned(where, bot.MaxHp, bot.MaxMp, 0.5f, 0.5f);
            ((IBattleActions)bot).Position(new ObjectPosition(bot.Id, point.Position, point.Rotation, point.Rotation, now));
        }

        /// <summary>A bot drives towards the nearest living player, keeps some distance and fires when in range.</summary>
        private void BotTick(BattleShip bot, DateTime now)
        {
            if (!bot.Alive)
            {
                if (now >= bot.RespawnTime) Spawn(bot, now);
                return;
            }
            var target = Members.Select(member => member.Ship).Where(ship => ship != null && ship.Alive)
                .OrderBy(ship => Vector3Net.Distance(ship.Pos.Position, bot.Pos.Position)).FirstOrDefault();
            if (target == null) return;

            var delta = target.Pos.Position - bot.Pos.Position;
            delta.Y = 0;
            var distance = delta.Length;
            if (distance < 0.01f) return;
            var direction = delta / distance;
            var rotation = QuaternionNet.LookRotation(direction, new Vector3Net(0, 1, 0));
            var position = bot.Pos.Position;
            if (distance > BotKeepDistance)
                position = position + direction * Math.Min(BotSpeed * TickSeconds, distance - BotKeepDistance);
            IBattleActions actions = bot;
            actions.Position(new ObjectPosition(bot.Id, position, rotation, rotation, now));

            var weapon = bot.Ship.WeaponType;
            if (distance <= BotRange && now >= _bots[bot] && bot.CanShot(weapon, now))
            {
                var cooldown = WeaponConfig.Get(weapon).Cooldown;
                _bots[bot] = now + (cooldown > TimeSpan.FromSeconds(1) ? cooldown : TimeSpan.FromSeconds(1));
                actions.Shot(new ShotInfo
                {
                    ActorId = bot.Id,
                    WeaponType = weapon,
                    GunRotation = rotation,
                    Target = target.Id,
                    Id = ++_shotSerial,
                    Time = now,
                    Hits = new[] { new HitInfo { Victim = target.Id, Distance = distance } },
                });
            }
        }

        #region IDataSender: the battle's events go to each player whose ship is in the battle

        public void SendData(byte[] data, int offset, int count)
        {
            foreach (var member in Members)
            {
                if (member.Ship != null) member.Connection.SendData(data, offset, count);
            }
        }

        #endregion

        void IBugReporter.Report(string message)
        {
            GameServer.Log("room {0}: bug report: {1}", Id, message);
        }
    }
}
