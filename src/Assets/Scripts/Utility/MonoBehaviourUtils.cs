/*
 * Provides Component extension methods that filter messages by level and write them to the Unity
 * log, tagged with the component name. The same messages are also sent to the in-game chat console
 * in test builds with console logging on, and to the browser console on the streamed web player.
 * Each level method passes only when both the given level and DevelopManager.UnityLogLevel fall
 * within Debug up to that level, in the order Debug, Info, Warn, Error. Log routes a level to its
 * method and passes the configured level as the message level, so only the configured threshold
 * decides.
 */
using Unity.Utils;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.Chat;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.Utility {
  public static class MonoBehaviourUtils {
    /// <summary>
    /// Builds the slash-separated hierarchy path from the root down; for example, a Button under
    /// Panel under Root gives Root/Panel/Button.
    /// </summary>
    public static string Path(this Transform transform) {
      var path = transform.name;
      for(var parent = transform.parent; parent != null; parent = parent.parent)
        path = parent.name + "/" + path;
      return path;
    }

    private static bool IsDebugAvailable(LogLevel level) { return level == LogLevel.Debug; }
    private static bool IsInfoAvailable(LogLevel level) { return level == LogLevel.Debug || level == LogLevel.Info; }
    private static bool IsWarnAvailable(LogLevel level) { return level == LogLevel.Debug || level == LogLevel.Info || level == LogLevel.Warn; }
    /// <summary>
    /// A Fatal level fails all four checks, so a Fatal threshold suppresses every level.
    /// </summary>
    private static bool IsErrorAvailable(LogLevel level) { return level == LogLevel.Debug || level == LogLevel.Info || level == LogLevel.Warn || level == LogLevel.Error; }

    private static bool _consoleLogEnabled { get { return DevelopManager.TestBuild && DevelopManager.ConsoleLogging; } }
    /// <summary>
    /// Browser mirroring depends only on the platform here, and LogBrowserConsole additionally
    /// requires external calls to be available.
    /// </summary>
    private static bool _browserLogEnabled { get { return DevelopManager.CurrentPlatform == TargetPlatform.WebPlayerStreamed; } }
    
    private static void LogBrowserConsole(string msg) {
      if (DevelopManager.ExternalCallsAvailable) {
        // Calls the JavaScript function named debug in the hosting page, passing the formatted
        // message.
        Application.ExternalCall("debug", msg);
      }
    }

    public static void LogDebug(this Component controller, LogLevel logLevel, string format, params object[] args) {
      // Both the message's own level and the global one must be Debug; for example, a global Info
      // level drops every debug message.
      if(IsDebugAvailable(logLevel) && IsDebugAvailable(DevelopManager.UnityLogLevel)) {
        var msg = string.Format(format, args);
        Debug.LogFormat("DEBUG ({0}): {1}", controller.name, msg);
        if(_consoleLogEnabled) ChatConsoleBase.AddConsoleMessage(msg);
        if(_browserLogEnabled) LogBrowserConsole(msg);
      }
    }
    public static void LogDebug(this Component controller, string format, params object[] args) {
      LogDebug(controller, LogLevel.Debug, format, args);
    }
    
    public static void LogInfo(this Component controller, LogLevel logLevel, string format, params object[] args) {
      if(IsInfoAvailable(logLevel) && IsInfoAvailable(DevelopManager.UnityLogLevel)) {
        var msg = string.Format(format, args);
        // A null controller is written as null in the tag.
        Debug.LogFormat("INFO  ({0}): {1}", controller == null ? "null" : controller.name, msg);
        if(_consoleLogEnabled) ChatConsoleBase.AddConsoleMessage(msg);
        if(_browserLogEnabled) LogBrowserConsole(msg);
      }
    }
    public static void LogInfo(this Component controller, string format, params object[] args) {
      LogInfo(controller, LogLevel.Info, format, args);
    }
    
    public static void LogWarn(this Component controller, LogLevel logLevel, string format, params object[] args) {
      // The message is formatted before the level check, so formatting runs even for warnings that
      // are filtered out.
      string msg = string.Format(format, args);
      if(IsWarnAvailable(logLevel) && IsWarnAvailable(DevelopManager.UnityLogLevel)) {
        Debug.LogWarningFormat("WARN  ({0}): {1}", controller.name, msg);
        if(_consoleLogEnabled) ChatConsoleBase.AddConsoleMessage(msg);
        if(_browserLogEnabled) LogBrowserConsole(msg);
      }
    }
    public static void LogWarn(this Component controller, string format, params object[] args) {
      LogWarn(controller, LogLevel.Warn, format, args);
    }
    
    public static void LogError(this Component controller, LogLevel logLevel, string format, params object[] args) {
      if(IsErrorAvailable(logLevel) && IsErrorAvailable(DevelopManager.UnityLogLevel)) {
        var msg = string.Format(format, args);
        Debug.LogErrorFormat("ERROR ({0}): {1}", controller.name, msg);
        if(_consoleLogEnabled) ChatConsoleBase.AddConsoleMessage(msg);
        if(_browserLogEnabled) LogBrowserConsole(msg);
      }
    }
    public static void LogError(this Component controller, string format, params object[] args) {
      LogError(controller, LogLevel.Error, format, args);
    }

    public static void Log(this Component controller, LogLevel logLevel, string format, params object[] args) {
      switch(logLevel) {
        // For example, with UnityLogLevel set to Warn, an Info message calls LogInfo with Warn,
        // which fails IsInfoAvailable, so nothing is printed.
        case LogLevel.Debug: LogDebug(controller, DevelopManager.UnityLogLevel, format, args); break;
        case LogLevel.Info:  LogInfo(controller, DevelopManager.UnityLogLevel, format, args); break;
        case LogLevel.Warn:  LogWarn(controller, DevelopManager.UnityLogLevel, format, args); break;
        case LogLevel.Error:
        // Fatal messages are reported through LogError and are subject to the Error threshold.
        case LogLevel.Fatal: LogError(controller, DevelopManager.UnityLogLevel, format, args); break;
      }
    }
    public static void Log(this Component controller, string format, params object[] args) {
      // The default level is Warn in test builds and Info otherwise, so under a Warn threshold
      // only test builds print these messages.
      Log(controller, DevelopManager.TestBuild ? LogLevel.Warn : LogLevel.Info, format, args);
    }
  }
}
