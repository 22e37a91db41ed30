/*
 * Tracks the player's room and battle lifecycle on the client. Matchmaking requests go out through
 * the garage-room proxy, in-battle requests through the combat-room proxy, and server room events
 * come back through the IRoomEvents members. Those events update BattleId, TimeForGame and
 * AwaitingFight, drive the battle held by Mediator.Battle, and are forwarded to Listener. Listener
 * must be set before any room event arrives. Server times are converted through Mediator.Battle
 * before being stored.
 */
using System;
using System.Collections.Generic;
using Common.Nexus;
using TorriRex.Common.Net;
using TorriRex.Common.Net.RPC;
using TorriRex.Model;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Client.Net
{
  public class RoomsService : ServiceBase, IRoomEvents
  {
    public ObjectId BattleId { get; private set; }
    private readonly ILogger _log;
    private readonly IGarageRoom _garageRoom;
    private readonly ICombatRoom _combatRoom;
    public DateTime TimeForGame { get; private set; }
    /// <summary>
    /// Set by Fight and cleared only when the server answers with a join, a cancellation or
    /// NoFightingBeforeRestart. CancelFight does not clear it.
    /// </summary>
    public bool AwaitingFight {get; private set; }
    public IRoomServiceListener Listener;
    internal RoomsService(Mediator mediator)
      : base(mediator)
    {
      _log = LogMaker.GetCurrentClassLogger(mediator.LogFactory);
      _garageRoom = new GarageRoomProxy(Session, ObjectId.None);
      _combatRoom = new CombatRoomProxy(Session, ObjectId.None);
      Session.ListenHandler(4, new RoomEventsHandler(this, _log));
      TimeForGame = DateTime.MinValue;
      AwaitingFight = false;
    }

    #region Events
    
    public event Action EndTimeChanged;

    #endregion
    /// <summary>
    /// The battle is created from the scene's map config before the listener loads the scene.
    /// ChangeRoomReply is handled through this same path.
    /// </summary>
    void IRoomEvents.JoinRoomReply(JoinRoomData data)
    {
      _log.Info("JoinRoomReply({0})", data);
      BattleId = data.Id;
      TimeForGame = Mediator.Battle.ServerToLocal(data.EndTime);
      CreateBattle( data.Scene );
      Listener.LoadScene(data.Scene, data.CurrentState);
      AwaitingFight = false;
    }

    void IRoomEvents.NoFightingBeforeRestart()
    {
        _log.Info("NoFightingBeforeRestart()");
        Listener.NoFightingBeforeRestart();
        AwaitingFight = false;
    }

    void IRoomEvents.Pong(int serial, DateTime sent, DateTime serverTime)
    {
      Mediator.Battle.Pong(serial, sent, serverTime);
    }

    void IRoomEvents.FightCancelled()
    {
      _log.Info("FightCancelled()");
      Listener.FightCancelled();
      AwaitingFight = false;
    }

    void IRoomEvents.GameStats(GameStatistic gameStat, bool showWindow)
    {
      _log.Debug("GameStats({0}, {1})", gameStat, showWindow);
      Listener.SetGameStats(gameStat, showWindow);
      SetEndTime(gameStat.StateEndTime);
    }

    void IRoomEvents.Summary(GameStatistic stat)
    {
      _log.Info("Summary({0})", stat);
      SetEndTime(stat.StateEndTime);
      ((IRoomEvents)this).GameStats(stat, true);
      Mediator.Battle.Stop();
      Listener.EndDeathmatch();
    }

    void IRoomEvents.SetBreaking(ObjectId myId, ShipId shipId, DateTime repairTime)
    {
      // Events naming another player's id are logged and ignored, leaving the ships untouched.
      if ( myId != User.Id )
      {
        _log.Error("bad id {0} {1}", myId, User.Id);
        return;
      }
      repairTime = ServerToLocal( repairTime );
      _log.Info("SetBreaking({0}, {1})", repairTime, repairTime - DateTime.UtcNow);
      User.Ships[shipId].RepairTime = repairTime;
      Listener.UpdateShipsPanel();
    }
    
    void IRoomEvents.RoomProgress(int count, TimeSpan leftToWait)
    {
      _log.Info("RoomProgress({0}, {1})", count, leftToWait);
      Listener.UpdateRoomProgress(count, leftToWait);
    }

    void IRoomEvents.RoomsCombined(IEnumerable<RoomInfo> rooms)
    {
      _log.Info("RoomsCombined({0})", new object[] { Output.Enumerable(rooms) });
    }

    void IRoomEvents.ChangeRoomReply(JoinRoomData data)
    {
      ((IRoomEvents)this).JoinRoomReply(data);
    }

    void IRoomEvents.StartNewDeathmatchGame(DateTime stop)
    {
      stop = Mediator.Battle.ServerToLocal(stop);
      _log.Info("StartNewDeathmatchGame({0})", stop);
      Listener.StartDeathmatch();
      Listener.ResetGameForCurrentState();
      TimeForGame = stop;
    }

    void IRoomEvents.Removed()
    {
      if ( Mediator.Battle.Battle != null )
        Mediator.Battle.Battle.Clear();
      Listener.Removed();
    }

    public void JoinByScene(GameScene scene)
    {
      _garageRoom.JoinByScene( scene, 0, 0 );
    }

    /// <summary>
    /// The debug path joins a random scene with the given bot count and base rating instead of
    /// normal matchmaking. Either way, AwaitingFight turns on.
    /// </summary>
    public void Fight(bool debug, int bots, int baseRating)
    {
      if ( debug )
        _garageRoom.JoinByScene(GameScene.Random, bots, baseRating );
      else
        _garageRoom.Fight();
      AwaitingFight = true;
    }

    public void CancelFight()
    {
      _garageRoom.CancelFight();
    }

    public void Exit()
    {
      if ( Mediator.Battle.Battle != null )
        Mediator.Battle.Stop();
      _combatRoom.Exit();
    }

    public void RequestStats()
    {
      _combatRoom.GameStats();
    }

    public void Ready()
    {
      _log.Info("Ready()");
      _combatRoom.Ready();
    }

    public bool ForceRespawn()
    {
      // Needs an active battle, because the cost is read from it. The cost is paid from the local
      // wallet first, and the request is sent with that same cost only if the payment succeeded.
      var cost = Mediator.Battle.Battle.ForceRespawnCost;
      if (User.Wallet.PayCost(cost, MoneyOperation.Respawn, (int)User.CurrentShipId))
      {
        _combatRoom.ForceRespawn(cost);
        return true;
      }
      return false;
    }
    
    /// <summary>
    /// Calls through here raise EndTimeChanged. JoinRoomReply and StartNewDeathmatchGame assign
    /// TimeForGame directly and raise no event.
    /// </summary>
    private void SetEndTime(DateTime serverTime)
    {
      TimeForGame = Mediator.Battle.ServerToLocal(serverTime);
      if (EndTimeChanged != null)
        EndTimeChanged();
    }

    private void CreateBattle(GameScene scene)
    {
      // Looks the scene up in the config maps, so Config must be loaded before a join reply
      // arrives.
      var map = Mediator.Garage.Config.Maps[scene];
      Mediator.Battle.CreateBattle(false, map.BattleInfo);
    }
    internal void Ping( int serial, DateTime now )
    {
      _combatRoom.Ping(serial, now);
    }
  }
}
