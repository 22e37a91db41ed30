// Stand-in for the game server's side of one client: the sign-in (packet 0), then every call of the client's
// proxies, read in the order that the proxy writes it and run on the interfaces that the proxies stand for
// (IUser, IGarageRoom, ICombatRoom, IChat, IInformer, IAdmin, IAuthentication; battle calls go to the player's
// BattleShip). The project's *Logger classes write one console line a call, its *EventsLogger one an answer.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using Client.Net;
using Common.Net;
using Common.Net.RPC;
using Common.Nexus;
using Model.Messages;
using TorriRex.Common.Net;
using TorriRex.Common.Net.RPC;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Battle.RPC;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using TorriRex.Model.Users;

namespace GameServerStandIn
{
    /// <summary>
    /// Every packet is handled under the server's shared Sync lock, so room, chat and session lists
    /// change one call at a time. Until sign-in succeeds, only packet 0 is read and all other
    /// packets are dropped. SetUser then pairs each call interface with its Logger inside a Tee
    /// with this session, and pairs each event interface with its Logger and a writer on the
    /// connection. Most user and admin calls end by resending the whole user. Fight only sets a
    /// time, and a later Tick at or past that time joins the first open room or a new one.
    /// </summary>
    internal sealed class Session : IUser, IGarageRoom, ICombatRoom, IChat, IInformer, IAdmin, IAuthentication, IBugReporter
    {
        private const int MaxMessageLength = 200;
        private const int ChatHistory = 30;
        private const int DefaultBots = 3;
        private const int MaxComplaints = 5;
        private static readonly TimeSpan ComplaintTimeout = TimeSpan.FromDays(1);
        private static readonly ConsoleFeed Feed = new ConsoleFeed();

        private readonly GameServer _server;
        private DateTime _fightAt = DateTime.MaxValue;
        private IUser _user;
        private IGarageRoom _garageRoom;
        private ICombatRoom _combatRoom;
        private IChat _chat;
        private IInformer _informer;
        private IAdmin _admin;
        private IAuthentication _authentication;

        public readonly ServerConnection Connection;
        public IUserEvents UserEvents;
        public IRoomEvents RoomEvents;
        public IChatEvents ChatEvents;
        public IInformerEvents InformerEvents;
        public IAuthenticationEvents AuthenticationEvents;
        public AuthData Credentials;
        public User User;
        public Room Room;
        public BattleShip Ship;
        public int ChatRoom = -1;

        public Session(GameServer server, Socket socket)
        {
            _server = server;
            Connection = new ServerConnection(server.LogFactory, socket);
            var processor = new PacketProcessor(server.LogFactory("GameServer"), string.Empty, HandlePacket);
            Connection.Data += processor.Process;
            Connection.Closed += Closed;
            Connection.Start();
        }

        public void Tick(DateTime now)
        {
            if (now < _fightAt) return;
            _fightAt = DateTime.MaxValue;
            var room = _server.Rooms.FirstOrDefault(r => r.Open)
                ?? NewRoom(_server.Maps.Multiplayer[Common.Nexus.Random.Next(_server.Maps.Multiplayer.Length)], DefaultBots);
            Join(room);
        }

        private void HandlePacket(int code, ByteReader reader)
        {
            lock (_server.Sync)
            {
                try
                {
                    if (User == null)
                    {
                        if (code == AuthService.SignInPacket) SignIn(reader);
                        return;
                    }
                    var method = reader.Read7BitEncodedInt();
                    switch (code)
                    {
                        case 1: if (Ship != null) BattleCall(method, reader); break;
                        case 2: GarageRoomCall(method, reader); break;
                        case 3: CombatRoomCall(method, reader); break;
                        case 4: UserCall(method, reader); break;
                        case 5: if (method == 1) _chat.Message(reader.ReadString()); break;
                        case 6: InformerCall(method, reader); break;
                        case 7: AdminCall(method, reader); break;
                        case 8: AuthenticationCall(method, reader); break;
                        default: GameServer.Log("{0}: unknown packet {1}", User, code); break;
                    }
                }
                catch (Exception e)
                {
                    GameServer.Log("{0}: packet {1} failed: {2}", User, code, e);
                }
            }
        }

        /// <summary>Packet 0: [7-bit client version][application][AuthData]; the answer: [7-bit AuthResult][user id].</summary>
        private void SignIn(ByteReader reader)
        {
            var version = reader.Read7BitEncodedInt();
            var application = reader.ReadString();
            var data = AuthDataIo.ReadAuthData(reader);
            const AuthResult result = AuthResult.Success; // any login, an empty one too (the mobile build sends none)
            GameServer.Log("sign-in {0}, client version {1} {2}: {3}", data, version, application, result);
            var writer = PacketUtils.PacketWriter();
            writer.Write7BitEncodedInt((int)result);
            Credentials = data;
            SetUser(_server.Account(data));
            writer.WriteObjectId(User.Id);
            Connection.SendPacket(AuthService.SignInPacket, writer);
        }

        private void SetUser(User user)
        {
            User = user;
            var id = user.Id;
            _user = new UserTee(new UserLogger(Feed, id), this);
            _garageRoom = new GarageRoomTee(new GarageRoomLogger(Feed, id), this);
            _combatRoom = new CombatRoomTee(new CombatRoomLogger(Feed, id), this);
            _chat = new ChatTee(new ChatLogger(Feed, id), this);
            _informer = new InformerTee(new InformerLogger(Feed, id), this);
            _admin = new AdminTee(new AdminLogger(Feed, id), this);
            _authentication = new AuthenticationTee(new AuthenticationLogger(Feed, id), this);
            UserEvents = new UserEventsTee(new UserEventsLogger(Feed, id), new UserEventsWriter(Connection));
            RoomEvents = new RoomEventsTee(new RoomEventsLogger(Feed, id), new RoomEventsWriter(Connection));
            ChatEvents = new ChatEventsTee(new ChatEventsLogger(Feed, id), new ChatEventsWriter(Connection));
            InformerEvents = new InformerEventsTee(new InformerEventsLogger(Feed, id), new InformerEventsWriter(Connection));
            AuthenticationEvents = new AuthenticationEventsTee(new AuthenticationEventsLogger(Feed, id), new AuthenticationEventsWriter(Connection));
        }

        private void Closed()
        {
            lock (_server.Sync)
            {
                GameServer.Log("{0}: connection closed", (object)User ?? Connection.RemoteEndPoint);
                if (Room != null) Room.Leave(this);
                _server.Sessions.Remove(this);
            }
        }

        #region Reading the calls (as the proxies write them)

        private void BattleCall(int method, ByteReader r)
        {
            IBattleActions ship = method == 5 || method == 9 ? (IBattleActions)Ship : new BattleActionsTee(new BattleActionsLogger(Feed, User.Id), Ship);
            switch (method)
            {
                case 1: ship.Shot(BattleEventsIo.ReadShotInfo(r)); break;
                case 2: ship.Hit(BattleEventsIo.ReadHitInfo(r)); break;
                case 3: ship.UseAbility(BattleEventsIo.ReadShotInfo(r)); break;
                case 4: ship.AbilityHit(BattleEventsIo.ReadHitInfo(r)); break;
                case 5: ship.Position(BattleEventsIo.ReadObjectPosition(r)); break;
                case 6: ship.Move((MoveType)(byte)r.Read7BitEncodedInt()); break;
                case 7: ship.Collision(r.ReadObjectId(), r.ReadFloat()); break;
                case 8: ship.ShellExplosion(r.Read7BitEncodedInt(), Vector3NetUtils.ReadVector3Net(r)); break;
                case 9: ship.ConsumeMp(r.ReadFloat(), (BarsChangeReason)r.Read7BitEncodedInt()); break;
                case 10: ship.BotChangeState(r.ReadObjectId(), (TowerState)(byte)r.Read7BitEncodedInt()); break;
                case 11: ship.ChangeWeaponType((WeaponType)r.Read7BitEncodedInt()); break;
            }
        }

        private void GarageRoomCall(int method, ByteReader r)
        {
            switch (method)
            {
                case 1: _garageRoom.JoinByScene((GameScene)(byte)r.Read7BitEncodedInt(), r.Read7BitEncodedInt(), r.Read7BitEncodedInt()); break;
                case 2: _garageRoom.Fight(); break;
                case 3: _garageRoom.CancelFight(); break;
            }
        }

        private void CombatRoomCall(int method, ByteReader r)
        {
            switch (method)
            {
                case 1: _combatRoom.Ready(); break;
                case 2: _combatRoom.Exit(); break;
                case 3: _combatRoom.GameStats(); break;
                case 4: _combatRoom.ForceRespawn(CostUtils.ReadCost(r)); break;
                case 5: ((ICombatRoom)this).Ping(r.Read7BitEncodedInt(), r.ReadDateTime()); break;
            }
        }

        private void UserCall(int method, ByteReader r)
        {
            var user = _user;
            switch (method)
            {
                case 1: user.EnterChat(r.Read7BitEncodedInt()); break;
                case 2: user.Mute(r.ReadObjectId(), r.ReadDateTime()); break;
                case 3: user.SendComplaint(r.Read7BitEncodedInt(), r.ReadObjectId()); break;
                case 4:
                    user.SetupNotification(new NotificationData
                    {
                        Type = (UserCredentialsType)r.Read7BitEncodedInt(),
                        Device = r.ReadString(),
                        Expires = r.ReadDateTime(),
                        Token = r.ReadBytesWithLen(),
                        Lang = r.ReadString(),
                    });
                    break;
                case 5: user.Purchase((UserCredentialsType)r.Read7BitEncodedInt(), r.ReadString()); break;
                case 6: user.RequestAchieves(); break;
                case 7: user.GiveAchieveReward((AchieveId)r.Read7BitEncodedInt()); break;
                case 8: user.Login(r.ReadDateTime()); break;
                case 9: user.BuyRepair((ShipId)r.Read7BitEncodedInt(), r.ReadDateTime(), r.ReadTimeSpan()); break;
                case 10: user.BuyPremium((PremiumOffer)r.Read7BitEncodedInt()); break;
                case 11: user.BuyNewShip((ShipId)r.Read7BitEncodedInt(), r.ReadBool()); break;
                case 12: user.UpgradeAbility((ShipId)r.Read7BitEncodedInt(), (AbilityId)r.Read7BitEncodedInt(), r.ReadBool()); break;
                case 13: user.SaveHotKey((ShipId)r.Read7BitEncodedInt(), r.Read7BitEncodedInt(), r.ReadInt16()); break;
                case 14: user.ChangeNick(r.ReadString()); break;
                case 15: user.ChangeWeaponType((WeaponType)r.Read7BitEncodedInt()); break;
                case 16: user.ChangeCurrentShip((ShipId)r.Read7BitEncodedInt()); break;
                case 17: user.UpgradeShip((ShipParameterType)(byte)r.Read7BitEncodedInt(), (ShipId)r.Read7BitEncodedInt(), r.ReadBool(), r.Read7BitEncodedInt()); break;
                case 18: user.ChangeAbilitiesOrder((ShipId)r.Read7BitEncodedInt(), (AbilityId)r.Read7BitEncodedInt(), (AbilityId)r.Read7BitEncodedInt()); break;
                case 19: user.BuyShipSlot(); break;
                case 20: user.SellShip((ShipId)r.Read7BitEncodedInt()); break;
                case 21: user.ResetClient(r.ReadString()); break;
                case 22: user.CompleteTutorialStage((TutorialState)r.Read7BitEncodedInt()); break;
                case 23: user.GiveReward((RewardReason)r.Read7BitEncodedInt(), r.Read7BitEncodedInt()); break;
                case 24: user.RequestForFriendsInGame(r.ReadInt32SWithLen()); break;
                case 25: user.RewindTutorial(); break;
                case 26: user.GiveDailyBonus(r.Read7BitEncodedInt(), r.Read7BitEncodedInt(), r.Read7BitEncodedInt()); break;
                case 27: user.DetailedTutorialStage(r.Read7BitEncodedInt(), r.ReadUInt8()); break;
                case 28: user.UserErr(r.ReadString(), r.ReadString()); break;
                case 29: user.Fps(r.Read7BitEncodedInt(), r.Read7BitEncodedInt()); break;
            }
        }

        private void InformerCall(int method, ByteReader r)
        {
            if (method == 1) _informer.GetInfo(r.Read7BitEncodedInt(), r.ReadObjectId());
            else if (method == 2) _informer.Profile(r.Read7BitEncodedInt(), r.ReadObjectId());
        }

        private void AdminCall(int method, ByteReader r)
        {
            switch (method)
            {
                case 1: _admin.SetModerationWeight(r.Read7BitEncodedInt()); break;
                case 2: _admin.ForceAddMoney(CostUtils.ReadCost(r)); break;
                case 3: _admin.ForceAddExp((ShipId)r.Read7BitEncodedInt()); break;
                case 4: _admin.ForceAddShip(ShipUtils.ReadShip(r)); break;
                case 5: _admin.RestartTutorial(); break;
                case 6: _admin.ForceBuyAndUpgradeAllShips(); break;
            }
        }

        private void AuthenticationCall(int method, ByteReader r)
        {
            switch (method)
            {
                case 1: _authentication.RequestLink(); break;
                case 2: _authentication.ExtraCredentials(AuthDataIo.ReadAuthData(r)); break;
                case 3: _authentication.Switch(r.ReadObjectId(), r.ReadBytesWithLen(), r.ReadBytesWithLen()); break;
                case 4: _authentication.FindFriends(r.Read7BitEncodedInt(), (UserCredentialsType)r.Read7BitEncodedInt(), r.ReadEnumerable(reader => reader.ReadString())); break;
            }
        }

        #endregion

        #region Answers

        private ByteView Serialized(Action<ByteWriter> write)
        {
            var writer = new ByteWriter(4096, 16 * 1024 * 1024);
            write(writer);
            return new ByteView(writer.MakeData());
        }

        /// <summary>The user as the server holds it, sent whole (every block of the model's UserSerialization).</summary>
        private void Updated()
        {
            UserEvents.UpdateUser(Serialized(w => _server.Serialization.Write(User, w)));
        }

        private void Answer(OperationResult result)
        {
            if (result != OperationResult.Ok) GameServer.Log("{0}: refused: {1}", User, result);
            Updated();
        }

        private Room NewRoom(Map map, int bots)
        {
            var room = new Room(_server, map, bots, User.CurrentShipId);
            _server.Rooms.Add(room);
            return room;
        }

        private void Join(Room room)
        {
            if (Room != null) Room.Leave(this);
            Room = room;
            room.Members.Add(this);
            RoomEvents.JoinRoomReply(new JoinRoomData { Id = room.Id, Scene = room.Scene, EndTime = room.EndTime, CurrentState = CombatState.Loading });
        }

        private void Info(int kind, ObjectId id)
        {
            var user = _server.UserById(id);
            var bot = Room != null ? Room.FindShip(id) : null;
            if (kind != 1 || (user == null && bot == null)) return;
            var info = new UserInfo { Id = id, Nick = user != null ? user.NickName : bot.Info.Nick };
            InformerEvents.Info(kind, id, Serialized(w => InformerEventsIo.WriteUserInfo(w, info)).Data);
        }

        #endregion

        #region IUserBase, IUser

        void IUserBase.EnterChat(int room)
        {
            ChatRoom = room;
            ChatEvents.Options(MaxMessageLength);
            foreach (var message in _server.Chat(room))
                ChatEvents.Message(message);
        }

        void IUserBase.Mute(ObjectId victim, DateTime expires)
        {
            var target = _server.UserById(victim);
            if (target == null || !User.Chat.Moderator)
            {
                GameServer.Log("{0}: refused: not a moderator", User);
                return;
            }
            target.Chat.MuteEnd = expires;
            foreach (var session in _server.Sessions.Where(s => s.User != null && (s.ChatRoom == ChatRoom || s.User == target)))
                session.ChatEvents.Muted(victim, expires, User.Id);
        }

        void IUserBase.SendComplaint(int command, ObjectId victim)
        {
            var result = User.Chat.SendComplaint(command, victim, ComplaintTimeout, MaxComplaints);
            var target = _server.UserById(victim);
            if (result == ComplaintReply.Success && target != null) target.Chat.ReceiveComplaint(User.Id, 1, ComplaintTimeout);
            ChatEvents.ComplaintReply(command, result);
        }

        void IUserBase.SetupNotification(NotificationData data) { }

        void IUserBase.Purchase(UserCredentialsType type, string receipt)
        {
            GameServer.Log("{0}: purchase not paid: no store checks receipts here", User);
        }

        void IUser.RequestAchieves()
        {
            UserEvents.RequestAchievesReply(Serialized(w => User.Achieves.Write(w)));
        }

        void IUser.GiveAchieveReward(AchieveId id)
        {
            if (User.Achieves.IsPrizeAvailable(id)) User.Achieves.TakePrize(User, id);
            else GameServer.Log("{0}: refused: no prize for {1}", User, id);
            Updated();
        }

        void IUser.Login(DateTime localTime)
        {
            User.Journal.Inc(UserJournalCounter.Logins);
            foreach (ConfigItem item in new ConfigItem[] { _server.Goods, _server.Maps })
                UserEvents.ConfigItem(item.Id, Serialized(item.ToBinary));
            UserEvents.LoginReply(localTime, DateTime.UtcNow, Serialized(w => _server.Serialization.Write(User, w)));
        }

        void IUser.BuyRepair(ShipId shipId, DateTime when, TimeSpan serverDelta) { Answer(User.BuyRepair(shipId, when, true)); }
        void IUser.BuyPremium(PremiumOffer offerType) { Answer(User.BuyPremium(offerType, true)); }
        void IUser.BuyNewShip(ShipId shipId, bool buyForGold) { Answer(User.BuyNewShip(shipId, buyForGold, true)); }
        void IUser.UpgradeAbility(ShipId shipId, AbilityId ability, bool buyForGold) { Answer(User.Ships[shipId] == null ? OperationResult.NoShip : User.UpgradeAbility(shipId, ability, buyForGold, true)); }

        void IUser.SaveHotKey(ShipId shipId, int entryId, short key)
        {
            var ship = User.Ships[shipId];
            if (ship != null)
            {
                ship.Abilities.SaveHotKey(entryId, key);
                User.Ships.Modified(shipId);
            }
            Answer(ship == null ? OperationResult.NoShip : OperationResult.Ok);
        }

        void IUser.ChangeNick(string newNick)
        {
            if (!User.ChangeNick(newNick)) GameServer.Log("{0}: refused: nick {1}", User, newNick);
            Updated();
        }

        void IUser.ChangeWeaponType(WeaponType weaponType)
        {
            if (User.ChangeWeaponType(weaponType)) User.Ships.Modified(User.CurrentShipId);
            else GameServer.Log("{0}: refused: weapon {1}", User, weaponType);
            Updated();
        }

        void IUser.ChangeCurrentShip(ShipId shipId) { Answer(User.ChangeCurrentShip(shipId) ? OperationResult.Ok : OperationResult.NoShip); }
        void IUser.UpgradeShip(ShipParameterType parameterType, ShipId shipId, bool buyForGold, int clientMoney) { Answer(User.UpgradeShip(parameterType, shipId, buyForGold, true)); }

        void IUser.ChangeAbilitiesOrder(ShipId shipId, AbilityId abil1, AbilityId abil2)
        {
            var ship = User.Ships[shipId];
            if (ship == null || !ship.Abilities.SwapOrder(abil1, abil2)) GameServer.Log("{0}: refused: order {1}, {2}", User, abil1, abil2);
            else User.Ships.Modified(shipId);
            Updated();
        }

        void IUser.BuyShipSlot() { Answer(User.BuyNewSlot(true)); }
        void IUser.SellShip(ShipId shipId) { Answer(User.Ships.SellShip(User, shipId) ? OperationResult.Ok : OperationResult.NoShip); }

        void IUser.ResetClient(string login)
        {
            var user = _server.AccountBySocialId(login) ?? User;
            user.Reset();
            if (user == User) Updated();
        }

        void IUser.CompleteTutorialStage(TutorialState newState)
        {
            if (!User.UpdateTutorialStage(newState)) GameServer.Log("{0}: refused: tutorial {1} after {2}", User, newState, User.TutorialStage);
            Updated();
        }

        void IUser.GiveReward(RewardReason reason, int param)
        {
            var result = User.GiveReward(reason, param);
            if (result != 0) GameServer.Log("{0}: refused: reward {1} ({2})", User, reason, result);
            Updated();
        }

        void IUser.RequestForFriendsInGame(int[] friendIds)
        {
            var playing = _server.Sessions.Where(s => s.Room != null && s.User != null)
                .Where(s => friendIds.Any(id => id.ToString() == s.Credentials.Id)).ToArray();
            UserEvents.RequestForFriendsInGameReply(playing.Select(s => int.Parse(s.Credentials.Id)).ToArray(),
                playing.Select(s => s.Room.Scene).ToArray(), playing.Select(s => false).ToArray());
        }

        void IUser.RewindTutorial()
        {
            var state = User.TutorialStage.PrevState();
            if (state != User.TutorialStage) User.ForceSetTutorialStage(state);
            Updated();
        }

        void IUser.GiveDailyBonus(int dayNowOnClient, int daysOnClient, int friends)
        {
            var result = User.DailyBonus.ServerGive(User, friends, dayNowOnClient, daysOnClient);
            if (result != 0) GameServer.Log("{0}: refused: daily bonus ({1})", User, result);
            Updated();
        }

        void IUser.DetailedTutorialStage(int stage, byte platform) { }
        void IUser.UserErr(string condition, string stackTrace) { }
        void IUser.Fps(int averageFps, int platform) { }

        #endregion

        #region IGarageRoom, ICombatRoom

        void IGarageRoom.JoinByScene(GameScene scene, int bots, int baseRating)
        {
            _fightAt = DateTime.MaxValue;
            var maps = _server.Maps.Multiplayer;
            var map = scene.IsGameScene() ? _server.Maps[scene] : maps[Common.Nexus.Random.Next(maps.Length)];
            Join(NewRoom(map, Math.Min(bots, map.MaxPlayers - 1)));
        }

        void IGarageRoom.Fight()
        {
            if (Room != null) return;
            _fightAt = DateTime.UtcNow + _server.FightWait;
            RoomEvents.RoomProgress(1, _server.FightWait);
        }

        void IGarageRoom.CancelFight()
        {
            if (_fightAt == DateTime.MaxValue) return;
            _fightAt = DateTime.MaxValue;
            RoomEvents.FightCancelled();
        }

        void ICombatRoom.Ready()
        {
            if (Room == null) return;
            Room.Ready(this);
        }

        void ICombatRoom.Exit()
        {
            if (Room != null) Room.Leave(this);
        }

        void ICombatRoom.GameStats()
        {
            if (Room == null) return;
            // the window is asked for once the statistics are final (the summary): during the battle the client's GUI
            // closes the panel each frame unless a key or its button holds it, and each opening asks again
            RoomEvents.GameStats(Room.Statistics(Room.Places(), Room.StateEndTime), Room.Finished);
        }

        void ICombatRoom.ForceRespawn(Cost cost)
        {
            if (Ship == null || Ship.Alive) return;
            if (User.Wallet.PayCost(Ship.ForceRespawnCost, MoneyOperation.Respawn, (int)Ship.Ship.Id)) Ship.Respawn(true);
            else GameServer.Log("{0}: refused: {1}", User, OperationResult.NoMoney);
        }

        void ICombatRoom.Ping(int serial, DateTime sent)
        {
            new RoomEventsWriter(Connection).Pong(serial, sent, DateTime.UtcNow);
        }

        #endregion

        #region IChat, IInformer

        void IChat.Message(string text)
        {
            if (User.Chat.MuteEnd > DateTime.UtcNow)
            {
                ChatEvents.Muted(User.Id, User.Chat.MuteEnd, ObjectId.None);
                return;
            }
            if (text.Length > MaxMessageLength) text = text.Substring(0, MaxMessageLength);
            var data = Serialized(w => w.WriteMessageHeader((int)MessageType.ChatMessage, User.Id, text)).Data;
            var message = _server.AddMessage(ChatRoom, data, ChatHistory);
            foreach (var session in _server.Sessions.Where(s => s.User != null && s.ChatRoom == ChatRoom))
                session.ChatEvents.Message(message);
        }

        void IInformer.GetInfo(int kind, ObjectId id) { Info(kind, id); }
        void IInformer.Profile(int kind, ObjectId id) { Info(kind, id); }

        #endregion

        #region IAdmin

        void IAdmin.SetModerationWeight(int value)
        {
            User.Chat.ModerationWeight = value;
            Updated();
        }

        void IAdmin.ForceAddMoney(Cost cost)
        {
            User.Wallet.AddMoney(cost);
            Updated();
        }

        void IAdmin.ForceAddExp(ShipId shipId)
        {
            var ship = User.Ships[shipId];
            if (ship != null)
            {
                ship.ForceAddExp();
                User.Ships.Modified(shipId);
            }
            Answer(ship == null ? OperationResult.NoShip : OperationResult.Ok);
        }

        void IAdmin.ForceAddShip(Ship ship)
        {
            User.Ships.ForceAdd(ship);
            Updated();
        }

        void IAdmin.RestartTutorial()
        {
            User.ForceSetTutorialStage(TutorialState.Welcome);
            Updated();
        }

        void IAdmin.ForceBuyAndUpgradeAllShips()
        {
            User.Ships.ForceBuyAndUpgradeAll();
            Updated();
        }

        #endregion

        #region IAuthentication

        void IAuthentication.RequestLink()
        {
            var code = new byte[4];
            new System.Random().NextBytes(code);
            _server.LinkCodes[Convert.ToBase64String(code)] = User.Id.Value;
            AuthenticationEvents.LinkCode(code, DateTime.UtcNow + TimeSpan.FromMinutes(10));
        }

        void IAuthentication.ExtraCredentials(AuthData data)
        {
            var other = _server.Account(data.Type, data.Id);
            if (other == null) _server.Bind(data, User);
            AuthenticationEvents.OtherIds(other == null || other == User ? new ObjectId[0] : new[] { other.Id });
        }

        void IAuthentication.Switch(ObjectId id, byte[] deviceId, byte[] link)
        {
            long owner;
            var target = _server.UserById(id);
            if (link == null || target == null || !_server.LinkCodes.TryGetValue(Convert.ToBase64String(link), out owner) || owner != id.Value)
            {
                AuthenticationEvents.SwitchFailed(id);
                return;
            }
            _server.LinkCodes.Remove(Convert.ToBase64String(link));
            _server.Bind(Credentials, target);
            SetUser(target);
            AuthenticationEvents.Switched(id, link);
        }

        void IAuthentication.FindFriends(int command, UserCredentialsType type, IEnumerable<string> ids)
        {
            var friends = ids.Select(id => new KeyValuePair<string, User>(id, _server.Account(type, id))).Where(pair => pair.Value != null)
                .Select(pair => new KeyValuePair<string, ObjectId>(pair.Key, pair.Value.Id)).ToList();
            AuthenticationEvents.Friends(command, friends);
        }

        #endregion

        void IBugReporter.Report(string message)
        {
            GameServer.Log("{0}: bug report: {1}", User, message);
            var writer = PacketUtils.PacketWriter();
            writer.WriteString(message);
            Connection.SendPacket(TorriRex.Model.Net.PacketType.BugReport, writer);
        }
    }

    /// <summary>The feed of the project's *Logger classes: each line goes to the console (long data cut short).</summary>
    internal sealed class ConsoleFeed : Collection<string>
    {
        private const int MaxLine = 240;

        protected override void InsertItem(int index, string item)
        {
            GameServer.Log("{0}", item.Length > MaxLine ? item.Substring(0, MaxLine) + "...}" : item);
        }
    }
}
