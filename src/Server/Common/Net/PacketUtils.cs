/*
 * Builds framed packets in a ByteWriter whose first HeaderSize bytes are left free, so headers are
 * written backwards in front of the payload without moving it. A frame is a 7-bit encoded size, a
 * one-byte code, then the payload.
 */
using Common.Nexus;

namespace Common.Net
{
    public static class PacketUtils
    {
        public const int HeaderSize = 32;

        public static ByteWriter PacketWriter()
        {
            return ThisThread.Writer().ResetPacketWriter();
        }

        public static ByteWriter ResetPacketWriter(this ByteWriter writer)
        {
            writer.Reset(HeaderSize);
            return writer;
        }

        public static void SendPacket(this IDataSender sender, int code, ByteWriter writer, int start = HeaderSize)
        {
            // For a 5-byte payload after the 32-byte header (Position 37): size is 5, the code
            // goes to byte 31, the one-byte size to byte 30, and bytes 30 to 36 are sent.
            var size = writer.Position - start;
            start--;
            writer.Data[start] = (byte)code;
            start -= ByteWriter.PreWrite7BitEncodedInt(writer.Data, start, size);
            sender.SendData(writer.Data, start, writer.Position - start);
        }

        /// <summary>
        /// The inner size counts only the payload; the outer size from SendPacket also covers the
        /// connection id, inner size and client code.
        /// </summary>
        public static void SendClientPacket(this IDataSender sender, int code, int connectionId, int clientCode, ByteWriter writer)
        {
            var size = writer.Position - HeaderSize;
            var start = HeaderSize;

            start--;
            writer.Data[start] = (byte)clientCode;
            start -= ByteWriter.PreWrite7BitEncodedInt(writer.Data, start, size);
            start -= ByteWriter.PreWrite7BitEncodedInt(writer.Data, start, connectionId);

            SendPacket(sender, code, writer, start);
        }

        public static byte[] MakePacket(int code, ByteWriter writer)
        {
            var size = writer.Position - HeaderSize;
            var start = HeaderSize - ByteWriter.SizeOf7BitEncodedInt(size) - 1;
            ByteWriter.Write7BitEncodedInt(writer.Data, start, size);
            writer.Data[HeaderSize - 1] = (byte)code;
            return writer.MakeData(start);
        }
    }
}
