namespace UnityClient.Configs
{
    /// <summary>A group of game scenes that ships in one scene bundle.</summary>
    public enum GameSceneType
    {
        Tutorial,
        Battle
    }
}
