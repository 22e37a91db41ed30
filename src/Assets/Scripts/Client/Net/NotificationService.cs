/*
 * Forwards the device's notification setup to the server through the user-base proxy it is given.
 */
using Common.Net;

namespace Client.Net {
  /// <summary>Registers the device for the server's notifications.</summary>
  public class NotificationService {
    private readonly IUserBase _server;

    public NotificationService(IUserBase server) {
      _server = server;
    }

    public void SetupNotification(NotificationData data) {
      _server.SetupNotification(data);
    }
  }
}
