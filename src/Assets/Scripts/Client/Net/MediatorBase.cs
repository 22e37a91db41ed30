using System;
using Common.Net;
using Common.Nexus;
using LocalStorage;
using Model.Messages;

namespace Client.Net {
  /// <summary>
  /// Holds what every client service shares: the log factory, the session to the server, the sign-in
  /// (AuthService), the chat message factory, local storage and the host's main-loop queue.
  /// makeAuth makes the authentication calls to the server (the link and switch requests), which this client
  /// never sends: the sign-in is AuthService's packet, so it is not called.
  /// </summary>
  public abstract class MediatorBase {
    private readonly IClientContextBase _context;
    private IStorage _storage;

    public readonly LogMaker.Factory LogFactory;
    public readonly Session Session;
    public readonly AuthService Auth;
    public readonly MessageFactory MessageFactory;

    /// <summary>Raised when the client starts (again) to connect and sign in.</summary>
    public event Action Enter;

    protected MediatorBase(IClientContextBase context, int clientVersion, Func<Session, IAuthentication> makeAuth,
                           string application, Func<ILogger, int, ByteReader, IMessageBody> readBody) {
      _context = context;
      LogFactory = context.CreateLogFactory();
      Session = new Session(LogFactory, context.Connect, context.RequiresEnqueue ? (Action<Action>)context.Enqueue : null);
      Auth = new AuthService(LogFactory, Session, clientVersion, application);
      MessageFactory = new MessageFactory(LogFactory, readBody);
    }

    public IStorage Storage {
      get { return _storage ?? (_storage = _context.CreateStorage()); }
    }

    public abstract IInfoService InfoService { get; }
    public abstract IUserBase UserBaseProxy { get; }

    /// <summary>The server muted this user's chat until muteEnd.</summary>
    public abstract void Muted(DateTime muteEnd);

    public void Enqueue(Action action, TimeSpan delay) {
      _context.Enqueue(action, delay);
    }

    public void Connect() {
      if (Enter != null) Enter();
      Auth.Connect();
    }
  }
}
