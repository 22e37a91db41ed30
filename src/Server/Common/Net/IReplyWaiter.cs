namespace Common.Net
{
    /// <summary>Gets the outcome of one handled call: the reply data, or why it failed.</summary>
    public interface IReplyWaiter
    {
        void Processed(Nexus.IByteView data = null);

        void Failed(InvokationResult result, string message);
    }
}
