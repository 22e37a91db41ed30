// Stand-in for the game's server: a TCP listener on 127.0.0.1 (port 4387, the one the client names) that speaks
// the client's own protocol. Packets are cut by Common.Net.PacketProcessor, calls are read as the client's proxies
// write them, events are written as the client's handlers read them. Any login is accepted; users live in memory
// (TorriRex.Model.User, made by User.MakeDefault) and change only through the model's own operations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Common.Net;
using Common.Nexus;
using Model.Messages;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Common.Net.RPC;

namespace GameServerStandIn
{
    /// <summary>A running server: <see cref="Start"/> opens it, <see cref="Stop"/> closes it.</summary>
    public sealed class GameServer : IDisposable
    {
        public const int DefaultPort = 4387;

        internal readonly object Sync = new object();
        internal readonly LogMaker.Factory LogFactory = ConsoleLog.Factory;
        internal readonly UserSerialization Serialization;
        internal readonly Maps Maps;
        internal readonly RealGoods Goods;
        internal readonly List<Session> Sessions = new List<Session>();
        internal readonly List<Room> Rooms = new List<Room>();
        internal readonly Dictionary<string, long> LinkCodes = new Dictionary<string, long>();
        private readonly Dictionary<int, List<StoredMessage>> _chats = new Dictionary<int, List<StoredMessage>>();
        private long _messageSerial;

        private readonly Dictionary<string, User> _accounts = new Dictionary<string, User>();
        private readonly Dictionary<ObjectId, User> _users = new Dictionary<ObjectId, User>();
        private readonly TcpListener _listener;
        private readonly Timer _timer;
        private int _serial;
        private volatile bool _stopped;

        /// <summary>How long a battle lasts, and how long its summary stays before the room closes.</summary>
        public TimeSpan BattleLength = TimeSpan.FromMinutes(5);
        public TimeSpan SummaryLength = TimeSpan.FromSeconds(20);
        /// <summary>How long Fight() waits for other players before the room is filled with bots.</summary>
        public TimeSpan FightWait = TimeSpan.FromSeconds(3);

        private GameServer(int port)
        {
            if (Common.Nexus.DebugLog.DebugLog.Log == null) Common.Nexus.DebugLog.DebugLog.Log = LogFactory("DebugLog");
            Serialization = new UserSerialization(LogFactory, null);
            var io = new ConfigIo();
            Maps = new Maps(io) { Value = MapsConfig.Make() };
            Goods = new RealGoods(io) { Goods = new RealGood[0] };
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "GameServer.Accept" }.Start();
            _timer = new Timer(Tick, null, Battle.TickLen, Battle.TickLen);
            Log("listening on 127.0.0.1:{0}", Port);
        }

        public int Port { get; private set; }

        /// <summary>Opens the server on 127.0.0.1:port (0 takes a free port, see <see cref="Port"/>).</summary>
        public static GameServer Start(int port = DefaultPort)
        {
            return new GameServer(port);
        }

        public void Stop()
        {
            if (_stopped) return;
            _stopped = true;
            _timer.Dispose();
            _listener.Stop();
            lock (Sync)
            {
                foreach (var session in Sessions.ToArray())
                    session.Connection.StopReceiving();
            }
            Log("stopped");
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>The user that the server holds under this id, or null.</summary>
        public User FindUser(ObjectId id)
        {
            lock (Sync) return _users.FindOrDefault(id);
        }

        public static void Main(string[] args)
        {
            var server = Start(args.Length > 0 ? int.Parse(args[0]) : DefaultPort);
            Console.CancelKeyPress += (sender, e) => server.Stop();
            Thread.Sleep(Timeout.Infinite);
        }

        internal static void Log(string format, params object[] args)
        {
            Console.WriteLine("[GameServer] " + string.Format(format, args));
        }

        /// <summary>The user of these credentials, made with the model's defaults on the first sign-in.</summary>
        internal User Account(AuthData data)
        {
            var key = data.Type + ":" + data.Id;
            User user;
            if (!_accounts.TryGetValue(key, out user))
            {
                user = new User(LogFactory, Serialization, new ObjectId(1, ++_serial));
                user.MakeDefault();
                _accounts[key] = user;
                _users[user.Id] = user;
            }
            return user;
        }

        internal void Bind(AuthData data, User user)
        {
            _accounts[data.Type + ":" + data.Id] = user;
        }

        internal User Account(UserCredentialsType type, string id)
        {
            return _accounts.FindOrDefault(type + ":" + id);
        }

        internal User AccountBySocialId(string id)
        {
            return _accounts.Where(pair => pair.Key.EndsWith(":" + id)).Select(pair => pair.Value).FirstOrDefault();
        }

        internal User UserById(ObjectId id)
        {
            return _users.FindOrDefault(id);
        }

        internal IEnumerable<StoredMessage> Chat(int room)
        {
            return _chats.FindOrDefault(room) ?? Enumerable.Empty<StoredMessage>();
        }

        /// <summary>A chat message stored in its room; the room keeps the last <paramref name="history"/> ones.</summary>
        internal StoredMessage AddMessage(int room, byte[] data, int history)
        {
            List<StoredMessage> messages;
            if (!_chats.TryGetValue(room, out messages)) _chats[room] = messages = new List<StoredMessage>();
            var message = new StoredMessage(++_messageSerial, DateTime.UtcNow, data);
            messages.Add(message);
            if (messages.Count > history) messages.RemoveAt(0);
            return message;
        }

        internal ObjectId NewRoomId()
        {
            return new ObjectId(2, ++_serial);
        }

        private void Accept()
        {
            while (!_stopped)
            {
                Socket socket;
                try
                {
                    socket = _listener.AcceptSocket();
                }
                catch (Exception)
                {
                    if (_stopped) return;
                    continue;
                }
                Log("connection from {0}", socket.RemoteEndPoint);
                lock (Sync) Sessions.Add(new Session(this, socket));
            }
        }

        private void Tick(object state)
        {
            lock (Sync)
            {
                var now = DateTime.UtcNow;
                foreach (var session in Sessions.ToArray())
                    session.Tick(now);
                foreach (var room in Rooms.ToArray())
                    room.Tick(now);
            }
        }
    }

    /// <summary>The log channels that the model's classes ask for: warnings and errors go to the console.</summary>
    internal sealed class ConsoleLog : ILogger
    {
        public static readonly LogMaker.Factory Factory = name => new ConsoleLog(name);

        private readonly string _name;

        private ConsoleLog(string name)
        {
            _name = name;
        }

        public bool IsDebugEnabled { get { return false; } }

        public void Debug(string format, params object[] args) { }
        public void Info(string format, params object[] args) { }
        public void Warn(string format, params object[] args) { Write("WARN", format, args, null); }
        public void Error(string format, params object[] args) { Write("ERROR", format, args, null); }
        public void Error(Exception exception, string format, params object[] args) { Write("ERROR", format, args, exception); }

        private void Write(string level, string format, object[] args, Exception exception)
        {
            GameServer.Log("{0} {1}: {2} {3}", level, _name, args.Length == 0 ? format : string.Format(format, args), exception);
        }
    }
}
