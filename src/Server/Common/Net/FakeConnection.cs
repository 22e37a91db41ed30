/*
 * A connection with no socket behind it. It drops event subscriptions, reports IPAddress.None with
 * port 0 for both ends, and does nothing on Start or StopReceiving. Each outgoing payload is
 * logged as a warning and not sent.
 */
using System;
using System.Net;
using Common.Nexus;

namespace Common.Net
{
    public class FakeConnection : IConnection, IDataSender
    {
        private readonly ILogger _log;

        public FakeConnection(LogMaker.Factory logFactory)
        {
            _log = LogMaker.GetClassLogger(logFactory, typeof(FakeConnection));
        }

        /// <summary>
        /// Handlers are discarded, so Data and Closed never fire.
        /// </summary>
        public event Action<ByteReader> Data
        {
            add { }
            remove { }
        }

        public event Action Closed
        {
            add { }
            remove { }
        }

        public IPEndPoint RemoteEndPoint
        {
            get { return new IPEndPoint(IPAddress.None, 0); }
        }

        public IPEndPoint LocalEndPoint
        {
            get { return new IPEndPoint(IPAddress.None, 0); }
        }

        public void SendData(byte[] data, int offset, int count)
        {
            _log.Warn("SendData({0})", Output.Bytes(data, offset, count));
        }

        public void SendPacket(int code, byte[] data, int offset, int count)
        {
            _log.Warn("SendPacket({0}, {1})", code, Output.Bytes(data, offset, count));
        }

        public void Start()
        {
        }

        public void StopReceiving()
        {
        }
    }
}
