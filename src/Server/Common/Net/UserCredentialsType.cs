namespace Common.Net
{
    /// <summary>Where a user's credentials (or a payment's receipt) come from; the codes follow TorriRex.Common.Net.Platform.</summary>
    public enum UserCredentialsType
    {
        None = 0,
        Vk = 2,
        Android = 9,
    }
}
