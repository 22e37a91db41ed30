using System;

namespace Common.Nexus
{
    /// <summary>
    /// Scratch writers and readers of the calling thread. Writer() hands out the next of a small ring
    /// of writers, reset, so that a proxy's argument writer and the packet writer that wraps it
    /// (PacketUtils.PacketWriter) are different buffers. Reader() likewise hands out the next of a
    /// ring of readers, so a reader and the sub-reader cut from it (InitSubReader) stay apart.
    /// </summary>
    public static class ThisThread
    {
        private const int RingSize = 4;

        [ThreadStatic] private static ByteWriter[] _writers;
        [ThreadStatic] private static int _next;
        [ThreadStatic] private static ByteReader[] _readers;
        [ThreadStatic] private static int _nextReader;

        public static ByteWriter Writer()
        {
            if(_writers == null)
            {
                _writers = new ByteWriter[RingSize];
            }
            _next = (_next + 1) % RingSize;
            var writer = _writers[_next];
            if(writer == null)
            {
                writer = _writers[_next] = new ByteWriter(1024, 16 * 1024 * 1024);
            }
            writer.Reset();
            return writer;
        }

        public static ByteReader Reader()
        {
            if(_readers == null)
            {
                _readers = new ByteReader[RingSize];
            }
            _nextReader = (_nextReader + 1) % RingSize;
            return _readers[_nextReader] ?? (_readers[_nextReader] = new ByteReader());
        }

        public static ByteReader Reader(byte[] data)
        {
            return Reader().Rebind(data);
        }

        public static ByteReader Reader(IByteView view)
        {
            return Reader().Rebind(view);
        }
    }
}
