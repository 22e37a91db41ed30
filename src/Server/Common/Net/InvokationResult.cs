namespace Common.Net
{
    /// <summary>Why a call failed (IReplyWaiter.Failed, InvokationException).</summary>
    public enum InvokationResult
    {
        Unexpected = 2,
    }
}
