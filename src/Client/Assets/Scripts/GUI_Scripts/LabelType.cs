namespace UnityClient.GUI_Scripts
{
    /// <summary>The ship parameter labels (the key of their text in the ShipParametersCommon section of the language file).</summary>
    public enum LabelType
    {
        GunDamage,
        LauncherDamage,
        RocketDamage,
        LaserDamage,
        Armor,
        Energy,
        Speed,
    }
}
