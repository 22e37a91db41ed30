/*
 * Reads a 7-bit encoded command code and dispatches it with the discarding waiter, so any reply is
 * dropped.
 */
namespace Common.Net
{
    public static class DropWaiterUtils
    {
        public static void HandleVoidCommand(this Common.Net.ICommandHandler handler, global::Common.Nexus.ByteReader reader)
        {
            var command = reader.Read7BitEncodedInt();
            handler.ObjectCommand(DropWaiter.Instance, command, reader);
        }
    }
}
