using System;
using System.Net;
using Common.Nexus;

namespace Common.Net
{
    /// <summary>A byte stream to the other side: Data gives the reader holding what has arrived so far.</summary>
    public interface IConnection : IDataSender
    {
        event Action<ByteReader> Data;
        event Action Closed;

        IPEndPoint RemoteEndPoint { get; }
        IPEndPoint LocalEndPoint { get; }

        void Start();
        void StopReceiving();
    }
}
