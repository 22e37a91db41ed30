using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Common.Net;
using Common.Nexus;
using GameServerStandIn;
using TorriRex.Model;
using TorriRex.Model.Boat;
using TorriRex.Model.Types;
using UnityClient.Managers;
using Unity.Net;
using Xunit;
using GameClient = TorriRex.Client.Net.Client;

namespace Game.Tests
{
    // The first job's network half through the client's own classes, as Share joins them: the program's
    // ClientContext on one endpoint and the port, the Client on it, AuthData.CreateVk with the development
    // login, Enter; the context's Update (Share.Update, run each frame by the game) passes the callbacks in.
    public class LoginTests : IDisposable
    {
        private readonly GameServer _server = GameServer.Start(0);
        private readonly List<AuthResult> _authed = new List<AuthResult>();
        private int _entered, _updated, _closed;
        private ClientContextBase _context;
        private GameClient _client;

        private void Connect(int port, string login)
        {
            // UnityClient.ClientContext is internal to the game: made as Share makes it
            var type = typeof(ClientContextBase).Assembly.GetType("UnityClient.ClientContext", true);
            _context = (ClientContextBase)Activator.CreateInstance(type, QuietLog.Factory, new[] { "127.0.0.1" }, port);
            _client = new GameClient(_context);
            _client.Auth.Authed += _authed.Add;
            _client.Auth.Closed += () => _closed++;
            _client.Garage.Entered += () => _entered++;
            _client.Garage.UserUpdated += () => _updated++;
            _client.AuthData = AuthData.CreateVk(login, string.Empty);
            _client.Enter();
        }

        private void Poll(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(5))
            {
                _context.Update();
                System.Threading.Thread.Sleep(5);
            }
            Assert.True(done(), "timed out");
        }

        private void LogIn()
        {
            Connect(_server.Port, DevelopManager.DeviceUniqueIdentifier());
            Poll(() => _entered > 0);
        }

        // each ship as the model writes it (the whole user differs by design: the client moves the daily bonus
        // time from the server's clock to its own)
        private static byte[] ShipBytes(User user)
        {
            var writer = new ByteWriter(4096, 16 * 1024 * 1024);
            foreach (var ship in user.Ships) writer.WriteShip(ship);
            return writer.MakeData();
        }

        private void AssertSameUser()
        {
            var held = _server.FindUser(_client.Auth.User);
            Assert.NotNull(held);
            Assert.Equal(held.Id, _client.User.Id);
            Assert.Equal(held.NickName, _client.User.NickName);
            Assert.Equal(held.Wallet.Money, _client.User.Wallet.Money);
            Assert.Equal(held.Ships.Ids().ToArray(), _client.User.Ships.Ids().ToArray());
            Assert.Equal(held.CurrentShipId, _client.User.CurrentShipId);
            Assert.Equal(held.Ships.ShipSlotsCount, _client.User.Ships.ShipSlotsCount);
            Assert.Equal(held.TutorialStage, _client.User.TutorialStage);
            Assert.Equal(ShipBytes(held), ShipBytes(_client.User));
        }

        public void Dispose()
        {
            if (_client != null) _client.Disconnect();
            _server.Stop();
        }

        [Fact]
        public void TheDevelopmentLoginEntersWithTheUserTheServerHolds()
        {
            LogIn();

            Assert.Equal(new[] { AuthResult.Success }, _authed);
            Assert.True(_client.Active);
            Assert.Equal(1, _entered);
            Assert.NotEmpty(_client.User.Ships.Ids());
            AssertSameUser();
        }

        [Fact]
        public void NoServerIsAConnectionFailure()
        {
            var port = _server.Port;
            _server.Stop();
            Connect(port, DevelopManager.DeviceUniqueIdentifier());
            Poll(() => _authed.Count > 0);

            // Share.OnAuth sets AwaitingRestart on this answer
            Assert.Equal(new[] { AuthResult.ConnectionFailure }, _authed);
            Assert.False(_client.Active);
        }

        [Fact]
        public void ALostConnectionClosesTheSignedInSession()
        {
            LogIn();
            _server.Stop();
            Poll(() => _closed > 0);

            Assert.Equal(1, _closed);
            Assert.False(_client.Active);
            Assert.Equal(new[] { AuthResult.Success }, _authed); // no second answer: Closed is the disconnect path
        }

        [Fact]
        public void ASlotIsRefusedWithoutGoldAndBoughtWithTheAdminsGold()
        {
            LogIn();
            var cost = Ships.GetNewSlotCost();
            var slots = _client.User.Ships.ShipSlotsCount;
            var gold = _client.User.Wallet[Currency.Gold];
            Assert.True(gold < cost[Currency.Gold], "the default user should not afford a slot");

            Assert.Equal(OperationResult.NoMoney, _client.Garage.BuyShipSlot(true));
            Assert.Equal(slots, _client.User.Ships.ShipSlotsCount);
            Assert.Equal(gold, _client.User.Wallet[Currency.Gold]);
            AssertSameUser();

            var updates = _updated;
            _client.Admin.ForceAddMoney(Currency.Gold, cost[Currency.Gold]);
            Poll(() => _updated > updates);
            updates = _updated;
            Assert.Equal(OperationResult.Ok, _client.Garage.BuyShipSlot(true));
            Poll(() => _updated > updates);

            Assert.Equal(slots + 1, _client.User.Ships.ShipSlotsCount);
            Assert.Equal(gold, _client.User.Wallet[Currency.Gold]);
            AssertSameUser();
        }
    }
}
