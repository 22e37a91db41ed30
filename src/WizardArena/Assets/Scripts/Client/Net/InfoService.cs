/*
 * Maintains a client-side cache of user info objects, fed by server Info pushes and exposed
 * through IInfoService. Only kind 1 is cached, and Updated wraps each subscriber so it receives a
 * FullObjectId built by MakeUser.
 */
using System;
using Client.Net;
using Common.Net.RPC;
using Common.Nexus;
using Model.Types;
using TorriRex.Common.Net;
using TorriRex.Common.Net.RPC;
using TorriRex.Model;

namespace TorriRex.Client.Net
{
  public class InfoService : ServiceBase, IInfoService, IInformerEvents
  {
    public readonly KindCache<UserInfo> Users;
    public event Action<FullObjectId, IObjectInfo> Updated
    {
      // Each subscription adds a new wrapping lambda to Users.Updated, which cannot be matched
      // later. Remove therefore throws NotSupportedException, and handlers stay attached.
      add { Users.Updated += ( id, info ) => value.Invoke(MakeUser(id), info); }
      // ReSharper disable once ValueParameterNotUsed
      remove { throw new NotSupportedException(); }
    }

    private readonly ILogger _log;
    internal InfoService(Mediator mediator)
      : base(mediator)
    {
      _log = LogMaker.GetCurrentClassLogger(mediator.LogFactory);
      var server = new InformerProxy(Session, ObjectId.None);
      Users = new KindCache<UserInfo>(LogFactory, server, 1, InformerEventsIo.ReadUserInfo);
      Session.ListenHandler(8, new InformerEventsHandler(this, _log));
    }

    #region IInformer
    void global::Common.Net.IInformerEventsBase.Info(int kind, ObjectId id, Byte[] data)
    {
      if ( kind == 1 )
        Users.Upsert(id, data);
      else
        _log.Error("Unexpected info received: {0}", kind);
    }
    #endregion

    public bool Has( FullObjectId id, bool fetch )
    {
      // Returns false for any kind other than the Users cache kind; fetch is passed to the cache
      // unchanged.
      return id.Kind == Users.Kind && Users.Has( id.Id, fetch );
    }

    public FullObjectId MakeUser(ObjectId id)
    {
      return new FullObjectId( 1, id );
    }
  }
}
