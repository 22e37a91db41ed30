/*
 * A decoded message: its stored id and time, its parsed header and body, and a CRC32 hash of its
 * raw bytes; ToString prints all five fields.
 */
using System;

namespace Model.Messages
{
    public struct Message
    {
        public long Id;
        public DateTime Time;
        public MessageHeader Header;
        public IMessageBody Body;
        public uint Hash;

        public override string ToString()
        {
            return $"{{Id: {Id}, Time: {Time}, Header: {Header}, Body: {Body}, Hash: {Hash}}}";
        }
    }
}
