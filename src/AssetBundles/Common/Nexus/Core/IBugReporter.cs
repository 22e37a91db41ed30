/*
 * Defines a sink for bug messages, plus extension overloads that build the message before passing
 * it to Report. The text goes through string.Format with one to three typed arguments, or with any
 * number through the params overload.
 */
namespace Common.Nexus {

  public interface IBugReporter {
    void Report(string message);
  }

  public static class BugReporterUtils {

    /// <summary>
    /// The message goes through unformatted, so braces in it need no escaping.
    /// </summary>
    public static void BugReport(this IBugReporter service, string message) {
      service.Report(message);
    }

    public static void BugReport<TArg1>(this IBugReporter service, string format, TArg1 arg1) {
      service.Report(string.Format(format, arg1));
    }

    public static void BugReport<TArg1, TArg2>(
      this IBugReporter service,
      string format,
      TArg1 arg1,
      TArg2 arg2
    ) {
      service.Report(string.Format(format, arg1, arg2));
    }

    public static void BugReport<TArg1, TArg2, TArg3>(
      this IBugReporter service,
      string format,
      TArg1 arg1,
      TArg2 arg2,
      TArg3 arg3
    ) {
      service.Report(string.Format(format, arg1, arg2, arg3));
    }

    /// <summary>
    /// A format item whose index is past the end of args makes string.Format throw FormatException.
    /// </summary>
    public static void BugReport(this IBugReporter service, string format, params object[] args) {
      service.Report(string.Format(format, args));
    }
  }
}
