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
    // The login's network half through the client's own classes, as Share joins them: the program's
    // ClientContext on one endpoint and the port, the Client on it, AuthData.CreateVk with the development
    // login, Enter; the context's Update (Share.Update, run each frame by the game) passes the callbacks in.
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// The port is read back from Port, not fixed, so these tests never compete for the
        /// client's own port.
        /// </summary>
        private readonly GameServer _server = GameServer.Start(0);
        private readonly List<AuthResult> _authed = new List<AuthResult>();
        private int _entered, _updated, _closed;
        private ClientContextBase _context;
        private GameClient _client;

        private void Connect(int port, string login)
        {
            // UnityClient.ClientContext is internal to the game: made as Share makes it
            var type = typeof(ClientContextBase).Assembly.GetType("UnityClient.ClientContext", true);
            // The arguments are the log factory, the host list and the port, in that order.
            _context = (ClientContextBase)Activator.CreateInstance(type, QuietLog.Factory, new[] { "127.0.0.1" }, port);
            _client = new GameClient(_context);
            // Each answer is recorded in the order it arrives, so a test can tell one answer from
            // two.
            _client.Auth.Authed += _authed.Add;
            _client.Auth.Closed += () => _closed++;
            _client.Garage.Entered += () => _entered++;
            _client.Garage.UserUpdated += () => _updated++;
            _client.AuthData = AuthData.CreateVk(login, string.Empty);
            _client.Enter();
        }

        /// <summary>
        /// Callbacks come in only through the context's Update, so done can only turn true while
        /// this loop calls it. The loop gives up after 15 seconds of wall time.
        /// </summary>
        private void Poll(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(15))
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

        public void Dispose()
        {
            // _client stays null if the test failed before Connect.
            if (_client != null) _client.Disconnect();
            _server.Stop();
        }

        [Fact]
        public void NoServerIsAConnectionFailure()
        {
            // The port is read before Stop, so the client dials a port that nothing holds.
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
    }
}
