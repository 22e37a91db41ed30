using System;
using Common.Nexus;

namespace Client.Net {
  /// <summary>
  /// Measures the lag to the server: every Interval it sends a numbered ping stamped with the local time
  /// (through the given send action) and reads the pong's server time. It keeps the last round trip
  /// and the server clock's offset. Started as external, it sends nothing and takes round trips from External().
  /// </summary>
  public class Pinger : IServerDeltaProvider {
    public static readonly TimeSpan Interval = TimeSpan.FromSeconds(2);

    private readonly ILogger _log;
    private readonly Action<Action, TimeSpan> _enqueue;
    private readonly Action<int, DateTime> _send;
    private int _generation;
    private int _serial;
    private bool _waiting;
    private DateTime _sent;

    public Pinger(LogMaker.Factory logFactory, Action<Action, TimeSpan> enqueue, Action<int, DateTime> send) {
      _log = LogMaker.GetClassLogger(logFactory, typeof(Pinger));
      _enqueue = enqueue;
      _send = send;
    }

    /// <summary>The last round trip.</summary>
    public TimeSpan Last { get; private set; }

    public TimeSpan ServerDelta { get; private set; }

    public void Start(bool external) {
      Stop();
      if (!external) Tick(_generation);
    }

    public void Stop() {
      _generation++;
      _waiting = false;
    }

    public void Pong(int serial, DateTime sent, DateTime serverTime) {
      var now = DateTime.UtcNow;
      Last = now - sent;
      ServerDelta = serverTime - (sent + TimeSpan.FromTicks(Last.Ticks / 2));
      if (serial == _serial) _waiting = false;
      _log.Debug("Pong({0}): {1}, delta {2}", serial, Last, ServerDelta);
    }

    /// <summary>A round trip measured by another request, sent at the given local time.</summary>
    public void External(DateTime sent) {
      Last = DateTime.UtcNow - sent;
    }

    public bool IsLagAbove(TimeSpan lag) {
      return Last > lag || (_waiting && DateTime.UtcNow - _sent > lag);
    }

    public DateTime ServerToLocal(DateTime time) {
      return ServerDeltaProviderUtils.ServerToLocal(this, time);
    }

    private void Tick(int generation) {
      if (generation != _generation) return;
      _sent = DateTime.UtcNow;
      _waiting = true;
      _send(++_serial, _sent);
      _enqueue(() => Tick(generation), Interval);
    }
  }
}
