namespace UnityClient.PlayerScripts
{
    /// <summary>Marks the controller of another player's ship (AnotherPlayerController); nothing calls through it.</summary>
    public interface IAnotherPlayerController
    {
    }
}
