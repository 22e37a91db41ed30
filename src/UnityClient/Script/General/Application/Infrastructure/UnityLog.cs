/*
 * Builds LogMaker factories whose loggers write to Unity's console. Each logger keeps its name and
 * minimum level and drops calls below that level. Debug and Info go to Debug.Log, Warn to
 * LogWarning, and both Error forms to LogError.
 */
using System;
using Common.Nexus;
using UnityEngine;

namespace Unity.Utils
{
   /// <summary>Log channels for the engine-free code (network, model) that write to Unity's log from the given level up.</summary>
   public static class UnityLog
   {
      public static LogMaker.Factory Factory(LogLevel level)
      {
         // Each channel name gets its own Logger, and all of them share the level given here.
         return name => new Logger(name, level);
      }

      private class Logger : Common.Nexus.ILogger
      {
         private readonly string _name;
         private readonly LogLevel _level;

         public Logger(string name, LogLevel level)
         {
            _name = name;
            _level = level;
         }

         public bool IsDebugEnabled { get { return _level <= LogLevel.Debug; } }

         public void Debug(string format, params object[] args)
         {
            if (_level <= LogLevel.Debug)
               UnityEngine.Debug.Log(Line("DEBUG", format, args));
         }

         public void Info(string format, params object[] args)
         {
            if (_level <= LogLevel.Info)
               UnityEngine.Debug.Log(Line("INFO ", format, args));
         }

         public void Warn(string format, params object[] args)
         {
            if (_level <= LogLevel.Warn)
               UnityEngine.Debug.LogWarning(Line("WARN ", format, args));
         }

         public void Error(string format, params object[] args)
         {
            if (_level <= LogLevel.Error)
               UnityEngine.Debug.LogError(Line("ERROR", format, args));
         }

         public void Error(Exception exception, string format, params object[] args)
         {
            // The exception's text (type, message, stack) is appended after a colon.
            if (_level <= LogLevel.Error)
               UnityEngine.Debug.LogError(Line("ERROR", format, args) + ": " + exception);
         }

         private string Line(string level, string format, object[] args)
         {
            // With no arguments the format is used as it stands, so braces in a plain message
            // cannot make string.Format throw: Info("a {b}") logs "INFO  [name] a {b}".
            return string.Format("{0} [{1}] {2}", level, _name, args.Length == 0 ? format : string.Format(format, args));
         }
      }
   }
}
