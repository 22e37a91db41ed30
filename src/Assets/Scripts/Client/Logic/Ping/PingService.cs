/*
 * Runs a Pinger over the mediator's session. Pinging starts after a successful auth and stops on
 * entry or disconnect, and each pong packet is parsed and handed back to the Pinger.
 */
using System;
using Common.Nexus;
using Common.Net;

namespace Client.Net {
  public class PingService {
    private readonly MediatorBase _mediator;
    private readonly int _pingCode;
    private readonly Pinger _pinger;

    public PingService(MediatorBase mediator, AuthService auth, int pingCode, int pongCode) {
      _mediator = mediator;
      _pingCode = pingCode;
      _pinger = new Pinger(_mediator.LogFactory, _mediator.Enqueue, SendPing);
      _mediator.Enter += _pinger.Stop;
      _mediator.Session.ListenPacket(pongCode, HandlePong);
      _mediator.Session.Disconnected += _pinger.Stop;
      auth.Authed += Authed;
    }

    public void External(DateTime sent) {
      _pinger.External(sent);
    }

    public bool IsLagAbove(TimeSpan lag) {
      return _pinger.IsLagAbove(lag);
    }

    private void Authed(AuthResult result) {
      // Any other auth result leaves the pinger idle.
      if(result == AuthResult.Success) _pinger.Start(false);
    }

    /// <summary>
    /// The ping payload is the serial, then the send time. HandlePong reads the serial, the client
    /// time and then the server time, in that order.
    /// </summary>
    private void SendPing(int serial, DateTime now) {
      ByteWriter writer = PacketUtils.PacketWriter();
      writer.Write7BitEncodedInt(serial);
      writer.WriteDateTime(now);
      _mediator.Session.SendPacket(_pingCode, writer);
    }

    private void HandlePong(ByteReader reader) {
      int serial = reader.Read7BitEncodedInt();
      DateTime client = reader.ReadDateTime();
      DateTime server = reader.ReadDateTime();
      _pinger.Pong(serial, client, server);
    }
  }
}
