/*
 * Sends every IChatEvents call to two other implementations, always pipe1 first and then pipe2, so
 * that, for example, a ChatEventsLogger can record events beside another handler. No forwarded
 * call is guarded, so if pipe1 throws, pipe2 never gets that call. Neither pipe is checked for
 * null at construction; a null pipe fails only when the first event is forwarded.
 */
using Common.Model.Users.Rpc;
using Common.Nexus;
using TorriRex.Model.Messages;
using Model.Messages;
using TorriRex.Model.Users;

namespace Common.Net.RPC
{
    public sealed class ChatEventsTee : IChatEvents
    {
        private readonly IChatEvents _pipe1;
        private readonly IChatEvents _pipe2;

        public ChatEventsTee(IChatEvents pipe1, IChatEvents pipe2) {
            _pipe1 = pipe1;
            _pipe2 = pipe2;
        }

        public static ChatEventsTee Instantiate(IChatEvents pipe1, IChatEvents pipe2) {
            return new ChatEventsTee(pipe1, pipe2);
        }

        public void Options(int maxMessageLen) {
            _pipe1.Options(maxMessageLen);
            _pipe2.Options(maxMessageLen);
        }

        public void Message(StoredMessage message) {
            _pipe1.Message(message);
            _pipe2.Message(message);
        }

        public void Muted(ObjectId who, System.DateTime muteEnd, ObjectId actor) {
            _pipe1.Muted(who, muteEnd, actor);
            _pipe2.Muted(who, muteEnd, actor);
        }

        public void ComplaintReply(int command, TorriRex.Model.Users.ComplaintReply reply) {
            _pipe1.ComplaintReply(command, reply);
            _pipe2.ComplaintReply(command, reply);
        }
    }
}
