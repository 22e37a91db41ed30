/*
 * Decodes incoming battle-event commands and passes them to an IBattleEvents implementation.
 * ObjectCommand uses the command number as an index into a static routing table that is built
 * once. Each router reads its arguments from the ByteReader in wire order and calls the matching
 * interface method inside Run, which reports the outcome to the reply waiter. The reads happen
 * inside Run's delegate, so a malformed payload is reported as a failure instead of escaping to
 * the caller.
 */
using System;
using Common.Net;
using Common.Nexus;

namespace TorriRex.Model.Battle.RPC
{
    public sealed class BattleEventsHandler : ICommandHandler
    {
        private readonly IBattleEvents _impl;
        private readonly ILogger _log;
        /// <summary>
        /// Static and built once for the type. Routers take the implementation and logger as
        /// arguments, so every handler instance shares this table.
        /// </summary>
        private static readonly RouterType[] RoutingTable = CreateRouting();

        public delegate void RouterType(IBattleEvents iface, ILogger log, IReplyWaiter waiter, ByteReader data);

        public BattleEventsHandler(IBattleEvents impl, ILogger log)
        {
            _impl = impl;
            _log = log;
        }

        public static BattleEventsHandler Instantiate(IBattleEvents impl, ILogger log)
        {
            return new BattleEventsHandler(impl, log);
        }

        public void ObjectCommand(IReplyWaiter waiter, int command, ByteReader data)
        {
            // The table has 26 entries and slot 0 is null, so commands 1 to 25 are dispatched.
            // Command 0, negative numbers and 26 or higher get Unexpected "Unknown command".
            if (command < 0 || command >= RoutingTable.Length || RoutingTable[command] == null) {
                waiter.Failed(InvokationResult.Unexpected, "Unknown command");
                return;
            }
            RoutingTable[command].Invoke(_impl, _log, waiter, data);
        }

        /// <summary>
        /// The delegate covers both payload decoding and the implementation call, so both read
        /// errors and handler errors end up here. InvokationException keeps its own result and
        /// message for the reply and is logged at Info. Any other exception is logged as an Error,
        /// and the caller gets only a generic message.
        /// </summary>
        private static void Run(string name, ILogger log, IReplyWaiter waiter, Action call)
        {
            try {
                call();
                // Event methods return nothing, so there is no reply payload.
                waiter.Processed(null);
            } catch (InvokationException e) {
                log.Info<InvokationException>(name + " failed: {0}", e);
                waiter.Failed(e.Result, e.Message);
            } catch (Exception e) {
                log.Error(e, name + " failure");
                waiter.Failed(InvokationResult.Unexpected, "Unexpected exception");
            }
        }

        private static void PlayerRespawned(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            // C# evaluates arguments left to right, so the reads run in written order: player
            // info, a 7-bit int, then four floats. The sender must write them in that same order.
            Run("PlayerRespawned", log, waiter, () => impl.PlayerRespawned(
                PlayerInfoIo.ReadPlayerInfo(data),
                data.Read7BitEncodedInt(),
                ByteReaderUtils.ReadFloat(data),
                ByteReaderUtils.ReadFloat(data),
                ByteReaderUtils.ReadFloat(data),
                ByteReaderUtils.ReadFloat(data)));
        }

        private static void PlayerState(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("PlayerState", log, waiter, () => impl.PlayerState(
                PlayerInfoIo.ReadPlayerInfo(data),
                BattleEventsIo.ReadObjectState(data)));
        }

        private static void BotCreated(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("BotCreated", log, waiter, () => impl.BotCreated(BattleEventsIo.ReadMobInfo(data)));
        }

        private static void BotState(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("BotState", log, waiter, () => impl.BotState(
                BattleEventsIo.ReadMobInfo(data),
                BattleEventsIo.ReadObjectState(data)));
        }

        private static void Removed(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("Removed", log, waiter, () => impl.Removed(ObjectIdUtils.ReadObjectId(data)));
        }

        private static void Shot(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("Shot", log, waiter, () => impl.Shot(BattleEventsIo.ReadShotInfo(data)));
        }

        private static void DamageApplied(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("DamageApplied", log, waiter, () => impl.DamageApplied(BattleEventsIo.ReadHitInfo(data)));
        }

        private static void BonusPicked(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("BonusPicked", log, waiter, () => impl.BonusPicked(
                ObjectIdUtils.ReadObjectId(data),
                data.Read7BitEncodedInt(),
                BattleEventsIo.ReadBonus(data)));
        }

        private static void BonusRecovered(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("BonusRecovered", log, waiter, () => impl.BonusRecovered(data.Read7BitEncodedInt()));
        }

        private static void EffectAdded(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("EffectAdded", log, waiter, () => impl.EffectAdded(
                ObjectIdUtils.ReadObjectId(data),
                BattleEventsIo.ReadEffect(data)));
        }

        private static void EffectRemoved(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            // The int is cast to the enum without a range check, so an unknown number passes
            // through as an undefined EffectId value.
            Run("EffectRemoved", log, waiter, () => impl.EffectRemoved(
                ObjectIdUtils.ReadObjectId(data),
                (TorriRex.Model.Config.EffectId)data.Read7BitEncodedInt()));
        }

        private static void AbilityUsed(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("AbilityUsed", log, waiter, () => impl.AbilityUsed(
                ObjectIdUtils.ReadObjectId(data),
                BattleEventsIo.ReadShotInfo(data)));
        }

        private static void UseAbilityFailed(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("UseAbilityFailed", log, waiter, () => impl.UseAbilityFailed(
                ObjectIdUtils.ReadObjectId(data),
                (TorriRex.Model.Config.AbilityId)data.Read7BitEncodedInt(),
                data.Read7BitEncodedInt()));
        }

        private static void BarsChanged(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("BarsChanged", log, waiter, () => impl.BarsChanged(
                ObjectIdUtils.ReadObjectId(data),
                ByteReaderUtils.ReadFloat(data),
                ByteReaderUtils.ReadFloat(data),
                (BarsChangeReason)data.Read7BitEncodedInt()));
        }

        private static void Moved(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            // The byte cast truncates before the enum cast: a wire value of 300 becomes 44.
            Run("Moved", log, waiter, () => impl.Moved(
                ObjectIdUtils.ReadObjectId(data),
                (MoveType)(byte)data.Read7BitEncodedInt()));
        }

        private static void Positioned(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("Positioned", log, waiter, () => impl.Positioned(BattleEventsIo.ReadObjectPosition(data)));
        }

        private static void Died(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            // Two ids are read in a row, so their order on the wire decides which one the
            // implementation sees first.
            Run("Died", log, waiter, () => impl.Died(
                ObjectIdUtils.ReadObjectId(data),
                ObjectIdUtils.ReadObjectId(data),
                ByteReaderUtils.ReadDateTime(data),
                CostUtils.ReadCost(data)));
        }

        private static void Collision(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("Collision", log, waiter, () => impl.Collision(
                ObjectIdUtils.ReadObjectId(data),
                ObjectIdUtils.ReadObjectId(data),
                ByteReaderUtils.ReadFloat(data)));
        }

        private static void Explosion(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("Explosion", log, waiter, () => impl.Explosion(
                ObjectIdUtils.ReadObjectId(data),
                data.Read7BitEncodedInt(),
                ObjectIdUtils.ReadObjectId(data),
                ByteReaderUtils.ReadDateTime(data),
                ByteReaderUtils.ReadList<HitInfo>(data, new Func<ByteReader, HitInfo>(BattleEventsIo.ReadHitInfo))));
        }

        private static void ShellExplosion(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("ShellExplosion", log, waiter, () => impl.ShellExplosion(
                ObjectIdUtils.ReadObjectId(data),
                data.Read7BitEncodedInt(),
                TorriRex.Common.Net.Vector3NetUtils.ReadVector3Net(data)));
        }

        private static void BotStateChanged(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("BotStateChanged", log, waiter, () => impl.BotStateChanged(
                ObjectIdUtils.ReadObjectId(data),
                (TowerState)(byte)data.Read7BitEncodedInt()));
        }

        private static void Finished(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            // Reads nothing; any bytes present in data are left unread.
            Run("Finished", log, waiter, () => impl.Finished());
        }

        private static void WeaponTypeChanged(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            Run("WeaponTypeChanged", log, waiter, () => impl.WeaponTypeChanged(
                ObjectIdUtils.ReadObjectId(data),
                (TorriRex.Model.Types.WeaponType)data.Read7BitEncodedInt()));
        }

        private static void InitialState(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            // Passes the block from ReadBytesWithLen on as raw bytes, without decoding it here.
            Run("InitialState", log, waiter, () => impl.InitialState(ByteReaderUtils.ReadBytesWithLen(data)));
        }

        private static void BattlePing(IBattleEvents impl, ILogger log, IReplyWaiter waiter, ByteReader data)
        {
            // Two DateTimes are read back to back; swapping them on either side would silently
            // exchange the values.
            Run("BattlePing", log, waiter, () => impl.BattlePing(
                ByteReaderUtils.ReadDateTime(data),
                ByteReaderUtils.ReadDateTime(data)));
        }

        private static RouterType[] CreateRouting()
        {
            // An entry's position is its command number on the wire. Inserting or reordering
            // entries shifts every later command, so new entries belong at the end.
            return new RouterType[] {
                null,
                PlayerRespawned,
                PlayerState,
                BotCreated,
                BotState,
                Removed,
                Shot,
                DamageApplied,
                BonusPicked,
                BonusRecovered,
                EffectAdded,
                EffectRemoved,
                AbilityUsed,
                UseAbilityFailed,
                BarsChanged,
                Moved,
                Positioned,
                Died,
                Collision,
                Explosion,
                ShellExplosion,
                BotStateChanged,
                Finished,
                WeaponTypeChanged,
                InitialState,
                BattlePing
            };
        }
    }
}
