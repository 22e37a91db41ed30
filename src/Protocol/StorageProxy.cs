/*
 * Implements local storage by forwarding every call unchanged to the mediator's Storage. That
 * target is read on each call rather than cached, so later calls follow whatever Storage the
 * mediator holds at the time.
 */
namespace Client.Net
{
    using System.Collections.Generic;

    public class StorageProxy : LocalStorage.IStorage
    {
        private readonly MediatorBase _mediator;

        public StorageProxy(MediatorBase mediator)
        {
            // A null mediator is not rejected here; it only fails on the first forwarded call.
            _mediator = mediator;
        }

        public void Store(string entry, byte[] data, int offset, int count)
        {
            _mediator.Storage.Store(entry, data, offset, count);
        }

        public byte[] Load(string entry)
        {
            return _mediator.Storage.Load(entry);
        }

        public void ListAdd(int list, long id, byte[] data, int offset, int count)
        {
            _mediator.Storage.ListAdd(list, id, data, offset, count);
        }

        public void ListDelete(int list, long id)
        {
            _mediator.Storage.ListDelete(list, id);
        }

        public IEnumerable<LocalStorage.ListItem> ListLoad(int list)
        {
            return _mediator.Storage.ListLoad(list);
        }
    }
}
