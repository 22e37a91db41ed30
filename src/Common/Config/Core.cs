/*
 * Lists configuration entries by name and opens them lazily: each source item pairs a name with a
 * factory that yields a fresh stream.
 */
namespace Common.Config
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public interface IConfigSource
    {
        /// <summary>
        /// Utils passes recursive true for single-file lookups and false for directory scans.
        /// </summary>
        IEnumerable<ConfigSourceItem> List(string name, bool recursive);
    }

    public struct ConfigSourceItem
    {
        public string Name;
        public Func<Stream> Open;

        public ConfigSourceItem(string name, Func<Stream> open)
        {
            Name = name;
            Open = open;
        }
    }
}
