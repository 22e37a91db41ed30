/*
 * Turns stored message records into Message values. Each public overload ends in the private
 * CreateMessage, which hashes the stored bytes with CRC32, points a reader at those bytes, parses
 * the header, and passes the reader to the injected makeBody delegate so it can read the body for
 * that header type. The reader's previous binding is saved first and restored in a finally block,
 * even when parsing throws.
 */
using System;
using Common.Nexus;

namespace Model.Messages
{
    public class MessageFactory
    {
        private readonly ILogger _log;
        private readonly Func<ILogger, int, ByteReader, IMessageBody> _makeBody;

        public MessageFactory(LogMaker.Factory logFactory, Func<ILogger, int, ByteReader, IMessageBody> makeBody)
        {
            _log = LogMaker.GetClassLogger(logFactory, typeof(MessageFactory));
            _makeBody = makeBody;
        }

        public Message CreateMessage(byte[] data)
        {
            // The byte array is read as a serialized StoredMessage (id, time, then length-prefixed
            // data), not as raw message bytes.
            var dataReader = ThisThread.Reader(data);
            return CreateMessage(dataReader);
        }

        public Message CreateMessage(ByteReader reader)
        {
            var stored = reader.ReadStoredMessage();
            return CreateMessage(stored, reader);
        }

        public Message CreateMessage(StoredMessage stored)
        {
            // The thread's reader is taken without data because it is rebound to stored.Data
            // below.
            var reader = ThisThread.Reader();
            return CreateMessage(stored, reader);
        }

        private Message CreateMessage(StoredMessage stored, ByteReader reader)
        {
            // Snapshot of the reader's current binding, restored in finally so the caller's reader
            // is left as it was found.
            var view = new ByteView(reader);
            try
            {
                // The hash covers all of stored.Data, header bytes included.
                var hash = Hashing.Crc32(stored.Data);
                var header = reader.Rebind(stored.Data).ReadMessageHeader();
                // makeBody reads from the same reader, which is positioned just past the header at
                // this point.
                return new Message
                {
                    Id = stored.Id,
                    Time = stored.Time,
                    Header = header,
                    Body = _makeBody(_log, header.Type, reader),
                    Hash = hash,
                };
            }
            finally
            {
                reader.Rebind(view);
            }
        }
    }
}
