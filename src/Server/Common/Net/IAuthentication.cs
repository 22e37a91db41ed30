using System.Collections.Generic;
using Common.Nexus;

namespace Common.Net
{
    /// <summary>Calls of a signed-in client about its account (interface 8).</summary>
    public interface IAuthentication
    {
        void RequestLink();
        void ExtraCredentials(AuthData data);
        void Switch(ObjectId id, byte[] deviceId, byte[] link);
        void FindFriends(int command, UserCredentialsType type, IEnumerable<string> ids);
    }
}
