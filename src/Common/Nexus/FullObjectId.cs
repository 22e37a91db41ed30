/*
 * Pairs an ObjectId with an int kind so that ids of different kinds stay distinct. Two values are
 * equal only when both the kind and the id match, and ToString shows them as kind/id, for example
 * 1/42.
 */
using System;

namespace Common.Nexus
{
    /// <summary>An object id together with the kind of object it names (1: user).</summary>
    public struct FullObjectId : IEquatable<FullObjectId>
    {
        public readonly int Kind;
        public readonly ObjectId Id;

        public FullObjectId(int kind, ObjectId id)
        {
            Kind = kind;
            Id = id;
        }

        public bool Equals(FullObjectId other) { return Kind == other.Kind && Id == other.Id; }
        public override bool Equals(object obj) { return obj is FullObjectId && Equals((FullObjectId)obj); }
        public override int GetHashCode() { return Kind * 397 ^ Id.GetHashCode(); }
        public override string ToString() { return Kind + "/" + Id; }
    }
}
