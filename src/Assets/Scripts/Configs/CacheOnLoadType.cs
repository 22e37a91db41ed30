namespace Configs
{
    /// <summary>When a loaded asset bundle is read into the cache at once (BundlesEntry.CacheOnLoad).</summary>
    public enum CacheOnLoadType
    {
        Always,
        InitNotNecessary,
        Never
    }
}
