/*
 * Plain data for one battle: the scene, how many spawn points it has and where each bonus sits,
 * each type with a brace-style ToString for logs. Map.BattleInfo builds a BattleInfo from a Map.
 */
using System;
using Common.Geometry;
using Common.Nexus;

namespace TorriRex.Model.Config
{
    public struct BattleInfo
    {
        public GameScene Scene;
        public int SpawnPoints;
        public Bonus[] Bonuses;

        public override string ToString()
        {
            return $"{{Scene: {Scene}, SpawnPoints: {SpawnPoints}, Bonuses: {Output.Enumerable(Bonuses)}}}";
        }
    }

    public struct Bonus
    {
        public BonusType Type;
        public Vector3Net Position;

        /// <summary>
        /// Always 0.33, whatever the bonus Type or Position.
        /// </summary>
        public float Amount
        {
            get { return 0.33f; }
        }

        public override string ToString()
        {
            return $"{{Type: {Type}, Position: {Position}}}";
        }
    }
}
