/*
 * Numbers the tutorial states. NullStateID is pinned to 0, and the others take the next number in
 * declaration order, from LoadWelcomeScene at 1 to EndTutorial at 26.
 */
namespace UnityClient.Tutorial
{
    /// <summary>The tutorial states, in the order the tutorial runs them; NullStateID (0) is "no state".</summary>
    public enum StateID
    {
        /// <summary>
        /// Only this member has an explicit value, so inserting or moving a later state renumbers
        /// every state after it.
        /// </summary>
        NullStateID = 0,
        LoadWelcomeScene,
        Welcome,
        LoadTutorial1Scene,
        MovementExplain,
        AttackExplain,
        AttackEnemy1,
        HealBonusExplain,
        DDBonusExplain,
        AttackEnemy2,
        TramplinExplain,
        AttackEnemy3BeforeRocket,
        EvadeRocket,
        AttackEnemy3AfterRocket,
        TutorialDone,
        LoadUpgradeShipScene,
        GetTutorialReward,
        UpgradeShip,
        BuyAbility,
        PresentPremium,
        UpgradeShipDone,
        LoadTutorial2Scene,
        BossFight,
        ExamDone,
        LoadTutorialCompleteScene,
        TutorialComplete,
        EndTutorial,
    }
}
