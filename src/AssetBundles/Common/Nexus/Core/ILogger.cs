using System;

namespace Common.Nexus {

  /// <summary>A named log channel, made by a <see cref="LogMaker.Factory"/>.</summary>
  public interface ILogger {
    bool IsDebugEnabled { get; }

    void Debug(string format, params object[] args);
    void Info(string format, params object[] args);
    void Warn(string format, params object[] args);
    void Error(string format, params object[] args);
    void Error(Exception exception, string format, params object[] args);
  }

  public static class LoggerUtils {
    /// <summary>Info with one typed argument (the RPC handlers log failures this way).</summary>
    public static void Info<TArg0>(this ILogger log, string format, TArg0 arg0) {
      log.Info(format, arg0);
    }
  }
}
