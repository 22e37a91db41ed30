/*
 * Forwards the info-service calls and the Updated event to the mediator's InfoService, looking it
 * up anew on each access.
 */
using Common.Nexus;
using Model.Types;
using System;

namespace Client.Net {
  public class InfoServiceProxy : IInfoService {
    private readonly MediatorBase _mediator;

    public InfoServiceProxy(MediatorBase mediator) {
      _mediator = mediator;
    }

    private IInfoService Impl {
      get { return _mediator.InfoService; }
    }

    /// <summary>
    /// Handlers attach to the service current at add time, and remove reaches whichever service the
    /// mediator holds at that later moment.
    /// </summary>
    public event Action<FullObjectId, IObjectInfo> Updated {
      add { Impl.Updated += value; }
      remove { Impl.Updated -= value; }
    }

    public bool Has(FullObjectId id, bool fetch) {
      return Impl.Has(id, fetch);
    }

    public FullObjectId MakeUser(ObjectId id) {
      return Impl.MakeUser(id);
    }
  }
}
