/*
 * The log levels in order of severity, ending with Disabled.
 */
namespace Unity.Utils
{
   public enum LogLevel {
      Debug,
      Info,
      Warn,
      Error,
      Fatal,
      Disabled
   }
}
