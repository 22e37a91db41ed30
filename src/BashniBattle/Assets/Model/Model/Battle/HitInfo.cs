/*
 * Carries one hit: who hit whom with which ability and shot, at what distance, the damage dealt
 * and the effects applied. ToString prints Effects through Output.Enumerable.
 */
using System.Collections.Generic;
using Common.Nexus;
using TorriRex.Model.Config;

namespace TorriRex.Model.Battle
{
    public struct HitInfo
    {
        public AbilityId AbilityId;
        public ObjectId Actor;
        public ObjectId Victim;
        public int ShootId;
        public float Distance;
        public Damage Damage;
        public IList<Effect> Effects;

        public override string ToString()
        {
            return string.Format("{{Actor: {0}, Victim: {1}, ShootId: {2}, Distance: {3}, Damage: {4}, Effects: {5}}}",
                                 Actor, Victim, ShootId, Distance, Damage, Output.Enumerable(Effects));
        }
    }
}
