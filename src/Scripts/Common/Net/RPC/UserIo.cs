/*
 * Writes notification registration data into a ByteWriter as a fixed field sequence.
 */
using System;
using TorriRex.Model;
using TorriRex.Model.Config;
using Common.Net;
using Common.Nexus;
namespace TorriRex.Common.Net.RPC
{
	public sealed class UserIo
	{
		public UserIo(
			)
		{}

		/// <summary>
		/// Field order is type, device, expiry, length-prefixed token, then language; any reader
		/// must match it.
		/// </summary>
		public static void WriteNotificationData(ByteWriter data, NotificationData value)
		{
			data.Write7BitEncodedInt((int)value.Type);
			data.WriteString(value.Device);
			ByteWriterUtils.WriteDateTime(
				data,value:value.Expires);
			data.WriteBytesWithLen(value.Token);
			data.WriteString(value.Lang);
		}
	}
}
