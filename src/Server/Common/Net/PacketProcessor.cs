/*
 * Splits a growing receive buffer into whole packets and calls the handler once per packet,
 * leaving a partial packet in the buffer for the next call.
 */
using System;
using Common.Nexus;

namespace Common.Net
{
    /// <summary>
    /// Cuts the received stream into packets: [7-bit size][code byte][size bytes of payload]
    /// (the framing of <see cref="PacketUtils.SendPacket"/>) and hands each one to the handler.
    /// </summary>
    public class PacketProcessor
    {
        private readonly ILogger _log;
        private readonly string _name;
        private readonly Action<int, ByteReader> _handler;
        private readonly ByteReader _packet = new ByteReader();

        public PacketProcessor(ILogger log, string name, Action<int, ByteReader> handler)
        {
            _log = log;
            _name = name;
            _handler = handler;
        }

        public void Process(ByteReader reader)
        {
            while(reader.Left > 0)
            {
                var start = reader.Position;
                var size = reader.TryRead7BitEncodedUInt();
                // A negative size, or fewer bytes left than the code byte plus the payload,
                // rewinds to the packet start and stops; a size of 3 needs 4 bytes after the
                // length.
                if(size < 0 || reader.Left < size + 1)
                {
                    reader.Rewind(start);
                    break;
                }
                var code = reader.ReadUInt8();
                var end = reader.Position + size;
                // The handler reads only the size bytes given to _packet, and rewinding to end
                // afterwards skips whatever it left unread or a packet it failed on.
                reader.InitSubReader(_packet, size);
                try
                {
                    _handler(code, _packet);
                }
                catch(Exception e)
                {
                    _log.Error(e, "{0}packet {1} failure", _name, code);
                }
                reader.Rewind(end);
            }
            reader.Consume();
        }
    }
}
