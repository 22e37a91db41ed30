/*
 * Builds loggers through a caller-supplied factory. Each logger is named after a given type's full
 * name, or after the class that called GetCurrentClassLogger, which is found by walking the stack.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Common.Nexus {

  public class LogMaker {

    public delegate Common.Nexus.ILogger Factory(string name);

    public static Common.Nexus.ILogger GetClassLogger(Factory factory, Type type) {
      return factory(type.FullName);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static Common.Nexus.ILogger GetCurrentClassLogger(Factory factory) {
      string className = GetCurrentClassLoggerName();
      return factory(className);
    }

    /// <summary>
    /// NoInlining keeps this method and its caller as real frames, so the frame walk below starts
    /// from a known place.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetCurrentClassLoggerName() {
      MethodBase currentMethod;
      Type classType;
      // Starts one frame up, past this method, and keeps climbing while the frame's class is in
      // mscorlib or is LogMaker itself, so GetCurrentClassLogger is passed over.
      int framesToSkip = 1;

      do {
        StackFrame frame = new StackFrame(framesToSkip, false);
        currentMethod = frame.GetMethod();
        classType = currentMethod.DeclaringType;

        // A method with no declaring type gives its own name as the logger name.
        if (classType == null) {
          return currentMethod.Name;
        }

        framesToSkip++;
      } while (classType.Module.Name.Equals("mscorlib.dll", StringComparison.OrdinalIgnoreCase)
               || classType == typeof(LogMaker));

      return classType.FullName;
    }
  }
}
