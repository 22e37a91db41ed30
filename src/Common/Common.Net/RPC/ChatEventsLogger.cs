/*
 * Turns each IChatEvents call into one line of text and adds it to a collection the caller
 * supplies. Each line holds the interface and method name, then an optional id in brackets, then
 * the arguments in parentheses separated by ", ". All four methods build the line in the same way,
 * and none of them checks the collection for null or thread safety. The one-argument constructor
 * leaves the id at ObjectId's default value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Common.Model.Users.Rpc;
using Common.Nexus;
using TorriRex.Model.Messages;
using Model.Messages;
using TorriRex.Model.Users;

namespace Common.Net.RPC
{
    public sealed class ChatEventsLogger : IChatEvents
    {
        private readonly ICollection<string> _feed;
        /// <summary>
        /// Written in brackets after the method name only when it is not Empty, so lines from
        /// several loggers sharing one feed can carry their own tag.
        /// </summary>
        private readonly ObjectId _id;

        public ChatEventsLogger(ICollection<string> feed, ObjectId id) {
            _feed = feed;
            _id = id;
        }

        public ChatEventsLogger(ICollection<string> feed) {
            _feed = feed;
        }

        public static ChatEventsLogger Instantiate(ICollection<string> feed, ObjectId id) {
            return new ChatEventsLogger(feed, id);
        }

        public static ChatEventsLogger Instantiate(ICollection<string> feed) {
            return new ChatEventsLogger(feed);
        }

        /// <summary>
        /// Example: with an Empty id and maxMessageLen 500, the feed gets
        /// "IChatEvents.Options(500)".
        /// </summary>
        public void Options(int maxMessageLen) {
            var sb = new StringBuilder();
            sb.Append("IChatEvents.Options");
            if (!_id.Empty) {
                sb.Append("[");
                sb.Append(_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append(maxMessageLen);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void Message(StoredMessage message) {
            var sb = new StringBuilder();
            sb.Append("IChatEvents.Message");
            if (!_id.Empty) {
                sb.Append("[");
                sb.Append(_id);
                sb.Append("]");
            }
            sb.Append("(");
            // Appended through its ToString text; StringBuilder.Append(object) adds nothing for
            // null, which gives "IChatEvents.Message()".
            sb.Append(message);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void Muted(ObjectId who, DateTime muteEnd, ObjectId actor) {
            var sb = new StringBuilder();
            sb.Append("IChatEvents.Muted");
            if (!_id.Empty) {
                sb.Append("[");
                sb.Append(_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append(who);
            sb.Append(", ");
            // Goes through DateTime.ToString with the current culture, so the same instant can
            // read differently on other machines.
            sb.Append(muteEnd);
            sb.Append(", ");
            sb.Append(actor);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void ComplaintReply(int command, TorriRex.Model.Users.ComplaintReply reply) {
            var sb = new StringBuilder();
            sb.Append("IChatEvents.ComplaintReply");
            if (!_id.Empty) {
                sb.Append("[");
                sb.Append(_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append(command);
            sb.Append(", ");
            sb.Append(reply);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }
    }
}
