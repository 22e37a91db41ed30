/*
 * Base for a config item that round-trips through binary as a four-byte sign followed by a body,
 * which an IConfigSerialization writes and reads. DataSource keeps the raw bytes and DataHash
 * their CRC32. Both start from an empty array and are refreshed by UpdateDataSource or
 * InitFromBinary. ConfigSerialization takes typed read and write delegates from an IIoProvider and
 * exposes them through the untyped interface.
 */
using Common.Nexus;

namespace TorriRex.Model.Config
{
    public abstract class ConfigItem
    {
        public readonly ConfigItemId Id;
        private readonly uint _sign;
        private readonly IConfigSerialization _serialization;

        protected ConfigItem(ConfigItemId id, uint sign, IConfigSerialization serialization)
        {
            Id = id;
            _sign = sign;
            _serialization = serialization;
            DataSource = new byte[0];
            DataHash = Hashing.Crc32(DataSource);
        }

        public int Index { get { return (int)Id; } }
        public byte[] DataSource { get; private set; }
        public uint DataHash { get; private set; }

        public void UpdateDataSource()
        {
            var writer = new ByteWriter(4096, 1048576);
            ToBinary(writer);
            DataSource = writer.MakeData();
            DataHash = Hashing.Crc32(DataSource);
        }

        /// <summary>
        /// DataSource and DataHash are replaced before the sign check, so they change even when
        /// this returns false. If fewer than four bytes are left, the sign reads as 0, which fails
        /// against a nonzero sign.
        /// </summary>
        public bool InitFromBinary(ByteReader reader)
        {
            DataSource = reader.MakeData();
            DataHash = Hashing.Crc32(DataSource);
            var sign = reader.Left >= 4 ? reader.ReadUInt32() : 0;
            if (sign != _sign)
                return false;
            _serialization.Read(reader, this);
            return true;
        }

        /// <summary>
        /// Writes the sign before the body, in the same order InitFromBinary reads them.
        /// </summary>
        public void ToBinary(ByteWriter writer)
        {
            writer.WriteUInt32(_sign);
            _serialization.Write(writer, this);
        }
    }

    public class ConfigSerialization<TConfig> : IConfigSerialization
        where TConfig : ConfigItem
    {
        private readonly System.Action<ByteReader, TConfig> _read;
        private readonly System.Action<ByteWriter, TConfig> _write;

        public ConfigSerialization(IIoProvider ioProvider)
        {
            _read = ioProvider.GetReadUpdate<TConfig>();
            _write = ioProvider.GetWrite<TConfig>();
        }

        /// <summary>
        /// The cast throws InvalidCastException if the item is not a TConfig.
        /// </summary>
        public void Read(ByteReader reader, ConfigItem configItem)
        {
            _read(reader, (TConfig)configItem);
        }

        public void Write(ByteWriter writer, ConfigItem configItem)
        {
            _write(writer, (TConfig)configItem);
        }
    }
}
