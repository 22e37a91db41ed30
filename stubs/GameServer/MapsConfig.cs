// Stand-in for the game server's map configuration (the Maps config item that it sends at login): the server's
// map files are not in the project, so each battle scene gets a plain open map: spawn points on a circle facing
// its centre, one bonus of each kind near the centre (on the tutorial map: on its course), no obstacles.
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Geometry;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace GameServerStandIn
{
    public static class MapsConfig
    {
        private const int SpawnPoints = 8;
        private const float SpawnRadius = 60;
        private const float BonusRadius = 15;

        private static readonly GameScene[] Scenes = { GameScene.Volcano, GameScene.Lilies, GameScene.Village, GameScene.Factory, GameScene.Tutorial };
        private static readonly BonusType[] BonusTypes = { BonusType.Damage, BonusType.Health, BonusType.Energy };

        // The tutorial map's bonuses lie on its course, which runs from spawn point 0 toward -x: the heal bonus, then
        // the double damage, that its states call for in turn; the energy aside.
        private static readonly Bonus[] TutorialBonuses =
        {
            new Bonus { Type = BonusType.Health, Position = new Vector3Net(24, 0, 0) },
            new Bonus { Type = BonusType.Damage, Position = new Vector3Net(12, 0, 0) },
            new Bonus { Type = BonusType.Energy, Position = new Vector3Net(-20, 0, 40) },
        };

        public static Map[] Make()
        {
            return Scenes.Select(scene => new Map
            {
                Scene = scene,
                Obstacles = new List<Obstacle>(),
                SpawnPoints = Enumerable.Range(0, SpawnPoints).Select(i =>
                {
                    var position = OnCircle(SpawnRadius, i, SpawnPoints);
                    var rotation = QuaternionNet.LookRotation(-position / SpawnRadius, new Vector3Net(0, 1, 0));
                    return new SpawnPoint { Position = position, Rotation = rotation };
                }).ToArray(),
                Bonuses = scene == GameScene.Tutorial ? TutorialBonuses.ToArray() : BonusTypes.Select((type, i) => new Bonus { Type = type, Position = OnCircle(BonusRadius, i, BonusTypes.Length) }).ToArray(),
            }).ToArray();
        }

        private static Vector3Net OnCircle(float radius, int index, int count)
        {
            var angle = 2 * Math.PI * index / count;
            return new Vector3Net((float)(radius * Math.Cos(angle)), 0, (float)(radius * Math.Sin(angle)));
        }
    }
}
