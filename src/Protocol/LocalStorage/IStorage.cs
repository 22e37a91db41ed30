using System.Collections.Generic;

namespace LocalStorage
{
    /// <summary>The client's local store: named entries and numbered lists of id-keyed items.</summary>
    public interface IStorage
    {
        void Store(string entry, byte[] data, int offset, int count);
        /// <summary>The stored bytes, or null when the entry is not there.</summary>
        byte[] Load(string entry);

        void ListAdd(int list, long id, byte[] data, int offset, int count);
        void ListDelete(int list, long id);
        /// <summary>The list's items in id order.</summary>
        IEnumerable<ListItem> ListLoad(int list);
    }
}
