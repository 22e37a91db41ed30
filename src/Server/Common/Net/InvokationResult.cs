namespace Common.Net
{
    /// <summary>Why a call failed (IReplyWaiter.Failed, InvokationException).</summary>
    public enum InvokationResult
    {
        Success = 0,
        NotFound = 1,
        Unexpected = 2,
    }
}
