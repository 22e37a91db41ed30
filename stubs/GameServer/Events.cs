// Stand-in for the game server's event senders: each writes one event as a packet [size][interface code]
// [7-bit method][arguments], the arguments in the order that the client's *EventsHandler reads them,
// with the project's own writers (BattleActionsIo, PlayerInfoIo, ConfigIo, CostUtils, PaymentIo, StoredMessageIo...).
using System;
using System.Collections.Generic;
using Common.Geometry;
using Common.Net;
using Common.Net.RPC;
using Common.Nexus;
using Model.Messages;
using TorriRex.Common.Net;
using TorriRex.Common.Net.RPC;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Battle.RPC;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using TorriRex.Model.Users;
using Bonus = TorriRex.Model.Config.Bonus;

namespace GameServerStandIn
{
    internal abstract class EventsWriter
    {
        private readonly IDataSender _to;
        private readonly int _code;

        protected EventsWriter(IDataSender to, int code)
        {
            _to = to;
            _code = code;
        }

        protected void Send(int method, Action<ByteWriter> args = null)
        {
            var writer = PacketUtils.PacketWriter();
            writer.Write7BitEncodedInt(method);
            if (args != null) args(writer);
            _to.SendPacket(_code, writer);
        }
    }

    /// <summary>IUserEvents, packet 6 (UserEventsHandler).</summary>
    internal sealed class UserEventsWriter : EventsWriter, IUserEvents
    {
        public UserEventsWriter(IDataSender to) : base(to, 6) { }

        public void AfterBattleReward(Reward reward)
        {
            Send(1, w =>
            {
                w.Write7BitEncodedInt((int)reward.ShipId);
                w.WriteArray(reward.Rewards, (ww, e) => { ww.Write7BitEncodedInt((int)e.Type); ww.Write7BitEncodedInt(e.Count); });
            });
        }

        public void RequestAchievesReply(ByteView data) { Send(2, w => w.WriteByteView(data)); }

        public void LoginReply(DateTime localTime, DateTime serverTime, ByteView data)
        {
            Send(3, w => { w.WriteDateTime(localTime); w.WriteDateTime(serverTime); w.WriteByteView(data); });
        }

        public void UpdateUser(ByteView data) { Send(4, w => w.WriteByteView(data)); }

        public void RequestForFriendsInGameReply(int[] friendIds, GameScene[] scenes, bool[] friendInPrivateRooms)
        {
            Send(5, w =>
            {
                w.WriteInt32SWithLen(friendIds);
                w.WriteArray(scenes, (ww, s) => ww.Write7BitEncodedInt((int)s));
                w.WriteArray(friendInPrivateRooms, (ww, b) => ww.WriteBool(b));
            });
        }

        public void AchieveLevel(AchieveId id, int level) { Send(6, w => { w.Write7BitEncodedInt((int)id); w.Write7BitEncodedInt(level); }); }
        public void ConfigItem(ConfigItemId id, ByteView view) { Send(7, w => { w.Write7BitEncodedInt((int)id); w.WriteByteView(view); }); }
        public void Payment(Payment payment) { Send(8, w => w.WritePayment(payment)); }
        public void IncJournalCounter(UserJournalCounter id, int value) { Send(9, w => { w.Write7BitEncodedInt((int)id); w.Write7BitEncodedInt(value); }); }
        public void PurchaseProcessed(string order) { Send(10, w => w.WriteString(order)); }
    }

    /// <summary>IRoomEvents, packet 4 (RoomEventsHandler, RoomEventsIo).</summary>
    internal sealed class RoomEventsWriter : EventsWriter, IRoomEvents
    {
        public RoomEventsWriter(IDataSender to) : base(to, 4) { }

        public void ChangeRoomReply(JoinRoomData data) { Send(1, w => WriteJoinRoomData(w, data)); }
        public void JoinRoomReply(JoinRoomData data) { Send(2, w => WriteJoinRoomData(w, data)); }
        public void FightCancelled() { Send(3); }
        public void GameStats(GameStatistic statistics, bool show) { Send(4, w => { WriteGameStatistic(w, statistics); w.WriteBool(show); }); }
        public void Summary(GameStatistic statistics) { Send(5, w => WriteGameStatistic(w, statistics)); }
        public void StartNewDeathmatchGame(DateTime stop) { Send(6, w => w.WriteDateTime(stop)); }
        public void Removed() { Send(7); }

        public void SetBreaking(ObjectId userId, ShipId shipId, DateTime repairTime)
        {
            Send(8, w => { w.WriteObjectId(userId); w.Write7BitEncodedInt((int)shipId); w.WriteDateTime(repairTime); });
        }

        public void RoomProgress(int count, TimeSpan leftToWait) { Send(9, w => { w.Write7BitEncodedInt(count); w.WriteTimeSpan(leftToWait); }); }

        public void RoomsCombined(IEnumerable<RoomInfo> rooms)
        {
            Send(10, w => w.WriteEnumerable(rooms, (ww, room) => ww.WriteArray(room.Members, (www, m) =>
            {
                www.Write7BitEncodedInt(m.Rating);
                www.Write7BitEncodedInt((int)m.Ship);
            })));
        }

        public void NoFightingBeforeRestart() { Send(11); }

        public void Pong(int serial, DateTime sent, DateTime serverTime)
        {
            Send(12, w => { w.Write7BitEncodedInt(serial); w.WriteDateTime(sent); w.WriteDateTime(serverTime); });
        }

        private static void WriteJoinRoomData(ByteWriter w, JoinRoomData data)
        {
            w.WriteObjectId(data.Id);
            w.Write7BitEncodedInt((byte)data.Scene);
            w.WriteDateTime(data.EndTime);
            w.Write7BitEncodedInt((int)data.CurrentState);
        }

        private static void WriteGameStatistic(ByteWriter w, GameStatistic statistics)
        {
            w.WriteArray(statistics.PlayersStat, (ww, s) =>
            {
                ww.Write7BitEncodedInt(s.KillCount);
                ww.Write7BitEncodedInt(s.DeathCount);
                ww.WriteFloat(s.DamageDealt);
                ww.WriteObjectId(s.Id);
                ww.Write7BitEncodedInt((int)s.Ship);
                ww.WriteString(s.Nick);
                ww.Write7BitEncodedInt(s.MoneyEarned);
                ww.Write7BitEncodedInt(s.StarsEarned);
                ww.WriteBool(s.CanChangeRoom);
            });
            w.WriteDateTime(statistics.StateEndTime);
        }
    }

    /// <summary>IChatEvents, packet 7 (ChatEventsHandler).</summary>
    internal sealed class ChatEventsWriter : EventsWriter, IChatEvents
    {
        public ChatEventsWriter(IDataSender to) : base(to, 7) { }

        public void Options(int chatId) { Send(1, w => w.Write7BitEncodedInt(chatId)); }
        public void Message(StoredMessage message) { Send(2, w => w.WriteStoredMessage(message)); }
        public void Muted(ObjectId userId, DateTime until, ObjectId operatorId) { Send(3, w => { w.WriteObjectId(userId); w.WriteDateTime(until); w.WriteObjectId(operatorId); }); }
        public void ComplaintReply(int complaintId, ComplaintReply result) { Send(4, w => { w.Write7BitEncodedInt(complaintId); w.Write7BitEncodedInt((int)result); }); }
    }

    /// <summary>IInformerEvents, packet 8 (InformerEventsHandler).</summary>
    internal sealed class InformerEventsWriter : EventsWriter, IInformerEvents
    {
        public InformerEventsWriter(IDataSender to) : base(to, 8) { }

        public void Info(int kind, ObjectId id, byte[] data) { Send(1, w => { w.Write7BitEncodedInt(kind); w.WriteObjectId(id); w.WriteBytesWithLen(data); }); }
    }

    /// <summary>IAuthenticationEvents, packet 9 (AuthenticationEventsHandler).</summary>
    internal sealed class AuthenticationEventsWriter : EventsWriter, IAuthenticationEvents
    {
        public AuthenticationEventsWriter(IDataSender to) : base(to, 9) { }

        public void LinkCode(byte[] code, DateTime expires) { Send(1, w => { w.WriteBytesWithLen(code); w.WriteDateTime(expires); }); }
        public void OtherIds(IList<ObjectId> ids) { Send(2, w => w.WriteList(ids, ObjectIdUtils.WriteObjectId)); }
        public void Switched(ObjectId id, byte[] token) { Send(3, w => { w.WriteObjectId(id); w.WriteBytesWithLen(token); }); }

        public void Friends(int command, IList<KeyValuePair<string, ObjectId>> friends)
        {
            Send(4, w =>
            {
                w.Write7BitEncodedInt(command);
                w.WriteList(friends, (ww, pair) => { ww.WriteString(pair.Key); ww.WriteObjectId(pair.Value); });
            });
        }

        public void SwitchFailed(ObjectId id) { Send(5, w => w.WriteObjectId(id)); }
    }

    /// <summary>IBattleEvents, packet 3 (BattleEventsHandler, BattleEventsIo): the listener of a battle model.</summary>
    internal sealed class BattleEventsWriter : EventsWriter, IBattleEvents
    {
        public BattleEventsWriter(IDataSender to) : base(to, 3) { }

        public void PlayerRespawned(PlayerInfo info, int where, float hp, float mp, float ox, float oy)
        {
            Send(1, w => { w.WritePlayerInfo(info); w.Write7BitEncodedInt(where); w.WriteFloat(hp); w.WriteFloat(mp); w.WriteFloat(ox); w.WriteFloat(oy); });
        }

        public void PlayerState(PlayerInfo info, ObjectState state) { Send(2, w => { w.WritePlayerInfo(info); WriteObjectState(w, state); }); }
        public void BotCreated(MobInfo info) { Send(3, w => WriteMobInfo(w, info)); }
        public void BotState(MobInfo info, ObjectState state) { Send(4, w => { WriteMobInfo(w, info); WriteObjectState(w, state); }); }
        public void Removed(ObjectId id) { Send(5, w => w.WriteObjectId(id)); }
        public void Shot(ShotInfo info) { Send(6, w => BattleActionsIo.WriteShotInfo(w, info)); }
        public void DamageApplied(HitInfo hit) { Send(7, w => BattleActionsIo.WriteHitInfo(w, hit)); }
        public void BonusPicked(ObjectId actor, int index, Bonus bonus) { Send(8, w => { w.WriteObjectId(actor); w.Write7BitEncodedInt(index); ConfigIo.WriteBonus(w, bonus); }); }
        public void BonusRecovered(int index) { Send(9, w => w.Write7BitEncodedInt(index)); }
        public void EffectAdded(ObjectId obj, Effect effect) { Send(10, w => { w.WriteObjectId(obj); BattleActionsIo.WriteEffect(w, effect); }); }
        public void EffectRemoved(ObjectId obj, EffectId effect) { Send(11, w => { w.WriteObjectId(obj); w.Write7BitEncodedInt((int)effect); }); }
        public void AbilityUsed(ObjectId obj, ShotInfo info) { Send(12, w => { w.WriteObjectId(obj); BattleActionsIo.WriteShotInfo(w, info); }); }
        public void UseAbilityFailed(ObjectId obj, AbilityId ability, int shellId) { Send(13, w => { w.WriteObjectId(obj); w.Write7BitEncodedInt((int)ability); w.Write7BitEncodedInt(shellId); }); }

        public void BarsChanged(ObjectId obj, float hp, float mp, BarsChangeReason reason)
        {
            Send(14, w => { w.WriteObjectId(obj); w.WriteFloat(hp); w.WriteFloat(mp); w.Write7BitEncodedInt((int)reason); });
        }

        public void Moved(ObjectId battleShip, MoveType type) { Send(15, w => { w.WriteObjectId(battleShip); w.Write7BitEncodedInt((byte)type); }); }
        public void Positioned(ObjectPosition position) { Send(16, w => BattleActionsIo.WriteObjectPosition(w, position)); }

        public void Died(ObjectId victim, ObjectId actor, DateTime respawnTime, Cost forceRespawnCost)
        {
            Send(17, w => { w.WriteObjectId(victim); w.WriteObjectId(actor); w.WriteDateTime(respawnTime); w.WriteCost(forceRespawnCost); });
        }

        public void Collision(ObjectId id1, ObjectId id2, float force) { Send(18, w => { w.WriteObjectId(id1); w.WriteObjectId(id2); w.WriteFloat(force); }); }

        public void Explosion(ObjectId playerId, int rocketId, ObjectId victim, DateTime time, IList<HitInfo> hits)
        {
            Send(19, w =>
            {
                w.WriteObjectId(playerId);
                w.Write7BitEncodedInt(rocketId);
                w.WriteObjectId(victim);
                w.WriteDateTime(time);
                w.WriteList(hits, BattleActionsIo.WriteHitInfo);
            });
        }

        public void ShellExplosion(ObjectId playerId, int shellId, Vector3Net pos) { Send(20, w => { w.WriteObjectId(playerId); w.Write7BitEncodedInt(shellId); Vector3NetUtils.WriteVector3Net(w, pos); }); }
        public void BotStateChanged(ObjectId id, TowerState state) { Send(21, w => { w.WriteObjectId(id); w.Write7BitEncodedInt((byte)state); }); }
        public void Finished() { Send(22); }
        public void WeaponTypeChanged(ObjectId id, WeaponType weaponType) { Send(23, w => { w.WriteObjectId(id); w.Write7BitEncodedInt((int)weaponType); }); }
        public void InitialState(byte[] unavailableBonuses) { Send(24, w => w.WriteBytesWithLen(unavailableBonuses)); }
        public void BattlePing(DateTime when, DateTime serverTime) { Send(25, w => { w.WriteDateTime(when); w.WriteDateTime(serverTime); }); }

        private static void WriteObjectState(ByteWriter w, ObjectState state)
        {
            BattleActionsIo.WriteObjectPosition(w, state.Position);
            w.WriteFloat(state.Hp);
            w.WriteFloat(state.Mp);
            w.WriteEnumerable(state.Effects, BattleActionsIo.WriteEffect);
        }

        private static void WriteMobInfo(ByteWriter w, MobInfo info)
        {
            w.WriteObjectId(info.Id);
            w.WriteObjectId(info.MasterId);
            w.Write7BitEncodedInt((int)info.Type);
            Vector3NetUtils.WriteVector3Net(w, info.CreationPos);
            w.Write7BitEncodedInt((byte)info.State);
            w.Write7BitEncodedInt(info.MaxHp);
            BattleActionsIo.WriteDamage(w, info.Damage);
        }
    }
}
