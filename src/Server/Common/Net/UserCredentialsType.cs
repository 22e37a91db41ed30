namespace Common.Net
{
    /// <summary>Where a user's credentials (or a payment's receipt) come from; the codes follow TorriRex.Common.Net.Platform.</summary>
    public enum UserCredentialsType
    {
        None = 0,
        MailRu = 1,
        Vk = 2,
        Ok = 7,
        Android = 9,
    }
}
