/*
 * Exercises the model and its byte formats in process, with no network: QuietLog's factory
 * supplies the log channel every model object here takes, NewUser gives each test a fresh default
 * user, and the tests check ship purchase and parameter upgrades against the user's wallet and
 * ships. FInt is checked for arithmetic and for a round trip through ByteWriter and ByteReader.
 * The login reply is written as bytes and fed to UserEventsHandler, and the Events and Waiter
 * stubs record what it reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Geometry;
using Common.Net;
using Common.Nexus;
using TorriRex.Common.Net;
using TorriRex.Common.Net.RPC;
using TorriRex.Model;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using Xunit;

namespace Game.Tests
{
    /// <summary>A log channel that keeps nothing.</summary>
    internal sealed class QuietLog : ILogger
    {
        /// <summary>
        /// The name is ignored, and each call returns a new instance.
        /// </summary>
        public static readonly LogMaker.Factory Factory = name => new QuietLog();
        public bool IsDebugEnabled { get { return false; } }
        public void Debug(string format, params object[] args) { }
        public void Info(string format, params object[] args) { }
        public void Warn(string format, params object[] args) { }
        public void Error(string format, params object[] args) { }
        public void Error(Exception exception, string format, params object[] args) { }
    }

    public class ModelTests
    {
        /// <summary>
        /// MakeDefault gives the user its starting ships and wallet; every test starts from that
        /// state.
        /// </summary>
        static User NewUser(UserSerialization serialization)
        {
            var user = new User(QuietLog.Factory, serialization, new ObjectId(7));
            user.MakeDefault();
            return user;
        }

        static UserSerialization Serialization() { return new UserSerialization(QuietLog.Factory, t => t); }

        [Fact]
        public void BuyingAShipIsRefusedWithoutMoneyAndPaysWhenAllowed()
        {
            var user = NewUser(Serialization());
            const ShipId id = ShipId.TankT2; // needs the Fisher at level 3
            // Without a Fisher at level 3, the dependency is refused before money is checked, so
            // NoDependency comes first.
            Assert.Equal(OperationResult.NoDependency, user.BuyNewShip(id, false, true));
            var fisher = user.Ships[ShipId.Fisher];
            while (user.Ships.Level(ShipId.Fisher) < 3) fisher.Exp += 100;
            var cost = ShipConfig.Get(id).BuyCost;

            // The dependency is now met, so this refusal rests on the default wallet being short
            // of the cost.
            Assert.Equal(OperationResult.NoMoney, user.BuyNewShip(id, false, true));
            Assert.Null(user.Ships[id]);

            user.Wallet.AddMoney(cost);
            // Read after topping up, so the difference below is exactly the ship's price.
            var before = user.Wallet.Money;
            Assert.Equal(OperationResult.Ok, user.BuyNewShip(id, false, true));
            Assert.NotNull(user.Ships[id]);
            Assert.Equal(id, user.CurrentShipId);
            Assert.Equal(before - cost, user.Wallet.Money);
            // Topping up again means the final refusal can only be AlreadyHas, not NoMoney.
            user.Wallet.AddMoney(cost);
            Assert.Equal(OperationResult.AlreadyHas, user.BuyNewShip(id, false, false));
        }

        [Fact]
        public void UpgradingAParameterChecksShipAndMoney()
        {
            var user = NewUser(Serialization());
            var ship = user.CurrentShip;
            // First throws if the default user owns every ship other than None.
            var missing = Enum.GetValues(typeof(ShipId)).Cast<ShipId>().First(s => s != ShipId.None && user.Ships[s] == null);
            Assert.Equal(OperationResult.NoShip, user.UpgradeShip(ShipParameterType.Armor, missing, false, true));

            var cost = user.Ships.GetUpgradeCost(ShipParameterType.Armor, ship.Id).Value;
            Assert.Equal(OperationResult.NoMoney, user.UpgradeShip(ShipParameterType.Armor, ship.Id, false, true));

            user.Wallet.AddMoney(cost);
            var grade = ship.GetGrade(ShipParameterType.Armor);
            Assert.Equal(OperationResult.Ok, user.UpgradeShip(ShipParameterType.Armor, ship.Id, false, true));
            Assert.Equal(grade + 1, ship.GetGrade(ShipParameterType.Armor));
            // Zero here holds only if the default wallet started empty, the same fact that made
            // NoMoney the answer above.
            Assert.Equal(Cost.Zero, user.Wallet.Money);
        }

        [Fact]
        public void FIntKeepsFixedPointArithmetic()
        {
            // Traced: 2.5*4 is 10, 2.5/4 is 0.625, 2.5+4 is 6.5, 2.5-4 is -1.5, and 2.5+0.5 rounds
            // to 3.
            var a = (FInt)2.5;
            var b = (FInt)4;
            Assert.Equal(10, (a * b).IntValue);
            Assert.Equal(0.625f, (a / b).ToFloat());
            Assert.Equal(6.5f, (a + b).ToFloat());
            Assert.Equal(-1.5f, (a - b + 0).ToFloat());
            Assert.Equal(3f, (a + (FInt)0.5).Round().ToFloat());
            Assert.True(a < b && FInt.Max(a, b) == b);

            var writer = new ByteWriter(16, 64);
            writer.WriteFInt((FInt)(-3.25));
            // The reader spans 0 to Position, so it sees only the written bytes; a negative value
            // checks that the sign survives the trip.
            Assert.Equal(-3.25f, new ByteReader(writer.Data, 0, writer.Position).ReadFInt().ToFloat());
        }

        /// <summary>
        /// Only LoginReply records its arguments; every other event is ignored.
        /// </summary>
        sealed class Events : IUserEvents
        {
            public DateTime Local, Server;
            public ByteView Data;
            public void LoginReply(DateTime localTime, DateTime serverTime, ByteView data) { Local = localTime; Server = serverTime; Data = data; }
            public void AfterBattleReward(Reward reward) { }
            public void RequestAchievesReply(ByteView data) { }
            public void UpdateUser(ByteView data) { }
            public void RequestForFriendsInGameReply(int[] friendIds, GameScene[] scenes, bool[] friendInPrivateRooms) { }
            public void AchieveLevel(AchieveId id, int level) { }
            public void ConfigItem(ConfigItemId id, ByteView view) { }
            public void Payment(Payment payment) { }
            public void IncJournalCounter(UserJournalCounter id, int value) { }
            public void PurchaseProcessed(string order) { }
        }

        sealed class Waiter : IReplyWaiter
        {
            /// <summary>
            /// Failure is nullable, so null means Failed was never called.
            /// </summary>
            public bool Done; public InvokationResult? Failure;
            public void Processed(IByteView data = null) { Done = true; }
            public void Failed(InvokationResult result, string message) { Failure = result; }
        }

        // The login reply (the server's times, the user's bytes, which GarageService.MakeUser reads: the start test) is
        // read by the user events' handler into IUserEvents; a command it does not know is refused.
        [Fact]
        public void TheLoginReplyIsReadIntoTheUserEventsAndAnUnknownEventIsRefused()
        {
            // The payload is the local time, the server time 9 seconds later, then the
            // length-prefixed bytes. The distinct times show that the two fields are read in
            // order.
            var local = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var writer = new ByteWriter(64, 1024);
            ByteWriterUtils.WriteDateTime(writer, local);
            ByteWriterUtils.WriteDateTime(writer, local.AddSeconds(9));
            writer.WriteBytesWithLen(new byte[] { 1, 2, 3 });
            var events = new Events();
            var waiter = new Waiter();

            // The handler decodes command 3 as the login reply and reports Processed to the
            // waiter.
            new UserEventsHandler(events, new QuietLog()).ObjectCommand(waiter, 3, new ByteReader(writer.Data, 0, writer.Position));

            Assert.True(waiter.Done);
            Assert.Equal(local, events.Local);
            Assert.Equal(local.AddSeconds(9), events.Server);
            Assert.Equal(new byte[] { 1, 2, 3 }, events.Data.MakeData());

            var unknown = new Waiter();
            // An empty reader is enough: the command is refused before anything is read.
            new UserEventsHandler(events, new QuietLog()).ObjectCommand(unknown, 99, new ByteReader(new byte[0]));
            Assert.Equal(InvokationResult.Unexpected, unknown.Failure);
        }
    }
}
