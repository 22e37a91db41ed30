namespace UnityClient.Utility
{
    /// <summary>The logger BotBase aliases as Logger; bots log through MonoBehaviourUtils' extensions, nothing calls this.</summary>
    public static class Logger
    {
    }
}
