/*
 * Adapts one Unity NetworkTransport connection to the IConnection and IDataSender interfaces. It
 * holds the host, connection and channel ids it is given. Outgoing bytes go straight to
 * NetworkTransport.Send. Incoming bytes and disconnects arrive only when the owning connector
 * calls Received and Disconnected, which raise the Data and Closed events.
 */
using System;
using System.Net;
using Common.Net;
using Common.Nexus;
using UnityEngine.Networking;

namespace UnityClient {

  internal class UnityConnection : IConnection, IDataSender {
    private readonly ILogger _log;
    private readonly int _hostId;
    public readonly int Id;
    private readonly int _channelId;
    /// <summary>
    /// Collects incoming bytes across Received calls, and Data handlers are handed this same reader
    /// every time.
    /// </summary>
    readonly ByteReader _reader = new ByteReader(1024);

    public UnityConnection(LogMaker.Factory logFactory, int hostId, int connectionId, int channelId) {
      _log = LogMaker.GetCurrentClassLogger(logFactory);
      _hostId = hostId;
      Id = connectionId;
      _channelId = channelId;
    }

    public event Action<ByteReader> Data;
    public event Action Closed;

    /// <summary>
    /// Both endpoints return fixed values (IPAddress.None with ports 1 and 2) rather than addresses
    /// read from the transport.
    /// </summary>
    public IPEndPoint RemoteEndPoint {
      get { return new IPEndPoint(IPAddress.None, 1); }
    }

    public IPEndPoint LocalEndPoint {
      get { return new IPEndPoint(IPAddress.None, 2); }
    }

    /// <summary>
    /// The bytes are first copied into the writer from ThisThread.Writer(), and that writer's Data
    /// and Count are what get sent. The result flag and error code are only logged, and nothing is
    /// returned to the caller.
    /// </summary>
    public void SendData(byte[] data, int offset, int count) {
      ByteWriter writer = ThisThread.Writer();
      writer.WriteBytes(data, offset, count);
      byte error;
      bool result = NetworkTransport.Send(_hostId, Id, _channelId, writer.Data, writer.Count, out error);
      _log.Debug("Send result: {0}, {1}", result, error);
    }

    /// <summary>
    /// Nothing to start here, because receiving is pumped from outside through Received.
    /// </summary>
    public void Start() {
    }

    /// <summary>
    /// Asks the transport to drop the connection. Closed is not raised here; only Disconnected
    /// raises it.
    /// </summary>
    public void StopReceiving() {
      byte error;
      bool result = NetworkTransport.Disconnect(_hostId, Id, out error);
      _log.Info("Disconnect result: {0}, {1}", result, error);
    }

    internal void Received(byte[] buffer, int size) {
      // PrepareRead(size) runs before BlockCopy writes size bytes starting at _reader.End, and
      // Extend(size) afterwards counts them into the reader, so these three calls must stay in
      // this order.
      _reader.PrepareRead(size);

      System.Buffer.BlockCopy(buffer, 0, _reader.Data, _reader.End, size);

      _reader.Extend(size);
      if (Data != null)
        Data(_reader);
    }

    internal void Disconnected() {
      if (Closed != null)
        Closed();
    }
  }
}
