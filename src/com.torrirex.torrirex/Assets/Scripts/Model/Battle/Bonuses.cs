/*
 * Tracks which bonus spots of a battle can be picked up. A spot leaves play when a ship comes near
 * it and comes back after a fixed 20 second sleep. Each pickup queues its respawn time at the back
 * of a deque. Because the sleep is constant, the times grow from front to back, so Tick only
 * checks the front. MakeUnavailable and ApplyUnavailable carry the taken set as byte indices, and
 * spots applied that way get no respawn entry.
 */
namespace TorriRex.Model.Battle {
  using System;
  using System.Collections.Generic;
  using global::Common.Geometry;
  using global::Common.Nexus;
  using TorriRex.Model.Config;

  public class Bonuses {
    public Bonus this[int index] { get { return _bonuses[index]; } }

    private static readonly TimeSpan DefaultSleepTime = TimeSpan.FromSeconds(20);
    private const float BonusRadius = 2;

    private readonly Battle                             _battle;
    private readonly TorriRex.Model.Config.Bonus[]                     _bonuses;
    private readonly bool[]                             _available;
    private readonly Deque<KeyValuePair<DateTime, int>> _respawn = new Deque<KeyValuePair<DateTime, int>>();
    private readonly TimeSpan                           _sleepTime;
  
    public Bonuses(Battle battle, TorriRex.Model.Config.Bonus[] bonuses) {
      _battle = battle;
      _bonuses = bonuses;
      _sleepTime = Bonuses.DefaultSleepTime;
      _available = new bool[_bonuses.Length];
      for(int i = 0; i < _available.Length; ++i) {
        _available[i] = true;
      }
    }

    public int TryPickup(Vector3Net position, float radius) {
      for(int i = 0; i != _bonuses.Length; ++i) {
        if(_available[i]) {
          // Distance is measured only in the horizontal plane, and squared lengths are compared.
          // Example: radius 1 gives a limit of (1 + 2)^2 = 9, so a spot 2.5 away (6.25) is picked.
          Vector3Net delta = position - _bonuses[i].Position;
          delta.Y = 0;
          if(delta.SLength < MathUtils.Sqr(radius + BonusRadius)) {
            _respawn.AddToBack(new KeyValuePair<DateTime, int>(DateTime.UtcNow + _sleepTime, i));
            _available[i] = false;
            // Only the first spot in range is taken, and -1 means none was.
            return i;
          }
        }
      }
      return -1;
    }

    public byte[] MakeUnavailable() {
      var unav = new List<byte>();
      for(int i = 0; i < _available.Length; ++i) {
        if(!_available[i])
          unav.Add((byte) i);
      }
      return unav.ToArray();
    }

    public void ApplyUnavailable(byte[] value) {
      if(value == null) return;
      for(int i = 0; i < value.Length; ++i) {
        _available[value[i]] = false;
        // Reported as picked with no picker and a default bonus.
        _battle.Listener.BonusPicked(ObjectId.None, value[i], default(TorriRex.Model.Config.Bonus));
      }
    }

    internal void Tick(DateTime now) {
      while(_respawn.Count > 0 && _respawn[0].Key <= now) {
        int current = _respawn[0].Value;
        _available[current] = true;
        _respawn.RemoveFromFront();
        _battle.Listener.BonusRecovered(current);
      }
    }

    /// <summary>
    /// Sets the flag only; a queued entry for this index still makes Tick raise BonusRecovered.
    /// </summary>
    public void Recovered(int index) {
      _available[index] = true;
    }

    public bool Available(int index) { return _available[index]; }
  }
}
