/*
 * Sets up Unity's low-level NetworkTransport with one reliable channel and a host limited to one
 * connection, then opens a single client connection and pumps transport events into it. Connect
 * starts the attempt and stores a callback, and Update must then be called repeatedly. Update
 * hands the UnityConnection to the callback on a connect event, forwards received data to it, and
 * on disconnect raises its Closed event and calls the callback with null. A failed Connect also
 * reports null, so callers see null both for a failed attempt and for a lost connection.
 */
using System;
using System.Collections.Generic;
using Common.Net;
using Common.Nexus;
using UnityEngine.Networking;

namespace UnityClient {
  public class UnityConnector {
    private readonly LogMaker.Factory _logFactory;
    private readonly ILogger _log;
    private readonly int _channelId;
    private readonly int _hostId;
    /// <summary>
    /// Set by Connect. Update compares every event's connection id against it, so Connect must run
    /// before any events arrive.
    /// </summary>
    private UnityConnection _connection;
    private Action<IConnection> _callback;
    private readonly List<Uri> _endPoints = new List<Uri>();
    /// <summary>
    /// One receive buffer is reused for every Receive call, and UnityConnection.Received copies out
    /// of it before the next event overwrites it.
    /// </summary>
    readonly byte[] _buffer = new byte[4096];

    public UnityConnector(LogMaker.Factory logFactory) {
      _logFactory = logFactory;
      _log = LogMaker.GetCurrentClassLogger(logFactory);

      var config = new GlobalConfig {
        MaxPacketSize = 65535
      };
      NetworkTransport.Init(config);

      var transportConfig = new ConnectionConfig();
      _channelId = transportConfig.AddChannel(QosType.Reliable);

      // The second argument limits this host to a single connection.
      var topology = new HostTopology(transportConfig, 1);
      _hostId = NetworkTransport.AddHost(topology, 0);
    }

    public void AddEndPoint(Uri ep) {
      _log.Info("AddEndPoint({0})", ep);
      _endPoints.Add(ep);
    }

    public void Connect(Action<IConnection> callback) {
      _log.Info("Connect()");
      _callback = callback;

      byte error;
      // Only the first added endpoint is used, and if none were added, _endPoints[0] throws
      // ArgumentOutOfRangeException.
      int connectionId = NetworkTransport.Connect(_hostId, _endPoints[0].Host, _endPoints[0].Port, 0, out error);
      _log.Info("Connect result: {0}, error: {1}", connectionId, error);

      // The connection object is created even when Connect reports an error. In that case the
      // callback gets null right away; otherwise the callback is called later from Update on
      // ConnectEvent.
      _connection = new UnityConnection(_logFactory, _hostId, connectionId, _channelId);
      if ((NetworkError)error != NetworkError.Ok)
        _callback(null);
    }

    public void Update() {
      // Drains every queued event in one call, stopping only when Receive reports Nothing.
      while (true) {
        int outHostId;
        int connectionId;
        int channelId;
        int receivedSize;
        byte error;

        NetworkEventType networkEvent = NetworkTransport.Receive(out outHostId, out connectionId, out channelId, _buffer, _buffer.Length, out receivedSize, out error);
        if (networkEvent == NetworkEventType.Nothing)
          break;

        _log.Debug("Receive result: {0}, {1}, {2}, {3}, {4}", outHostId, connectionId, channelId, receivedSize, error);

        // Events for any other connection id are skipped, as are event types without a case below.
        if (connectionId == _connection.Id)
          switch (networkEvent) {
            case NetworkEventType.ConnectEvent:
              _log.Debug("ConnectEvent");
              _callback(_connection);
              break;

            case NetworkEventType.DataEvent:
              _log.Debug("DataEvent");
              _connection.Received(_buffer, receivedSize);
              break;

            case NetworkEventType.DisconnectEvent:
              _log.Debug("DisconnectEvent");
              _connection.Disconnected();
              // The same callback that received the connection is called again with null, so it
              // must handle both cases.
              _callback(null);
              break;
          }
      }
    }
  }
}
