/*
 * Maps a numeric message type to a body. Both branches return null without reading anything from
 * reader, and unknown types are also logged as errors.
 */
using Common.Nexus;
using Model.Messages;
using TorriRex.Model.Messages;

namespace TorriRex.Common.Net {
	public static class MessageBodyReader {
		public static IMessageBody ReadBody (ILogger log, int type, ByteReader reader) {
			MessageType messageType = (MessageType)type;
			switch (messageType) {
				case MessageType.ChatMessage: {
					return null;
				}
				default: {
					log.Error("Unknown message type: {0}", messageType);
					return null;
				}
			}
		}
	}
}
