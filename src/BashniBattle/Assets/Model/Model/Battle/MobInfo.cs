/*
 * Describes a bot: its id, master, type, creation position, tower state, max HP and damage.
 */
using Common.Geometry;
using Common.Nexus;
using TorriRex.Model.Config;

namespace TorriRex.Model.Battle
{
    public struct MobInfo
    {
        public ObjectId Id;
        public ObjectId MasterId;
        public BotType Type;
        public Vector3Net CreationPos;
        public TowerState State;
        public int MaxHp;
        public Damage Damage;

        public override string ToString()
        {
            // Id is the fourth argument, but placeholder {3} is written first, so the text starts
            // with Id.
            return string.Format("{{Id: {3}, MasterId: {0}, Type: {1}, CreationPos: {2}, HP: {4}, Damage: {5}}}",
                                 MasterId, Type, CreationPos, Id, MaxHp, Damage);
        }
    }
}
