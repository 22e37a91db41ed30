using System;
using System.Collections.Generic;
using Common.Net;
using Common.Nexus;

namespace Client.Net {
  /// <summary>
  /// Signs in on each connection. Once connected the client sends packet 0: [7-bit client version]
  /// [application][AuthData]; until signed in the session passes every packet here, and the server
  /// answers [7-bit AuthResult] and, on success, [ObjectId of the user]. Success makes the session
  /// active; any other answer, or a lost connection before one, is reported by Authed and closes it.
  /// </summary>
  public class AuthService : IAuthenticationEvents {
    public const int SignInPacket = 0;

    private readonly ILogger _log;
    private readonly Session _session;
    private readonly int _clientVersion;
    private readonly string _application;
    private bool _awaiting;

    public AuthData Data;

    public ObjectId User { get; private set; }

    public event Action<AuthResult> Authed;
    /// <summary>The connection of a signed-in session was lost.</summary>
    public event Action Closed;

    internal AuthService(LogMaker.Factory logFactory, Session session, int clientVersion, string application) {
      _log = LogMaker.GetClassLogger(logFactory, typeof(AuthService));
      _session = session;
      _clientVersion = clientVersion;
      _application = application;
      session.ListenInactivePacket(HandleReply);
      session.Connected += SendCredentials;
      session.Disconnected += HandleDisconnected;
    }

    internal void Connect() {
      _session.Active = false;
      _awaiting = true;
      _session.Connect();
    }

    private void SendCredentials() {
      _log.Info("SendCredentials({0})", Data);
      var writer = PacketUtils.PacketWriter();
      writer.Write7BitEncodedInt(_clientVersion);
      writer.WriteString(_application);
      AuthDataIo.WriteAuthData(writer, Data);
      _session.SendPacket(SignInPacket, writer);
    }

    private void HandleReply(ByteReader reader) {
      if (!_awaiting) {
        _log.Error("Unexpected packet before sign-in");
        return;
      }
      _awaiting = false;
      var result = (AuthResult)reader.Read7BitEncodedInt();
      _log.Info("Authed: {0}", result);
      if (result == AuthResult.Success) {
        User = reader.ReadObjectId();
        _session.Active = true;
      }
      if (Authed != null) Authed(result);
      if (result != AuthResult.Success) _session.Disconnect();
    }

    private void HandleDisconnected() {
      var wasActive = _session.Active;
      _session.Active = false;
      if (_awaiting) {
        _awaiting = false;
        _log.Info("Connection failed");
        if (Authed != null) Authed(AuthResult.ConnectionFailure);
      } else if (wasActive) {
        _log.Info("Connection closed");
        if (Closed != null) Closed();
      }
    }

    #region IAuthenticationEvents

    void IAuthenticationEvents.LinkCode(byte[] code, DateTime expires) {
      _log.Info("LinkCode({0}, {1})", Output.Bytes(code), expires);
    }

    void IAuthenticationEvents.OtherIds(IList<ObjectId> ids) {
      _log.Info("OtherIds({0})", Output.Enumerable(ids));
    }

    void IAuthenticationEvents.Switched(ObjectId id, byte[] token) {
      _log.Info("Switched({0})", id);
      User = id;
    }

    void IAuthenticationEvents.Friends(int command, IList<KeyValuePair<string, ObjectId>> friends) {
      _log.Info("Friends({0}, {1})", command, friends.Count);
    }

    void IAuthenticationEvents.SwitchFailed(ObjectId id) {
      _log.Warn("SwitchFailed({0})", id);
    }

    #endregion
  }
}
