/*
 * Client-side session that owns one connection at a time, sends packets through it and dispatches
 * incoming packets to handlers by code. A placeholder connection stands in before connecting and
 * after closing, so sends never see null. A serial number is bumped on every Connect and Closed
 * and tags each connection's callbacks. With an enqueue action, packets and closes are copied and
 * queued, and work left from an older serial is dropped. While Active is false, every packet goes
 * to the single inactive handler.
 */
namespace Client.Net
{
    using System;
    using System.Threading;
    using Common.Nexus;
    using Common.Net;

    public class Session : IVoidInvoker
    {
        private IConnection _connection;
        private readonly ByteReader _reader = new ByteReader();
        /// <summary>
        /// Pool of copy buffers for queued packets; each buffer is released after its queued
        /// handler runs.
        /// </summary>
        private readonly Buffers _buffers = new Buffers(4096, 16 * 1024);

        private readonly ILogger _log;

        private Action<ByteReader> _inactiveHandler;
        /// <summary>
        /// Given the callback to run with the new connection and its endpoint, or with a null
        /// connection on failure.
        /// </summary>
        private readonly Action<Action<IConnection, string>> _connect;
        /// <summary>
        /// When null, packets and closes are handled directly, with no serial check.
        /// </summary>
        private readonly Action<Action> _enqueue;
        private readonly FakeConnection _fakeConnection;

        public bool Active;

        public event Action Connected;
        public event Action Disconnected;
        
        private int _serial;
        public int Serial
        {
            get { return Atomic.Read(ref _serial); }
        }

        public LogMaker.Factory LogFactory { get; private set; }
        public string EndPoint { get; private set; }

        public Session(
            LogMaker.Factory logFactory,
            Action<Action<IConnection, string>> connect, Action<Action> enqueue)
        {
            LogFactory = logFactory;
            _fakeConnection = new FakeConnection(logFactory);
            _connect = connect;
            _enqueue = enqueue;
            _log = LogMaker.GetClassLogger(LogFactory, typeof(Session));
            _connection = _fakeConnection;
        }

        public void Send(byte[] data)
        {
            _connection.SendData(data, 0, data.Length);
        }

        public void Send(IByteView view)
        {
            DataSenderUtils.SendData(_connection, view);
        }

        public void SendPacket(int code, ByteWriter writer)
        {
            PacketUtils.SendPacket(_connection, code, writer, 32);
        }

        #region Connection

        public void Connect()
        {
            // Bumping the serial first makes anything queued for the previous connection stale
            // before that connection is stopped.
            Interlocked.Increment(ref _serial);
            _connection.StopReceiving();
            _connection = _fakeConnection;
            _connect(HandleConnected);
        }

        public void Disconnect()
        {
            Closed();
        }

        #endregion

        #region Listening

        public void ListenInactivePacket(Action<ByteReader> handler)
        {
            _inactiveHandler = handler;
        }

        private Action<ByteReader>[] _packetHandlers = new Action<ByteReader>[32];

        public bool HasListener(int code)
        {
            return code >= 0 && code < _packetHandlers.Length && _packetHandlers[code] != null;
        }

        public void ListenHandler(int code, ICommandHandler handler)
        {
            ListenPacket(code, reader => HandleCommand(reader, handler));
        }

        public void ListenPacket(int code, Action<ByteReader> handler)
        {
            int size = _packetHandlers.Length;
            if (code >= size)
            {
                // Doubles until the code fits: code 100 grows the table from 32 to 64 to 128.
                size <<= 1;
                while (code >= size) size <<= 1;

                var handlers = new Action<ByteReader>[size];
                _packetHandlers.CopyTo(handlers, 0);
                _packetHandlers = handlers;
            }

            if (_packetHandlers[code] != null)
            {
                // A duplicate registration is logged but still replaces the earlier handler.
                _log.Error("Already listening: {0}", code);
            }
            _packetHandlers[code] = handler;
        }

        private static void HandleCommand(ByteReader reader, ICommandHandler handler)
        {
            // The payload's leading varint selects the command, and the handler receives the
            // reader positioned after it.
            var command = reader.Read7BitEncodedInt();
            handler.ObjectCommand(DropWaiter.Instance, command, reader);
        }

        private void HandleConnected(IConnection conn, string endPoint)
        {
            if (conn != null)
            {
                _log.Info("Connected({0})", endPoint);
                _connection = conn;

                // Captured now so later callbacks from this connection can be recognised as stale.
                int serial = Serial;
                Action<int, ByteReader> handler;
                if (_enqueue != null)
                {
                    handler = (code, reader) => PreHandlePacket(serial, code, reader);
                    conn.Closed += () => PreHandleClosed(serial);
                }
                else
                {
                    handler = HandlePacket;
                    conn.Closed += Closed;
                }
                EndPoint = endPoint;
                var processor = new PacketProcessor(_log, string.Empty, handler);
                conn.Data += processor.Process;

                conn.Start();
                if (Connected != null) Connected();
            }
            else
            {
                // A null connection means the attempt failed, which fires Disconnected and bumps
                // the serial.
                Closed();
            }
        }

        private void PreHandlePacket(int serial, int code, ByteReader reader)
        {
            // The unread bytes are copied into a pooled buffer so the queued work does not depend
            // on the incoming reader after this call returns.
            var length = reader.Left;
            var buffer = _buffers.Make(reader);

            _enqueue(() =>
            {
                try
                {
                    if (Serial != serial) return;
                    // The shared _reader is reused for every queued packet, so handlers must not
                    // keep it past their call.
                    _reader.Rebind(buffer, 0, length);
                    HandlePacket(code, _reader);
                }
                finally
                {
                    // Released in finally, so stale or throwing packets still return their buffer.
                    _buffers.Release(buffer);
                }
            });
        }

        private void HandlePacket(int rawCode, ByteReader reader)
        {
            if (Active)
            {
                var handler = _packetHandlers[rawCode];
                if (handler != null)
                {
                    handler(reader);
                }
                else
                {
                    _log.Error("Unknown packet: {0}", rawCode);
                }                
            }
            else
            {
                // ListenInactivePacket must have been called before any data arrives while
                // inactive.
                _inactiveHandler(reader);
            }
        }

        private void PreHandleClosed(int serial)
        {
            _enqueue(() =>
            {
                // A close from an older connection is ignored so that it cannot tear down a newer
                // one.
                if (Serial != serial) return;
                Closed();
            });
        }

        private void Closed()
        {
            // Stops and replaces the current connection before bumping the serial, so queued work
            // for it becomes stale.
            _connection.StopReceiving();
            _connection = _fakeConnection;
            Interlocked.Increment(ref _serial);
            if (Disconnected != null) Disconnected();
        }
        #endregion
        
        #region Invoker

        public void Invoke(int command, int kind, ObjectId id, IByteView data)
        {
            var writer = PacketUtils.PacketWriter();
            // An empty id is left out entirely; otherwise the packet is the object id, then the
            // varint command, then the data, sent with kind as its code.
            if (!id.Empty)
            {
                ObjectIdUtils.WriteObjectId(writer, id);
            }

            writer.Write7BitEncodedInt(command);
            writer.WriteBytes(data);
            SendPacket(kind, writer);
        }

        #endregion
    }
}
