using Common.Net;

namespace Client.Net {
  /// <summary>The client's front: sign in (AuthData, Enter), leave, and the calls all games share.</summary>
  public abstract class ClientBase {
    protected readonly MediatorBase ps;

    protected ClientBase(MediatorBase mediator) {
      ps = mediator;
    }

    protected Session Session {
      get { return ps.Session; }
    }

    public AuthData AuthData {
      get { return ps.Auth.Data; }
      set { ps.Auth.Data = value; }
    }

    public void Enter() {
      ps.Connect();
    }

    public void Disconnect() {
      ps.Session.Disconnect();
    }

    public void Purchase(UserCredentialsType type, string receipt) {
      ps.UserBaseProxy.Purchase(type, receipt);
    }
  }
}
