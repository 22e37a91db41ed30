using System;
using System.Collections.Generic;
using Common.Nexus;

namespace Common.Objects
{
    /// <summary>A serialization of T's blocks (what ModifiedBlocks&lt;T&gt; is made with).</summary>
    public interface IBlockSerialization<T>
    {
    }

    /// <summary>
    /// Serializes an object as separate numbered blocks. On the wire an object is a run of
    /// tagged blocks: tag (UInt8), size (Int32), then the block: its version (7-bit int, when
    /// the serialization is versioned) and the block handler's data.
    /// </summary>
    public class BlockSerialization<T, TBlock> : IBlockSerialization<T> where TBlock : struct, IConvertible
    {
        public delegate bool BlockWriter(T obj, int block, ByteWriter writer);
        public delegate void BlockReader(T obj, int block, int version, ByteReader reader);

        private readonly ILogger _log;
        private readonly Dictionary<int, KeyValuePair<BlockWriter, BlockReader>> _handlers = new Dictionary<int, KeyValuePair<BlockWriter, BlockReader>>();

        public readonly int Signature;
        public readonly int Version;
        public readonly bool Versioned;

        public BlockSerialization(LogMaker.Factory logFactory, int signature, int version, bool versioned)
        {
            _log = LogMaker.GetClassLogger(logFactory, GetType());
            Signature = signature;
            Version = version;
            Versioned = versioned;
        }

        protected void BlockHandler(TBlock block, BlockWriter writer, BlockReader reader)
        {
            _handlers[block.ToInt32(null)] = new KeyValuePair<BlockWriter, BlockReader>(writer, reader);
        }

        protected void BlockHandlers(TBlock first, TBlock last, BlockWriter writer, BlockReader reader)
        {
            for (int block = first.ToInt32(null); block <= last.ToInt32(null); ++block)
                _handlers[block] = new KeyValuePair<BlockWriter, BlockReader>(writer, reader);
        }

        /// <summary>Reads one block's content (version and data).</summary>
        public void ReadBlock(T obj, int block, ByteReader reader)
        {
            KeyValuePair<BlockWriter, BlockReader> handler;
            if (!_handlers.TryGetValue(block, out handler))
            {
                _log.Error("Unknown block {0}", block);
                return;
            }
            var version = Versioned ? reader.Read7BitEncodedInt() : Version;
            handler.Value(obj, block, version, reader);
        }

        /// <summary>Writes one block's content; false when the object has nothing for this block.</summary>
        public bool WriteBlock(T obj, int block, ByteWriter writer)
        {
            KeyValuePair<BlockWriter, BlockReader> handler;
            if (!_handlers.TryGetValue(block, out handler))
                return false;
            var start = writer.Position;
            if (Versioned)
                writer.Write7BitEncodedInt(Version);
            if (handler.Key(obj, block, writer))
                return true;
            writer.Reset(start);
            return false;
        }

        /// <summary>Writes one block with its tag and size.</summary>
        public bool WriteTagged(T obj, int block, ByteWriter writer)
        {
            var start = writer.Position;
            writer.WriteUInt8(block);
            writer.WriteInt32(0);
            if (!WriteBlock(obj, block, writer))
            {
                writer.Reset(start);
                return false;
            }
            ByteWriter.WriteInt32(writer.Data, start + 1, writer.Position - start - 5);
            return true;
        }

        /// <summary>Writes every block of the object, tagged.</summary>
        public void Write(T obj, ByteWriter writer)
        {
            var blocks = new List<int>(_handlers.Keys);
            blocks.Sort();
            foreach (var block in blocks)
                WriteTagged(obj, block, writer);
        }
    }
}
