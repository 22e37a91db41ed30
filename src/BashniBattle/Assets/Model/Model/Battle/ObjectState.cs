/*
 * Groups an object's position snapshot with its current Hp, Mp and active effects, as passed with
 * player and bot state events.
 */
using System.Collections.Generic;

namespace TorriRex.Model.Battle
{
    public struct ObjectState
    {
        public ObjectPosition Position;
        public float Hp;
        public float Mp;
        public IEnumerable<Effect> Effects;

        public override string ToString()
        {
            return string.Format("Position: {0}, Hp: {1}, Mp: {2}, Effects: {3}",
                Position, Hp, Mp, Effects);
        }
    }
}
