// Stand-in for the game server's side of a client connection: a blocking socket read on its own thread into the
// project's ConnectionBase buffer (which hands what arrived to the Data listeners), and plain blocking sends; a
// client that takes nothing for a few seconds is dropped.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Common.Net;
using Common.Nexus;

namespace GameServerStandIn
{
    /// <summary>
    /// Sends are serialized under one lock and loop until every byte has gone out. A send that
    /// fails with a socket error closes the socket, which ends the receive loop. Each exit from
    /// that loop then raises the closed notification. Start is meant to be called only after the
    /// Data and Closed handlers are attached, since reading begins at once.
    /// </summary>
    internal sealed class ServerConnection : ConnectionBase
    {
        private readonly Socket _socket;
        private readonly object _sendLock = new object();
        private readonly IPEndPoint _remote;
        private readonly IPEndPoint _local;

        public ServerConnection(LogMaker.Factory logFactory, Socket socket)
            : base(logFactory)
        {
            _socket = socket;
            _socket.NoDelay = true;
            _socket.SendTimeout = 5000;
            _remote = (IPEndPoint)socket.RemoteEndPoint;
            _local = (IPEndPoint)socket.LocalEndPoint;
        }

        public override IPEndPoint RemoteEndPoint { get { return _remote; } }
        public override IPEndPoint LocalEndPoint { get { return _local; } }

        public override void SendData(byte[] data, int offset, int count)
        {
            lock (_sendLock)
            {
                try
                {
                    while (count > 0)
                    {
                        var sent = _socket.Send(data, offset, count, SocketFlags.None);
                        offset += sent;
                        count -= sent;
                    }
                }
                catch (SocketException)
                {
                    StopReceiving();
                }
                catch (ObjectDisposedException) { }
            }
        }

        public override void Start()
        {
            new Thread(Receive) { IsBackground = true, Name = "GameServer " + _remote }.Start();
        }

        public override void StopReceiving()
        {
            try { _socket.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            _socket.Close();
        }

        private void Receive()
        {
            try
            {
                while (true)
                {
                    var buffer = PrepareReader(256);
                    var received = _socket.Receive(buffer.Data, buffer.Offset, buffer.Count, SocketFlags.None);
                    if (received <= 0) break;
                    ExtendReader(received);
                    ProcessData();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            NotifyClosed();
        }
    }
}
