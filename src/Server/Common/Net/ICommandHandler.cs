namespace Common.Net
{
    /// <summary>Runs an incoming call (method id and its arguments) on the interface it targets.</summary>
    public interface ICommandHandler
    {
        void ObjectCommand(IReplyWaiter waiter, int command, Nexus.ByteReader data);
    }
}
