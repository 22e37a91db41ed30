namespace UnityClient.Hud
{
    /// <summary>What a radar icon marks; RadarIconsManager.IconTypes maps each to a sprite and depth.</summary>
    public enum RadarTypeElement
    {
        /// <summary>
        /// A new value needs its own entry in RadarIconsManager.IconTypes.
        /// </summary>
        Player,
        Enemy,
        AllyTower,
        EnemyTower,
        BonusEnabled,
        BonusDisabled,
    }
}
