/*
 * Converts times between local and server clocks by adding or subtracting the provider's
 * ServerDelta.
 */
using System;

namespace Client.Net {
  public static class ServerDeltaProviderUtils {
    public static DateTime LocalToServer(this IServerDeltaProvider provider, DateTime time) {
      // MinValue and MaxValue pass through unchanged, so the shift cannot push them beyond
      // DateTime's range.
      if (time == DateTime.MinValue || time == DateTime.MaxValue) return time;
      return time + provider.ServerDelta;
    }

    public static DateTime ServerToLocal(this IServerDeltaProvider provider, DateTime time) {
      if (time == DateTime.MinValue || time == DateTime.MaxValue) return time;
      return time - provider.ServerDelta;
    }
  }
}
