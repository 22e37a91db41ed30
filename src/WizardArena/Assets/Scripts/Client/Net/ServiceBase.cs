/*
 * Gives each client service shortcuts into the shared Mediator: the session, log factory, current
 * User and rooms service. It also converts between server and local time using the Mediator's
 * ServerDelta.
 */
using System;
using Client.Net;
using Common.Nexus;
using TorriRex.Model;

namespace TorriRex.Client.Net
{
  public class ServiceBase
  {
    internal readonly Mediator Mediator;

    internal ServiceBase(Mediator mediator)
    {
      Mediator = mediator;
    }

    internal LogMaker.Factory LogFactory { get { return Mediator.LogFactory; } }
    internal Session Session { get { return Mediator.Session; } }
    /// <summary>
    /// Read through on each access, so it reflects the latest User the Mediator holds, or null
    /// until one is assigned.
    /// </summary>
    internal User User { get { return Mediator.User; } }
    internal RoomsService Rooms { get { return Mediator.Rooms; } }

    internal DateTime ServerToLocal( DateTime time )
    {
      return ServerDeltaProviderUtils.ServerToLocal( Mediator, time );
    }

    internal DateTime LocalToServer( DateTime time )
    {
      return ServerDeltaProviderUtils.LocalToServer( Mediator, time );
    }
  }
}
