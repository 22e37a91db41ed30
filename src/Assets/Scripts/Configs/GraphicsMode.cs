namespace UnityClient.Configs
{
    /// <summary>Graphics quality; stored in PlayerPrefs "GraphicsHD".</summary>
    public enum GraphicsMode
    {
        Null,
        Sd,
        Hd
    }
}
