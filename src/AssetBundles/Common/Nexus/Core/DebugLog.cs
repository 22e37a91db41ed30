namespace Common.Nexus.DebugLog {

  /// <summary>The shared debug channel; the client sets it on start (Share: DebugLog.Log = LogFactory("DebugLog")).</summary>
  public static class DebugLog {
    public static ILogger Log;
  }
}
