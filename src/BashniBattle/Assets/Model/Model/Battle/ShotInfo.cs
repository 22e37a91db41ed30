/*
 * Describes one shot or ability use: actor, ability, weapon type and level, gun aim, target object
 * or optional target point, shot id, an extra parameter, the time and the resulting hits.
 */
using System;
using Common.Geometry;
using Common.Nexus;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Model.Battle
{
    public struct ShotInfo
    {
        public ObjectId ActorId;
        public AbilityId AbilityId;
        public WeaponType WeaponType;
        public int Level;
        public QuaternionNet GunRotation;
        public ObjectId Target;
        public Vector3Net? TargetPos;
        public int Id;
        /// <summary>
        /// Returns the same value as Id, under the name used for shells.
        /// </summary>
        public int ShellId { get { return Id; } }
        public float Param;
        public DateTime Time;
        public HitInfo[] Hits;

        public override string ToString()
        {
            return string.Format("{{ActorId: {0}, AbilityId: {1}, WeaponType: {2}, Level: {3}, GunRotation: {4}, Target: {5}, TargetPos: {6}, Id: {7}, Param: {8}, Time: {9}, Hits: {10}}}",
                ActorId, AbilityId, WeaponType, Level, GunRotation, Target, TargetPos, Id, Param, Time, Hits);
        }
    }
}
