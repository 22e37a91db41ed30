namespace UnityClient.Bots
{
    /// <summary>What a monster moves to or attacks (Monsters.StrategyDestination).</summary>
    public enum MonsterStrategy
    {
        Null,
        Self,
        AttackPlayerMonster,
        Player = AttackPlayerMonster,
    }
}
