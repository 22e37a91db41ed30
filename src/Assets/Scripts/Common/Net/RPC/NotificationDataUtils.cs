/*
 * Adds a ByteWriter extension that writes NotificationData by handing it to UserIo's writer.
 */
using Common.Net;
using Common.Nexus;
using TorriRex.Common.Net.RPC;

namespace TorriRex.Model.Protocol {
	public static class NotificationDataUtils {
		public static void WriteNotificationData (this ByteWriter writer, NotificationData data) {
			UserIo.WriteNotificationData(writer, data);
		}
	}
}
