/*
 * Groups the two config items, RealGoods and Maps, in one struct and lets callers reach them by
 * ConfigItemId, enumerate them, or create a fresh one. The indexer and Create both switch on the
 * id, so a new id needs a case in each of them and a line in GetEnumerator. Because Config is a
 * struct, copying it copies the item references, and the indexer setter only replaces the field in
 * the copy it is called on.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Common.Nexus;

namespace TorriRex.Model.Config
{
    public struct Config : IEnumerable<ConfigItem>
    {
        public RealGoods RealGoods;
        public Maps Maps;

        public Config(LogMaker.Factory logFactory, IIoProvider ioProvider)
        {
            RealGoods = new RealGoods(ioProvider);
            Maps = new Maps(ioProvider);
        }

        /// <summary>
        /// Every ConfigItemId value, computed once when the type is first used.
        /// </summary>
        public static ConfigItemId[] All = EnumUtils.Values<ConfigItemId>().ToArray();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public ConfigItem this[ConfigItemId id]
        {
            // An id with no case here gives null.
            get
            {
                switch (id)
                {
                    case ConfigItemId.RealGoods: return RealGoods;
                    case ConfigItemId.Maps: return Maps;
                }
                return null;
            }
            // An id with no case here is ignored; a value of the wrong class throws
            // InvalidCastException.
            set
            {
                switch (id)
                {
                    case ConfigItemId.RealGoods:
                        RealGoods = (RealGoods)value;
                        break;
                    case ConfigItemId.Maps:
                        Maps = (Maps)value;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns a new, empty item on every call; an unknown id throws
        /// InvalidEnumArgumentException.
        /// </summary>
        public static ConfigItem Create(ConfigItemId id, LogMaker.Factory logFactory, IIoProvider ioProvider)
        {
            switch (id)
            {
                case ConfigItemId.RealGoods: return new RealGoods(ioProvider);
                case ConfigItemId.Maps: return new Maps(ioProvider);
                default:
                    throw new InvalidEnumArgumentException($"Unknown config id: {id}");
            }
        }
        /// <summary>
        /// Yields RealGoods first, then Maps.
        /// </summary>
        public IEnumerator<ConfigItem> GetEnumerator()
        {
            yield return RealGoods;
            yield return Maps;
        }
    }
}
