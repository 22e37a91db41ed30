/*
 * Runs a WebSocket client on top of an inner connection. Start opens the inner link and sends the
 * upgrade request with a random key. HandleData waits for a 101 reply whose Accept matches that
 * key, then unpacks frames into the base buffer and raises Data. Sends made before then wait in
 * _pending and go out as one frame when the handshake passes. _mutex guards _open, _pending and
 * the shared _frame writer.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Common.Nexus;

namespace Common.Net
{
    /// <summary>
    /// Runs the packet stream over a WebSocket (RFC 6455) on top of another connection, from the client
    /// side (the one the game uses; `server` must be false): the opening HTTP handshake (the client asks,
    /// the server answers 101), then each SendData goes out as one masked binary frame and the payloads
    /// of the server's (unmasked) frames that arrive are passed on.
    /// </summary>
    public class WebSocketConnection : ConnectionBase
    {
        private const string AcceptGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";

        private readonly ILogger _log;
        private readonly IConnection _inner;
        private readonly object _mutex = new object();
        private readonly ByteWriter _pending = new ByteWriter(256, 0);
        /// <summary>
        /// One writer is reused for every outgoing frame, so each SendFrame call runs under _mutex.
        /// </summary>
        private readonly ByteWriter _frame = new ByteWriter(256, 0);
        private readonly System.Random _random = new System.Random();
        private string _key;
        private bool _open;

        public WebSocketConnection(LogMaker.Factory logFactory, IConnection inner, bool server)
            : base(logFactory)
        {
            _log = LogMaker.GetClassLogger(logFactory, typeof(WebSocketConnection));
            _inner = inner;
            // From here the inner Data feeds HandleData, and the inner Closed is raised as this
            // connection's Closed.
            _inner.Data += HandleData;
            _inner.Closed += NotifyClosed;
        }

        public override IPEndPoint RemoteEndPoint { get { return _inner.RemoteEndPoint; } }
        public override IPEndPoint LocalEndPoint { get { return _inner.LocalEndPoint; } }

        public override void Start()
        {
            _inner.Start();
            var nonce = new byte[16];
            _random.NextBytes(nonce);
            _key = Convert.ToBase64String(nonce);
            // Sent as plain ASCII, not framed. Host is the endpoint's address:port text, and the
            // path is always /.
            SendText("GET / HTTP/1.1\r\nHost: " + RemoteEndPoint + "\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n" +
                     "Sec-WebSocket-Key: " + _key + "\r\nSec-WebSocket-Version: 13\r\n\r\n");
        }

        public override void StopReceiving()
        {
            _inner.StopReceiving();
        }

        public override void SendData(byte[] data, int offset, int count)
        {
            lock(_mutex)
            {
                if(_open)
                {
                    SendFrame(0x2, data, offset, count);
                }
                else
                {
                    _pending.WriteBytes(data, offset, count);
                }
            }
        }

        private void SendText(string text)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            _inner.SendData(bytes, 0, bytes.Length);
        }

        private void SendFrame(int opcode, byte[] data, int offset, int count)
        {
            _frame.Reset();
            _frame.WriteUInt8(0x80 | opcode);
            // Client-to-server frames must be masked, so the mask bit goes into the length byte.
            const int mask = 0x80;
            if(count < 126)
            {
                _frame.WriteUInt8(mask | count);
            }
            else if(count < 65536)
            {
                // Up to 65535 bytes, the length follows 126 as two big-endian bytes, so 300 gives
                // 0xFE 0x01 0x2C. Larger counts use 127 plus eight bytes.
                _frame.WriteUInt8(mask | 126);
                _frame.WriteUInt8(count >> 8);
                _frame.WriteUInt8(count & 0xFF);
            }
            else
            {
                _frame.WriteUInt8(mask | 127);
                for(var shift = 56; shift >= 0; shift -= 8)
                {
                    _frame.WriteUInt8((int)(((long)count >> shift) & 0xFF));
                }
            }
            // A new 4-byte key is made for each frame, and payload byte i is XORed with key[i &
            // 3]. Masking changes only _frame's copy, not the caller's array.
            var key = new byte[4];
            _random.NextBytes(key);
            _frame.WriteBytes(key);
            var start = _frame.Position;
            _frame.WriteBytes(data, offset, count);
            for(var i = 0; i != count; i++)
            {
                _frame.Data[start + i] ^= key[i & 3];
            }
            _inner.SendData(_frame.Data, 0, _frame.Position);
        }

        private void HandleData(ByteReader reader)
        {
            // A false Handshake (reply not complete yet, or refused) ends this round. When it
            // succeeds, the bytes after the header in the same buffer go on to ReadFrame.
            if(!_open && !Handshake(reader))
            {
                reader.Consume();
                return;
            }
            // Reads every complete frame in the buffer; an incomplete one is rewound and waits for
            // more bytes.
            while(ReadFrame(reader))
            {
            }
            reader.Consume();
        }

        private bool Handshake(ByteReader reader)
        {
            // ASCII gives one char per byte, so the char index end is also the byte offset, and
            // Skip(end + 4) moves just past the blank line.
            var text = Encoding.ASCII.GetString(reader.Data, reader.Position, reader.Left);
            var end = text.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            if(end < 0)
            {
                return false;
            }
            reader.Skip(end + 4);
            var head = text.Substring(0, end);
            // A missing header gives null, which never equals Accept, so it is refused like a
            // wrong status. On refusal, receiving stops and _open stays false.
            if(!head.StartsWith("HTTP/1.1 101", StringComparison.Ordinal) || Header(head, "Sec-WebSocket-Accept") != Accept(_key))
            {
                _log.Error("Handshake refused: {0}", head);
                _inner.StopReceiving();
                return false;
            }
            // The flush holds the same lock SendData takes, so a concurrent send waits and goes
            // out after the pending bytes, keeping their order.
            lock(_mutex)
            {
                _open = true;
                if(_pending.Position != 0)
                {
                    SendFrame(0x2, _pending.Data, 0, _pending.Position);
                    _pending.Reset();
                }
            }
            return true;
        }

        private bool ReadFrame(ByteReader reader)
        {
            var start = reader.Position;
            if(reader.Left < 2)
            {
                return false;
            }
            var first = reader.ReadUInt8();
            var second = reader.ReadUInt8();
            long length = second & 0x7F;
            var lengthBytes = length == 126 ? 2 : length == 127 ? 8 : 0;
            // Any shortfall rewinds to the frame start, so the whole frame is parsed again once
            // more bytes arrive.
            if(reader.Left < lengthBytes)
            {
                reader.Rewind(start);
                return false;
            }
            if(lengthBytes != 0)
            {
                length = 0;
                for(var i = 0; i != lengthBytes; i++)
                {
                    length = (length << 8) | reader.ReadUInt8();
                }
            }
            if(reader.Left < length)
            {
                reader.Rewind(start);
                return false;
            }
            var count = (int)length;
            var payload = reader.Position;
            reader.Skip(count);
            // The low 4 bits are the opcode. For continuation, text and binary frames alike, the
            // payload is copied into the base buffer and passed to Data.
            switch(first & 0x0F)
            {
                case 0x0:
                case 0x1:
                case 0x2:
                    var buf = PrepareReader(count);
                    Buffer.BlockCopy(reader.Data, payload, buf.Data, buf.Offset, count);
                    ExtendReader(count);
                    ProcessData();
                    break;
                case 0x8:
                    _inner.StopReceiving();
                    break;
                case 0x9:
                    lock(_mutex)
                    {
                        // A ping is answered with a pong (0xA) that echoes its payload straight
                        // from the receive buffer.
                        SendFrame(0xA, reader.Data, payload, count);
                    }
                    break;
            }
            return true;
        }

        private static string Header(string head, string name)
        {
            foreach(var line in head.Split(new[] { "\r\n" }, StringSplitOptions.None))
            {
                var colon = line.IndexOf(':');
                if(colon > 0 && string.Equals(line.Substring(0, colon).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return line.Substring(colon + 1).Trim();
                }
            }
            return null;
        }

        private static string Accept(string key)
        {
            // The expected Sec-WebSocket-Accept is the base64 of the SHA-1 of the key plus
            // AcceptGuid, both as ASCII.
            using(var sha1 = SHA1.Create())
            {
                return Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key + AcceptGuid)));
            }
        }
    }
}
