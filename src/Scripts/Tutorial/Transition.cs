/*
 * Numbers the events of the tutorial state machine. NullTransition is fixed at 0, and every other
 * event takes the next number in declaration order, from ForceWelcome at 1 to OnTutorialDone at
 * 28.
 */
namespace UnityClient.Tutorial
{
    /// <summary>The events that move the tutorial state machine on; NullTransition (0) is "no event".</summary>
    public enum Transition
    {
        /// <summary>
        /// Only this member has an explicit value, so inserting an event before the end shifts the
        /// number of each event after it.
        /// </summary>
        NullTransition = 0,
        ForceWelcome,
        ForceUpgradeShip,
        ForceDone,
        WelcomeStateDone,
        TutorialMapLoaded,
        MovementChecked,
        AttackChecked,
        HealExplainRequired,
        BonusesTaked,
        DDBonusToken,
        Enemy2Die,
        TramplinUsed,
        RocketNear,
        RocketDodged,
        Enemy3Die,
        TutorialDone,
        OnUpgradeShipSceneLoad,
        GarageLoaded,
        OnAcceptTutorialReward,
        OnUpgradeShip,
        OnBoughtAbility,
        OnPremiumPresented,
        UpgradeShipStageDone,
        OnExamSceneLoad,
        BossDie,
        ExamDone,
        OnCompleteSceneLoad,
        OnTutorialDone,
    }
}
