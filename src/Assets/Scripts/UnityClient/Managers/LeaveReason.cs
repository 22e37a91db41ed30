namespace UnityClient.Managers
{
    /// <summary>Why the player left a battle (sent with the end-of-battle statistics).</summary>
    public enum LeaveReason
    {
        Unknown,
        BattleEnd,
        GameMenuExit,
        StatisticExit,
        AppQuit,
    }
}
