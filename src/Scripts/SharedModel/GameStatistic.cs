/*
 * Short battle statistics for each player, together with the time the current state ends, plus a
 * readable string form.
 */
using System;
using TorriRex.Model.Battle;
using Common.Nexus;

namespace TorriRex.Model
{
    public struct GameStatistic
    {
        public BattleStatsShort[] PlayersStat;
        
        public DateTime StateEndTime;

        public override string ToString()
        {
            return string.Format("{{StateEndTime: {0}, PlayerStat: {1}}}", StateEndTime, PlayersStat.Enumerable());
        }
    }
}
