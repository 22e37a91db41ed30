namespace UnityClient.Configs
{
    /// <summary>The kind of a scene (SceneTypeUtils.SceneType gives it for a GameScene).</summary>
    public enum SceneType
    {
        Unknown,
        Garage,
        Tutorial,
        Battle
    }
}
