/*
 * Declares ChatEventsIo, a sealed class with no members.
 */
using Common.Model.Users.Rpc;
using TorriRex.Model.Users;

namespace Common.Net.RPC
{
    public sealed class ChatEventsIo
    {
    }
}
