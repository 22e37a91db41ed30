/*
 * Tracks one ship's abilities (and per-weapon hotkey entries) as ShipAction records keyed by an
 * int, checked against the ship's template for requirements and maximum levels. Every write goes
 * through Put, which drops ids the template lacks and clamps levels. A positive Level means
 * usable, 0 means not learned, and a negative Level means learned but switched off by ChangeUsage.
 * Usable active abilities also hold a slot in a dense 0-based Order sequence, which NextOrder,
 * ChangeUsage, SwapOrder and MakeOrdered maintain; NoOrder marks entries outside that sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Nexus;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Model.Boat
{
    public class ShipAbilities
    {
        public const int AbilitiesInGame = 100;
        public const int NoHotKey = -1;
        /// <summary>
        /// Marks an entry with no slot in the active ordering.
        /// </summary>
        public const byte NoOrder = 255;

        readonly Ship _ship;
        /// <summary>
        /// ShipAction is a struct, so values read from here are copies and must be written back
        /// through Put to take effect.
        /// </summary>
        readonly Dictionary<int, ShipAction> _value = new Dictionary<int, ShipAction>();

        internal ShipAbilities(Ship ship)
        {
            _ship = ship;

            // Grants level 1 to each ability whose first tier needs ship level 0; Upgrade also
            // gives active ones the next order slot.
            foreach (var ability in _ship.Template.Abilities.abilities)
            {
                AbilityId req;
                int reqLv;
                _ship.Template.Abilities.GetRequirement(ability.Id, 0, out req, out reqLv);
                if (reqLv == 0)
                    Upgrade(ability.Id);
            }
        }

        #region Getters
        /// <summary>
        /// Passive and Improve count only a positive level, so switched-off abilities are excluded.
        /// </summary>
        public IEnumerable<AbilityInfo> Active { get { return _ship.Template.Abilities.Active.Where(info => CanUse(info.Id)); } }
        public IEnumerable<AbilityInfo> Passive { get { return _ship.Template.Abilities.Passive.Where(info => Level(info.Id) > 0); } }
        public IEnumerable<AbilityInfo> Improve { get { return _ship.Template.Abilities.Improve.Where(info => Level(info.Id) > 0); } }

        public int Level(AbilityId ability)
        {
            ShipAction action;
            return _value.TryGetValue(Key(ability), out action) ? action.Level : 0;
        }

        public int HotKey(AbilityId ability)
        {
            ShipAction action;
            return _value.TryGetValue(Key(ability), out action) ? action.HotKey : 0;
        }

        public int HotKey(WeaponType weaponType)
        {
            ShipAction action;
            return _value.TryGetValue(Key(weaponType), out action) ? action.HotKey : 0;            
        }

        public bool CanUse(AbilityId ability)
        {
            return Level(ability) > 0;
        }

        public bool FullyUpgraded(AbilityId ability)
        {
            return _ship.Template.Abilities.MaxAbilityLvl(ability) <= Level(ability);
        }
        
        /// <summary>
        /// Checks run in a fixed order, so a blocked ability reports SmallShipLevel before
        /// NoDependency before AlreadyHas; the requirement looked up is the one for the tier after
        /// curLv.
        /// </summary>
        public OperationResult CheckUpgrade(AbilityId ability)
        {
            AbilityId req;
            int reqLv;
            int curLv = Level(ability);

            _ship.Template.Abilities.GetRequirement(ability, curLv, out req, out reqLv);
            if (_ship.GetLevel() < reqLv)
                return OperationResult.SmallShipLevel;
            // A switched-off prerequisite (negative level) counts as missing.
            if (req > 0 && Level(req) <= 0)
                return OperationResult.NoDependency;
            if (FullyUpgraded(ability))
                return OperationResult.AlreadyHas;

            return OperationResult.Ok;
        }

        /// <summary>
        /// Sum of current levels over sum of template maximums, e.g. levels 1 and 2 with maximums 3
        /// and 3 give 3/6 = 0.5.
        /// </summary>
        public float AbilitiesProgress()
        {
            int progress = 0;
            int total = 0;

            foreach (var abil in _ship.Template.Abilities.abilities)
            {
                progress += Level(abil.Id);
                total += _ship.Template.Abilities.MaxAbilityLvl(abil.Id);
            }

            return (float)progress / total;
        }

        /// <summary>
        /// Mirrors CheckUpgrade's order of checks but returns readable text.
        /// </summary>
        public string WhyCantUpgrade(AbilityId ability)
        {
            AbilityId req;
            int reqLv;
            int curLv = Level(ability);

            _ship.Template.Abilities.GetRequirement(ability, curLv, out req, out reqLv);
            if (_ship.GetLevel() < reqLv)
                return string.Format("shiplevel: {0}<{1}. ability Tier: {2}", _ship.GetLevel(), reqLv, curLv);
            if (req != 0 && Level(req) == 0)
                return "prev: " + req;
            if (FullyUpgraded(ability))
                return "fully";

            return "can";
        }
        
        /// <summary>
        /// Cost of the next level, taken from the template at Level + 1.
        /// </summary>
        public Cost? Cost(AbilityId ability)
        {
            return _ship.Template.Abilities.Cost(ability, Level(ability) + 1);
        }
        #endregion

        #region Modification methods
        public void Upgrade(AbilityId ability)
        {
            ShipAction action;
            int id = Key(ability);
            // A new entry starts at level 0 with no hotkey, so the increment below makes it level
            // 1.
            if (!_value.TryGetValue(id, out action))
            {
                action = MakeAction(id);
                if (ability.IsActive())
                    action.Order = (byte) NextOrder();
            }
            action.Level++;
            Put(action);
        }

        /// <summary>
        /// Scans stored entries only; default weapon entries added by AsList are not seen.
        /// </summary>
        public bool HotKeyUsed(short hotkey)
        {
            foreach (var action in _value.Values)
                if (action.HotKey == hotkey)
                    return true;

            return false;
        }
        
        /// <summary>
        /// Toggles an ability on or off by negating its level, so the learned level survives a
        /// switch-off.
        /// </summary>
        public bool ChangeUsage(AbilityId ability)
        {
            ShipAction action;
            if (!_value.TryGetValue(Key(ability), out action))
                return false;

            action.Level *= -1;
            if (action.Level > 0)
                action.Order = (byte)NextOrder();
            else
            {
                // Closes the gap left by the removed slot: with orders 0,1,2 and slot 1 switched
                // off, the entry at 2 moves to 1. The snapshot lets Put write into the dictionary
                // during the loop.
                foreach (var other in _value.Values.ToList())
                    if (other.Order != NoOrder && other.Order > action.Order)
                    {
                        var toDecrease = other;
                        toDecrease.Order--;
                        Put(toDecrease);
                    }

                action.Order = NoOrder;
            }
            Put(action);
            return true;
        }

        public bool SwapOrder(AbilityId abil1, AbilityId abil2)
        {
            ShipAction action1, action2;
            if (!_value.TryGetValue(Key(abil1), out action1) || !_value.TryGetValue(Key(abil2), out action2))
                return false;

            // Swaps whatever values are stored, NoOrder included.
            var order = action1.Order;
            action1.Order = action2.Order;
            action2.Order = order;
            
            Put(action1);
            Put(action2);
            return true;
        }

        public void SaveHotKey(AbilityId ability, short keyCode)
        {
            SaveHotKey(Key(ability), keyCode);
        }

        /// <summary>
        /// entryId may be an ability key or a weapon key; a missing entry is created with level 0
        /// before the key is stored.
        /// </summary>
        public void SaveHotKey(int entryId, short keyCode)
        {
            ShipAction action;
            if (!_value.TryGetValue(entryId, out action))
                action = MakeAction(entryId);
            action.HotKey = keyCode;
            Put(action);
        }

        /// <summary>
        /// Replaces all contents; because entries pass through Put, unknown ids are dropped and
        /// levels clamped.
        /// </summary>
        public void Set(IEnumerable<ShipAction> actions)
        {
            _value.Clear();
            foreach (var action in actions)
                Put(action);
        }

        /// <summary>
        /// Adds a default entry for each settable weapon type that has none stored; these are
        /// returned only, not stored.
        /// </summary>
        public IList<ShipAction> AsList()
        {
            var result = new List<ShipAction>(_value.Values);
            foreach (var weaponType in _ship.Template.SettableWeapons.GetSettableWeaponTypes())
            {
                if (!_value.ContainsKey(ShipAction.WeaponKey(weaponType)))
                    result.Add(MakeAction(ShipAction.WeaponKey(weaponType)));
            }

            return result;
        }

        /// <summary>
        /// Passes each entry's Order to GrowAndSet as its position in the list, so the array
        /// follows the hotbar order.
        /// </summary>
        public AbilityId[] MakeOrdered()
        {
            var result = new List<AbilityId>(_value.Count);
            foreach (var action in _value.Values)
                if (action.IsAbility && action.Order != NoOrder)
                    result.GrowAndSet(action.Order, action.AbilityId);

            return result.ToArray();
        }

        internal void ForceMaxUpgrade()
        {
            var template = _ship.Template;
            // Taken once before the loop and advanced only for newly created active entries;
            // existing entries keep their slots.
            int order = NextOrder();
            foreach (var info in template.Abilities.abilities)
            {
                int id = Key(info.Id);
                int maxLv = template.Abilities.MaxAbilityLvl(info.Id);

                ShipAction action;
                if (!_value.TryGetValue(id, out action))
                {
                    action = MakeAction(id);
                    action.Level = maxLv;
                    action.Order = info.Active ? (byte)order++ : NoOrder;
                }

                action.Level = maxLv;
                Put(action);
            }
        }

        /// <summary>
        /// True when no ability can be upgraded right now, which includes abilities blocked by ship
        /// level or dependency, not only fully upgraded ones.
        /// </summary>
        public bool IsMaxed()
        {
            foreach (var info in _ship.Template.Abilities.abilities)
                if (CheckUpgrade(info.Id) == OperationResult.Ok)
                    return false;
            return true;
        }
        #endregion

        /// <summary>
        /// Returns one past the highest used slot, or 0 if none: orders 0,1,3 give 4.
        /// </summary>
        private int NextOrder()
        {
            int maxOrder = -1;
            foreach (var abil in _value.Values)
                if (abil.Order != NoOrder)
                    maxOrder = System.Math.Max(maxOrder, abil.Order);
            return ++maxOrder;
        }
        
        private void Put(ShipAction value)
        {
            if (value.Id == 0)
                throw new System.InvalidOperationException("Trying to put zero to abilities");
            
            // Entries the template does not report through HaveAbility are silently ignored.
            if (!_ship.Template.Abilities.HaveAbility((AbilityId) value.Id))
                return;

            // Caps level at the template maximum.
            value.Level = System.Math.Min(value.Level, _ship.Template.Abilities.MaxAbilityLvl((AbilityId) value.Id));
            _value[value.Id] = value;
        }

        private static int Key(AbilityId id) { return ShipAction.AbilityKey(id); }
        private static int Key(WeaponType weaponType) { return ShipAction.WeaponKey(weaponType); }
        private static ShipAction MakeAction(int id)
        {
            if(id == 0)
                throw new System.InvalidOperationException("Trying to create zero action");
            return new ShipAction
                       {
                           Id = id,
                           Level = 0,
                           HotKey = NoHotKey,
                           Order = NoOrder
                       };
        }
    }
}
