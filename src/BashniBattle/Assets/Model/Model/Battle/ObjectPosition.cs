/*
 * Snapshot of an object's position, body rotation and gun rotation at a point in time.
 * SignificantDifference decides whether a new snapshot differs enough from an old one to matter.
 */
using System;
using Common.Geometry;
using Common.Nexus;

namespace TorriRex.Model.Battle
{
    public struct ObjectPosition
    {
        public ObjectId Id;
        public Vector3Net Position;
        public QuaternionNet Rotation;
        public QuaternionNet GunRotation;
        public DateTime Time;

        public ObjectPosition(ObjectId id, Vector3Net position, QuaternionNet rotation, QuaternionNet gunRotation, DateTime time)
        {
            Id = id;
            Position = position;
            Rotation = rotation;
            GunRotation = gunRotation;
            Time = time;
        }

        public override string ToString()
        {
            return string.Format("{{Id: {0}, Position: {1}, Rotation: {2}, GunRotation: {3}, Time: {4}}}",
                                 Id, Position, Rotation, GunRotation, Time);
        }

        public bool SignificantDifference(ObjectPosition other)
        {
            // Returns true as soon as any one of the three parts differs by its own
            // SignificantDifference test; Id and Time are not compared.
            return Position.SignificantDifference(other.Position)
                || Rotation.SignificantDifference(other.Rotation)
                || GunRotation.SignificantDifference(other.GunRotation);
        }
    }
}
