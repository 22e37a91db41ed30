namespace TorriRex.Model.Users
{
    /// <summary>The server's answer to a complaint about a chat user.</summary>
    public enum ComplaintReply
    {
        Success = 0,
        TooMany = 1,
        AlreadyComplainted = 2,
    }
}

// The chat RPC files (ChatEventsTee, ChatEventsLogger, IChat.cs, MessageBodyReader) also import these two
// namespaces; the types they use from them (StoredMessage, the message body) live in Model.Messages.
namespace Common.Model.Users.Rpc
{
}

namespace TorriRex.Model.Messages
{
}
