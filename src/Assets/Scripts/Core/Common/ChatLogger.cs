/*
 * Records IChat calls as text lines in a caller-supplied collection instead of sending them, in
 * the form IChat.Message[id](text). The bracketed id appears only when _id.Empty is false, and the
 * one-argument constructor leaves _id at its default value.
 */
using System.Text;
using System.Collections.Generic;

using Common.Nexus;

namespace Common.Net.RPC {
	public sealed class ChatLogger : IChat {
		public ChatLogger(ICollection<string> feed, ObjectId id) {
			_feed = feed;
			_id = id;
		}

		public ChatLogger(ICollection<string> feed) {
			_feed = feed;
		}

		public static ChatLogger Instantiate(ICollection<string> feed,
				ObjectId id) {
			return new ChatLogger(feed, id);
		}

		public static ChatLogger Instantiate(ICollection<string> feed) {
			return new ChatLogger(feed);
		}

		public void Message(string text) {
			var builder = new StringBuilder();
			builder.Append("IChat.Message");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append(_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(text);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		ICollection<string> _feed;
		ObjectId _id;
	}
}
