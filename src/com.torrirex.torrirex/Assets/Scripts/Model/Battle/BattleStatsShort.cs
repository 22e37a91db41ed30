/*
 * Holds the compact per-player result that BattleStats.MakeShort builds, and orders players for
 * placing. PlaceComparer works on any IBattleStats, so full and short stats sort the same way:
 * more kills first, then fewer deaths, then more damage.
 */
namespace TorriRex.Model.Battle {
  using global::Common.Geometry;
  using global::Common.Nexus;
  using TorriRex.Model.Config;
  using TorriRex.Model.Boat;

  public class BattleStatsShort : IBattleStats {
    public ObjectId Id;
    public ShipId   Ship;
    public string   Nick;
    public int      MoneyEarned;
    public int      StarsEarned;
    public bool     CanChangeRoom;

    public int KillCount { get; set; }
    public int DeathCount { get; set; }
    public float DamageDealt { get; set; }

    public override string ToString() {
      return string.Format("{{Id: {0}, nick: {1}, killCount: {2}, deathCount: {3}, damageDealt: {4}, moneyEarned: {5}, starsEarned: {6}, canChangeRoom: {7}}}", Id, Nick, KillCount, DeathCount, DamageDealt, MoneyEarned, StarsEarned, CanChangeRoom);
    }
  }

  public static class BattleStatsUtils {
    public static int PlaceComparer(IBattleStats p1, IBattleStats p2) {
      // A negative result puts p1 first: 5 kills against 3 gives 3 - 5 = -2.
      if (p1.KillCount != p2.KillCount) return p2.KillCount - p1.KillCount; // first by kills
      if (p1.DeathCount != p2.DeathCount) return p1.DeathCount - p2.DeathCount; // second by deaths
      // then by damage
      if (p1.DamageDealt != p2.DamageDealt) return (int) p2.DamageDealt - (int) p1.DamageDealt;
      // Also reached when the damage values differ by less than a whole unit, since 10.2 and 10.9
      // both truncate to 10.
      return 0; // users are equal
    }
  }
}
