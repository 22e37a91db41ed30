/*
 * Fans each IRoomEvents callback out to two implementations, calling _pipe1 and then _pipe2 with
 * the same arguments, so a RoomEventsLogger can run alongside another handler. The order is fixed
 * for every call: _pipe2 sees an event only after _pipe1 has returned, and if _pipe1 throws,
 * _pipe2 misses that event.
 */
using System;
using System.Collections.Generic;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using Common.Nexus;

namespace TorriRex.Common.Net.RPC {

public sealed class RoomEventsTee: IRoomEvents
{
  private IRoomEvents _pipe1;
  private IRoomEvents _pipe2;
  /// <summary>
  /// Stores both targets as given and dereferences them on each forwarded call, so a null pipe
  /// fails at the first event rather than here.
  /// </summary>
  public RoomEventsTee(IRoomEvents pipe1, IRoomEvents pipe2) 
  {
    _pipe1 = pipe1;
    _pipe2 = pipe2;
  }
  
  public static RoomEventsTee Instantiate(IRoomEvents pipe1, IRoomEvents pipe2)
  {
    return new RoomEventsTee(pipe1, pipe2);
  }

  
  public void ChangeRoomReply(JoinRoomData data)
  {
    _pipe1.ChangeRoomReply(data);
    _pipe2.ChangeRoomReply(data);
  }

  public void JoinRoomReply(JoinRoomData data)
  {
    _pipe1.JoinRoomReply(data);
    _pipe2.JoinRoomReply(data);
  }

  public void FightCancelled()
  {
    _pipe1.FightCancelled();
    _pipe2.FightCancelled();
  }

  public void GameStats(GameStatistic statistics, bool show)
  {
    _pipe1.GameStats(statistics, show);
    _pipe2.GameStats(statistics, show);
  }

  public void Summary(GameStatistic statistics)
  {
    _pipe1.Summary(statistics);
    _pipe2.Summary(statistics);
  }

  public void StartNewDeathmatchGame(DateTime stop)
  {
    _pipe1.StartNewDeathmatchGame(stop);
    _pipe2.StartNewDeathmatchGame(stop);
  }

  public void Removed()
  {
    _pipe1.Removed();
    _pipe2.Removed();
  }

  public void SetBreaking(ObjectId userId, ShipId shipId, DateTime repairTime)
  {
    _pipe1.SetBreaking(userId, shipId, repairTime);
    _pipe2.SetBreaking(userId, shipId, repairTime);
  }

  public void RoomProgress(int count, TimeSpan leftToWait)
  {
    _pipe1.RoomProgress(count, leftToWait);
    _pipe2.RoomProgress(count, leftToWait);
  }

  public void RoomsCombined(IEnumerable<RoomInfo> rooms)
  {
    // The same sequence is handed to both pipes, so if it is produced lazily, each pipe that
    // enumerates it runs the enumeration again.
    _pipe1.RoomsCombined(rooms);
    _pipe2.RoomsCombined(rooms);
  }

  public void NoFightingBeforeRestart()
  {
    _pipe1.NoFightingBeforeRestart();
    _pipe2.NoFightingBeforeRestart();
  }

  public void Pong(int serial, DateTime sent, DateTime serverTime)
  {
    _pipe1.Pong(serial, sent, serverTime);
    _pipe2.Pong(serial, sent, serverTime);
  }


}
}
