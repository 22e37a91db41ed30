using System;
using System.Collections.Generic;

namespace Common.Nexus
{
    /// <summary>
    /// A pool of byte buffers for handing received data from the network thread to the main one:
    /// Make copies a reader's remaining bytes into a buffer, Release gives it back. Buffers of
    /// the pooled size are kept, up to maxPooledBytes in all; larger data gets a buffer of its own.
    /// </summary>
    public class Buffers
    {
        private readonly int _bufferSize;
        private readonly int _maxPooled;
        private readonly Stack<byte[]> _pool = new Stack<byte[]>();

        public Buffers(int bufferSize, int maxPooledBytes)
        {
            _bufferSize = bufferSize;
            _maxPooled = maxPooledBytes / bufferSize;
        }

        public byte[] Make(ByteReader reader)
        {
            var count = reader.Left;
            byte[] buffer = null;
            if (count <= _bufferSize)
            {
                lock (_pool)
                {
                    if (_pool.Count > 0) buffer = _pool.Pop();
                }
                if (buffer == null) buffer = new byte[_bufferSize];
            }
            else
            {
                buffer = new byte[count];
            }
            Buffer.BlockCopy(reader.Data, reader.Position, buffer, 0, count);
            return buffer;
        }

        public void Release(byte[] buffer)
        {
            if (buffer.Length != _bufferSize) return;
            lock (_pool)
            {
                if (_pool.Count < _maxPooled) _pool.Push(buffer);
            }
        }
    }
}
