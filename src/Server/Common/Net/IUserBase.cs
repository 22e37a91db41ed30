using System;
using Common.Nexus;

namespace Common.Net
{
    /// <summary>The user calls every game shares: chat rooms, moderation, notifications, purchases (interface 4, methods 1-5).</summary>
    public interface IUserBase
    {
        void EnterChat(int room);
        void Mute(ObjectId victim, DateTime expires);
        void SendComplaint(int command, ObjectId victim);
        void SetupNotification(NotificationData data);
        void Purchase(UserCredentialsType type, string receipt);
    }
}
