/*
 * Implements IStorage on a DBreezeEngine. Each call opens its own transaction, and Store, ListAdd
 * and ListDelete commit before disposing it, so each write stands on its own. Entries are
 * string-keyed rows of one table, and list items are long-keyed rows of a table per list.
 */
using System;
using System.Collections.Generic;
using DBreeze;

namespace LocalStorage
{
    /// <summary>
    /// IStorage on a DBreeze database in a folder. Entries live in the table "{prefix}entries",
    /// list n in the table "{prefix}list{n}"; the prefix keeps the data of different users apart.
    /// </summary>
    public class DBreezeStorage : IStorage
    {
        private readonly DBreezeEngine _engine;
        private readonly string _entries;
        private readonly string _listPrefix;

        /// <summary>
        /// Table names are the prefix plus a fixed word: prefix "u7" gives "u7entries" and, for
        /// list 3, "u7list3".
        /// </summary>
        public DBreezeStorage(string folder, string prefix)
        {
            _engine = new DBreezeEngine(folder);
            _entries = prefix + "entries";
            _listPrefix = prefix + "list";
        }

        public void Store(string entry, byte[] data, int offset, int count)
        {
            using (var tran = _engine.GetTransaction())
            {
                // Only the count bytes starting at offset are stored, copied into a fresh array,
                // so the caller may reuse its buffer afterwards.
                tran.Insert<string, byte[]>(_entries, entry, Slice(data, offset, count));
                tran.Commit();
            }
        }

        public byte[] Load(string entry)
        {
            using (var tran = _engine.GetTransaction())
            {
                var row = tran.Select<string, byte[]>(_entries, entry);
                return row.Exists ? row.Value : null;
            }
        }

        public void ListAdd(int list, long id, byte[] data, int offset, int count)
        {
            using (var tran = _engine.GetTransaction())
            {
                tran.Insert<long, byte[]>(_listPrefix + list, id, Slice(data, offset, count));
                tran.Commit();
            }
        }

        public void ListDelete(int list, long id)
        {
            using (var tran = _engine.GetTransaction())
            {
                tran.RemoveKey<long>(_listPrefix + list, id);
                tran.Commit();
            }
        }

        public IEnumerable<ListItem> ListLoad(int list)
        {
            var result = new List<ListItem>();
            using (var tran = _engine.GetTransaction())
            {
                // SelectForward walks the keys from lowest to highest, which gives the items in id
                // order. The rows are copied into a list while the transaction is open, so the
                // caller enumerates them after it closes.
                foreach (var row in tran.SelectForward<long, byte[]>(_listPrefix + list))
                    result.Add(new ListItem(row.Key, row.Value));
            }
            return result;
        }

        private static byte[] Slice(byte[] data, int offset, int count)
        {
            var result = new byte[count];
            Buffer.BlockCopy(data, offset, result, 0, count);
            return result;
        }
    }
}
