/*
 * Reply waiter that ignores both results and failures; the shared Instance serves calls whose
 * reply is not wanted.
 */
namespace Common.Net
{
    public class DropWaiter : IReplyWaiter
    {
        public static DropWaiter Instance = new DropWaiter();

        public void Processed(Nexus.IByteView data)
        {
        }

        public void Failed(InvokationResult result, string message)
        {
        }
    }
}
