/*
 * Owns the client session and builds every service, wiring each one to it in the constructor. It
 * is also the IServerDeltaProvider the services use to convert times. The User field is shared by
 * all services through ServiceBase and is replaced by GarageService on login and update.
 */
using System;
using Client.Net;
using Common.Net.RPC;
using Common.Nexus;
using Model.Messages;
using TorriRex.Common.Net;
using TorriRex.Common.Net.RPC;
using TorriRex.Model;

namespace TorriRex.Client.Net
{
  internal class Mediator : MediatorBase, IServerDeltaProvider
  {
    internal readonly RoomsService Rooms;
    internal readonly BattleService Battle;
    internal readonly GarageService Garage;
    internal readonly AdminService Admin;
    internal readonly ChatService Chat;
    internal readonly InfoService Info;
    internal readonly NotificationService Notifier;

    internal User User;
    private const int ClientVersion = 0x2e;

    public Mediator(IClientContextBase context)
      : base(context, ClientVersion, session => new AuthenticationProxy(session, ObjectId.None), string.Empty, MessageBodyReader.ReadBody)
    {
      var log = LogMaker.GetCurrentClassLogger(LogFactory);
      Session.ListenHandler(9, new AuthenticationEventsHandler(Auth, log));
      Rooms = new RoomsService(this);
      Battle = new BattleService(this);
      Garage = new GarageService(this);
      Admin = new AdminService(this);
      Info = new InfoService(this);
      // Garage is built before Chat and Notifier because both receive Garage.Server.
      Chat = new ChatService(this, new ChatProxy(Session, ObjectId.None), Garage.Server);
      Session.ListenHandler(7, new ChatEventsHandler(Chat, log));
      Notifier = new NotificationService(Garage.Server);
    }

    #region IServerDeltaProvider
    /// <summary>
    /// Holds its default of zero until GarageService.LoginReply sets it from the login timestamps.
    /// </summary>
    public TimeSpan ServerDelta { get; internal set; }
    #endregion

    #region Overrides of MediatorBase
    public override void Muted( DateTime muteEnd )
    {
      // Writes into the current User, so a User must already be loaded.
      User.Chat.MuteEnd = muteEnd;
    }

    public override IInfoService InfoService { get { return Info; } }
    public override global::Common.Net.IUserBase UserBaseProxy { get { return Garage.Server; } }
    #endregion
  }
}
