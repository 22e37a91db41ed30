using System;

namespace Client.Net {
  /// <summary>Server clock minus the local clock.</summary>
  public interface IServerDeltaProvider {
    TimeSpan ServerDelta { get; }
  }
}
