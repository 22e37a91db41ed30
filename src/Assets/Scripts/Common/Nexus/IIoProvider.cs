using System;

namespace Common.Nexus
{
    /// <summary>Finds the generated readers and writers of a type (ConfigIo gives those of the config items).</summary>
    public interface IIoProvider
    {
        Func<ByteReader, TValue> GetRead<TValue>();
        Action<ByteReader, TValue> GetReadUpdate<TValue>();
        Action<ByteWriter, TValue> GetWrite<TValue>();
    }
}
