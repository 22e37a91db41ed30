/*
 * Each method is one kind of server answer: Friends pairs each string id with an ObjectId, and
 * LinkCode gives a code with its expiry.
 */
using System;
using System.Collections.Generic;
using Common.Nexus;

namespace Common.Net
{
    /// <summary>The server's answers about the account (packet 9).</summary>
    public interface IAuthenticationEvents
    {
        void LinkCode(byte[] code, DateTime expires);
        void OtherIds(IList<ObjectId> ids);
        void Switched(ObjectId id, byte[] token);
        void Friends(int command, IList<KeyValuePair<string, ObjectId>> friends);
        void SwitchFailed(ObjectId id);
    }
}
