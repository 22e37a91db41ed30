/*
 * Adds an Enqueue overload that queues an action with zero delay.
 */
using System;

namespace Client.Net {
  public static class ClientContextBaseUtils {
    public static void Enqueue(this IClientContextBase context, Action action) {
      context.Enqueue(action, TimeSpan.Zero);
    }
  }
}
