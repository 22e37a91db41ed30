namespace UnityClient.Configs
{
    /// <summary>The battle camera: top-down tactic view or behind the ship; stored in PlayerPrefs "CameraType".</summary>
    public enum CameraMode
    {
        Null,
        Tactic,
        ThirdPerson,
        Unknown
    }
}
