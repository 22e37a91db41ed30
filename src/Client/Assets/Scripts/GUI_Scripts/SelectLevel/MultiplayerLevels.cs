namespace UnityClient.GUI_Scripts.SelectLevel
{
    /// <summary>The levels offered on the level choice screen (each but None/Unknown/Random is one battle map).</summary>
    public enum MultiplayerLevels
    {
        None,
        Unknown,
        Random,
        Volcano,
        Lilies,
        Village,
        Factory,
    }
}
