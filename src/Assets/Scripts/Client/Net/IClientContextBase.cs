using System;
using Common.Net;
using Common.Nexus;
using LocalStorage;

namespace Client.Net {
  /// <summary>What the client's network layer needs from its host: logs, a connection, the main-loop queue, storage.</summary>
  public interface IClientContextBase {
    /// <summary>True when network callbacks must be passed to the main loop through Enqueue.</summary>
    bool RequiresEnqueue { get; }

    LogMaker.Factory CreateLogFactory();
    void Connect(Action<IConnection, string> callback);
    void Enqueue(Action action, TimeSpan delay);
    IStorage CreateStorage();
  }
}
