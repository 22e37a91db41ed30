/*
 * Forwards each Invoke unchanged to Destination, which can be set or replaced at any time.
 */
using Common.Nexus;

namespace Common.Net
{
    public class VoidInvokerProxy : IVoidInvoker
    {
        public IVoidInvoker Destination;

        public void Invoke(int command, int kind, ObjectId id, IByteView data)
        {
            Destination.Invoke(command, kind, id, data);
        }
    }
}
