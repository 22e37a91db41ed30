namespace UnityClient.Bots
{
    /// <summary>A monster's weapon; picks its entry in BotsWeaponConfig.</summary>
    public enum AttackType
    {
        Machinegun,
        Rocket,
        SingleBullet,
    }
}
