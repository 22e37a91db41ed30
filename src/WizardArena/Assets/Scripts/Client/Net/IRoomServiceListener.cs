/*
 * Every callback returns void, so the listener only reacts to what it is told: it loads a scene in
 * a given combat state, takes game statistics with or without a window, receives room progress as
 * a count and a time left to wait, and starts or ends a deathmatch.
 */
using System;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;

namespace TorriRex.Client.Net
{
  /// <summary>What the game does on the room events that RoomsService receives.</summary>
  public interface IRoomServiceListener
  {
    void LoadScene(GameScene scene, CombatState state);
    void NoFightingBeforeRestart();
    void FightCancelled();
    void SetGameStats(GameStatistic gameStat, bool showWindow);
    void EndDeathmatch();
    void UpdateShipsPanel();
    void UpdateRoomProgress(int count, TimeSpan leftToWait);
    void StartDeathmatch();
    void ResetGameForCurrentState();
    void Removed();
  }
}
