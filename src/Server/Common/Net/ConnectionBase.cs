/*
 * Keeps one receive buffer for a derived connection: the subclass gets space with PrepareReader,
 * marks the bytes it filled with ExtendReader, then calls ProcessData so the Data listeners read
 * from that buffer. NotifyClosed raises Closed.
 */
using System;
using System.Net;
using Common.Nexus;

namespace Common.Net
{
    /// <summary>Keeps the receive buffer of a connection and passes what arrives to the Data listeners.</summary>
    public abstract class ConnectionBase : IConnection
    {
        private readonly ILogger _log;
        private readonly ByteReader _reader = new ByteReader(1024);

        protected ConnectionBase(LogMaker.Factory logFactory)
        {
            _log = LogMaker.GetClassLogger(logFactory, typeof(ConnectionBase));
        }

        public event Action<ByteReader> Data;
        public event Action Closed;

        public abstract IPEndPoint RemoteEndPoint { get; }
        public abstract IPEndPoint LocalEndPoint { get; }

        public abstract void SendData(byte[] data, int offset, int count);
        public abstract void Start();
        public abstract void StopReceiving();

        protected ByteView PrepareReader(int min)
        {
            return _reader.PrepareRead(min);
        }

        protected void ExtendReader(int len)
        {
            _reader.Extend(len);
        }

        protected void ProcessData()
        {
            // Copied to a local first, so a listener removed on another thread between the check
            // and the call cannot leave it null.
            var handler = Data;
            if(handler == null)
            {
                return;
            }
            // An exception thrown by a listener is logged and swallowed, so the caller that fed
            // the bytes keeps running.
            try
            {
                handler(_reader);
            }
            catch(Exception e)
            {
                _log.Error(e, "ProcessData failure");
            }
        }

        protected void NotifyClosed()
        {
            var handler = Closed;
            if(handler != null)
            {
                handler();
            }
        }
    }
}
