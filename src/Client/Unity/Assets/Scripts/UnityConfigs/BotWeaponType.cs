namespace UnityClient.Configs
{
    /// <summary>The weapon set of a bot kind; BotsWeaponConfig.data holds the parameters of each.</summary>
    public enum BotWeaponType
    {
        Machinegun1,
        Machinegun2,
        Machinegun3,
        Machinegun4,
        Machinegun5,
        MachinegunTest,
        AbilityTower,
        Kamikadze1,
        Rocket1,
        Rocket2,
        Rocket3,
        Rocket4,
        Rocket5,
        RocketTest,
        Flame1,
        Flame2,
        Flame3,
        Flame4,
        Flame5,
        FlameTest,
        TutorialBot,
        TutorialMachinegunBot,
        TutorialBoss,
        /// <summary>
        /// These two, QuadPlasmer and Boss, reuse other kinds' parameter sets in BotsWeaponConfig.
        /// </summary>
        TutorialHelicopterBullet,
        TutorialHelicopterRocket,
        QuadPlasmer,
        Boss,
    }
}
