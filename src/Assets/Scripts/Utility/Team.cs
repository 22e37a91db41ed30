namespace UnityClient.Utility
{
    /// <summary>The side a battle object fights on (see TeamUtils for who is whose enemy).</summary>
    public enum Team
    {
        None = 0,
        Default = None,
        Blue,
        Red,
        EnemyToAll,
        Dead,
    }
}
