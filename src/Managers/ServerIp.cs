namespace UnityClient.Managers
{
    /// <summary>The game server that DevelopManager points the client at (NetworkSettings.Server gives its address).</summary>
    public enum ServerIp
    {
        Test,
        TestObsolete,
        Release,
        MahtanWin,
        Gustos,
        Gangrad,
        Custom
    }
}
