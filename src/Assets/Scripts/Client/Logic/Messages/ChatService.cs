/*
 * Relays the player's chat actions to the server and applies the server's chat events here.
 * Entering a room, muting and complaining go through the user-base proxy, while messages go
 * through the chat proxy. Each complaint gets a number, so the server's reply can find its
 * callback. Incoming messages are built by the mediator's factory and stored in a capped
 * MessageList. A mute of the signed-in user is also passed to the mediator before the Muted event
 * fires.
 */
using System;
using System.Collections.Generic;
using Common.Net;
using Common.Net.RPC;
using Common.Nexus;
using Model.Messages;
using TorriRex.Model.Users;

namespace Client.Net {
  /// <summary>
  /// The chat: entering a room, sending, muting and complaining go to the server (IChat, IUserBase);
  /// its events (IChatEvents) fill Messages and report mutes.
  /// </summary>
  public class ChatService : IChatEvents {
    /// <summary>
    /// Once Messages holds more than this many items, each new message drops one from the front.
    /// </summary>
    private const int Capacity = 200;

    private readonly ILogger _log;
    private readonly MediatorBase _mediator;
    private readonly IChat _server;
    private readonly IUserBase _user;
    /// <summary>
    /// Pending complaint callbacks, keyed by the command number sent with the complaint; an entry
    /// is removed when its reply arrives.
    /// </summary>
    private readonly Dictionary<int, Action<ComplaintReply>> _complaints = new Dictionary<int, Action<ComplaintReply>>();
    private int _complaintSerial;

    public readonly MessageList Messages = new MessageList(Capacity);

    public int MaxMessageLength { get; private set; }

    /// <summary>Who was muted, until when, by whom.</summary>
    public event Action<ObjectId, DateTime, ObjectId> Muted;

    public ChatService(MediatorBase mediator, IChat server, IUserBase user) {
      _log = LogMaker.GetClassLogger(mediator.LogFactory, typeof(ChatService));
      _mediator = mediator;
      _server = server;
      _user = user;
    }

    public void Enter(int room) {
      _user.EnterChat(room);
    }

    public void Message(string text) {
      _server.Message(text);
    }

    public void Mute(ObjectId victim, DateTime until) {
      _user.Mute(victim, until);
    }

    public void Complaint(ObjectId victim, Action<ComplaintReply> callback) {
      // The pre-increment makes the first command 1, the next 2, and so on, so each pending
      // complaint has its own key.
      var command = ++_complaintSerial;
      _complaints[command] = callback;
      _user.SendComplaint(command, victim);
    }

    #region IChatEvents

    void IChatEvents.Options(int maxMessageLen) {
      MaxMessageLength = maxMessageLen;
    }

    void IChatEvents.Message(StoredMessage message) {
      Messages.Add(_mediator.MessageFactory.CreateMessage(message));
    }

    void IChatEvents.Muted(ObjectId userId, DateTime until, ObjectId operatorId) {
      _log.Info("Muted({0}, {1}, {2})", userId, until, operatorId);
      // Only the signed-in user's own mute reaches the mediator; mutes of others are only reported
      // through Muted.
      if (userId == _mediator.Auth.User) _mediator.Muted(until);
      if (Muted != null) Muted(userId, until, operatorId);
    }

    void IChatEvents.ComplaintReply(int complaintId, ComplaintReply result) {
      _log.Info("ComplaintReply({0}, {1})", complaintId, result);
      Action<ComplaintReply> callback;
      // A reply whose number has no pending entry, because it is unknown or already answered, is
      // only logged; a null callback is removed without being called.
      if (_complaints.TryGetValue(complaintId, out callback)) {
        _complaints.Remove(complaintId);
        if (callback != null) callback(result);
      }
    }

    #endregion
  }
}
