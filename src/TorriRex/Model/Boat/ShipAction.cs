/*
 * Holds one ability or weapon entry, storing level, hotkey and order slot, with both kinds sharing
 * one int Id. Abilities use their non-negative id; weapon types map to negatives so the two never
 * collide.
 */
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Model.Boat
{
    public struct ShipAction
    {
        public int Id;
        public int Level;
        public int HotKey;
        public byte Order;

        public AbilityId AbilityId { get { return ToAbility(Id); } }
        public WeaponType WeaponType { get { return ToWeaponType(Id); } }
        public bool IsAbility { get { return Ability(Id); } }
        public override string ToString()
        {
            return string.Format("{{Id: {0}, Level: {1}, HotKey: {2}, Order: {3}}}", Id, Level, HotKey, Order);
        }

        /// <summary>
        /// WeaponType 0 maps to -1 and 2 maps to -3; ToWeaponType reverses it, (-(-3 + 1)) = 2.
        /// </summary>
        public static int WeaponKey(WeaponType wt){ return -((int)wt + 1); }
        public static WeaponType ToWeaponType(int num) { return (WeaponType)(-(num + 1)); }
        public static bool Weapon(int num) { return num < 0; }

        public static int AbilityKey(AbilityId id){return (int)id;}
        public static bool Ability(int id){return id >= 0;}
        public static AbilityId ToAbility(int id) { return (AbilityId)id; }
    }
}
