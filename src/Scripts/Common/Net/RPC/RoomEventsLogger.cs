/*
 * Turns each IRoomEvents callback into one text line added to the supplied feed instead of acting
 * on it. Every method builds the same shape: the interface and method name, the bracketed _id when
 * it does not report Empty, then the arguments in parentheses separated by ", ", each written with
 * StringBuilder.Append. Methods without arguments still write an empty pair of parentheses, for
 * example "IRoomEvents.Removed()" when _id reports Empty.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using Common.Nexus;

namespace TorriRex.Common.Net.RPC {

public sealed class RoomEventsLogger: IRoomEvents
{
  private ICollection<string> _feed;
  private ObjectId _id;
  public RoomEventsLogger(ICollection<string> feed, ObjectId id) 
  {
    _feed = feed;
    _id = id;
  }
  
  /// <summary>
  /// Leaves _id at its default value, so whether lines carry a bracketed id depends on that
  /// default's Empty check.
  /// </summary>
  public RoomEventsLogger(ICollection<string> feed) 
  {
    _feed = feed;
  }
  
  public static RoomEventsLogger Instantiate(ICollection<string> feed, ObjectId id)
  {
    return new RoomEventsLogger(feed, id);
  }
  
  public static RoomEventsLogger Instantiate(ICollection<string> feed)
  {
    return new RoomEventsLogger(feed);
  }

  
  public void ChangeRoomReply(JoinRoomData data)
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.ChangeRoomReply");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    // Model objects are written through their ToString, so the line shows only what JoinRoomData's
    // ToString returns.
    sb.Append(data);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void JoinRoomReply(JoinRoomData data)
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.JoinRoomReply");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    sb.Append(data);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void FightCancelled()
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.FightCancelled");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void GameStats(GameStatistic statistics, bool show)
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.GameStats");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    sb.Append(statistics);
    sb.Append(", ");
    // A bool is appended as True or False.
    sb.Append(show);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void Summary(GameStatistic statistics)
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.Summary");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    sb.Append(statistics);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void StartNewDeathmatchGame(DateTime stop)
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.StartNewDeathmatchGame");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    // A DateTime is appended through ToString, so its text follows the current culture.
    sb.Append(stop);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void Removed()
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.Removed");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void SetBreaking(ObjectId userId, ShipId shipId, DateTime repairTime)
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.SetBreaking");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    sb.Append(userId);
    sb.Append(", ");
    // An enum is appended as its member name, or as the plain number when no member matches the
    // value.
    sb.Append(shipId);
    sb.Append(", ");
    sb.Append(repairTime);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void RoomProgress(int count, TimeSpan leftToWait)
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.RoomProgress");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    sb.Append(count);
    sb.Append(", ");
    // A TimeSpan is appended in its constant format, so a wait of five seconds reads 00:00:05.
    sb.Append(leftToWait);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void RoomsCombined(IEnumerable<RoomInfo> rooms)
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.RoomsCombined");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    // The sequence is not enumerated. Append writes the object's ToString, which for arrays and
    // List<T> is the type name rather than the rooms.
    sb.Append(rooms);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void NoFightingBeforeRestart()
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.NoFightingBeforeRestart");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    sb.Append(")");
    _feed.Add(sb.ToString());
  }

  public void Pong(int serial, DateTime sent, DateTime serverTime)
  {
    var sb = new StringBuilder();
    sb.Append("IRoomEvents.Pong");
    if (!_id.Empty) {
      sb.Append("[");
      sb.Append(_id);
      sb.Append("]");
    }
    sb.Append("(");
    // The serial is written as a decimal integer, and both times follow in argument order through
    // the same culture-dependent DateTime text.
    sb.Append(serial);
    sb.Append(", ");
    sb.Append(sent);
    sb.Append(", ");
    sb.Append(serverTime);
    sb.Append(")");
    _feed.Add(sb.ToString());
  }


}
}
