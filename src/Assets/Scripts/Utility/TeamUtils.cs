/*
 * Decides hostility between teams: Dead and None are never enemies, EnemyToAll fights every live
 * team, and otherwise differing teams fight.
 */
using UnityClient.Controllers;
using TorriRex.Model.Config;

namespace UnityClient.Utility
{
    public static class TeamUtils
    {
		public static bool IsEnemies(Team team1, Team team2)
		{
            if (team1 == Team.Dead || team2 == Team.Dead || team1 == Team.None || team2 == Team.None)
            {
                return false;
            }
            // Checked before equality, so two EnemyToAll objects are enemies of each other.
            if (team1 == Team.EnemyToAll || team2 == Team.EnemyToAll)
                return true;
            return team1 != team2;
        }

        public static bool IsEnemyForPlayer(this Team team)
        {
            return IsEnemies(team, Team.Blue);
        }
        
        public static bool IsActive(this Team team)
        {
            return team == Team.Blue || team == Team.Red || team == Team.EnemyToAll;
        }
    }
}
