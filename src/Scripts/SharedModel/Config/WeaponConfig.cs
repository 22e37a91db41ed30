/*
 * Static registry of weapon templates keyed by weapon type and level. The static constructor fills
 * it with one level-0 template per weapon type. Get looks up level 0 only. SetConfigString parses
 * a tuning line and replaces the template with a copy that has new damage and cooldown values; for
 * grenades and lasers it changes the static shoot interval instead of the cooldown. WeaponTemplate
 * is an immutable record that can report its damage per second.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TorriRex.Model.Types;

namespace TorriRex.Model.Config
{
    public static class WeaponConfig
    {
        /// <summary>
        /// Also scales the laser's per-shot damage at initialization. Changing it later through
        /// SetConfigString does not rescale the stored laser damage.
        /// </summary>
        public static TimeSpan LaserShootDeltaTime = TimeSpan.FromSeconds(0.15);
        public static TimeSpan GrenadeShootDeltaTime = TimeSpan.FromSeconds(0.1);
        public static float FireDelay = 1.0f;
        public static float FireAnimationTime = 4.0f;
        
        /// <summary>
        /// Keyed by GetKey(type, level).
        /// </summary>
        private static readonly Dictionary<int, WeaponTemplate> weapons = new Dictionary<int, WeaponTemplate>();

        static WeaponConfig()
        {
            InitWeaponsConfig();
        }

        /// <summary>
        /// Keys are distinct as long as the type's numeric value is below 256. Example: type value
        /// 3 at level 1 gives key 259.
        /// </summary>
        private static int GetKey(WeaponType type, byte level) 
        {
            return level*256 + (int)type;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so each type/level pair can be added only
        /// once; Edit overwrites instead.
        /// </summary>
        public static void Add(WeaponTemplate t)
        {
            weapons.Add(GetKey(t.Type, t.Level), t);
        }

        /// <summary>
        /// Returns null when no level-0 template exists for the type.
        /// </summary>
        public static WeaponTemplate Get(WeaponType type)
        {
            WeaponTemplate res;
            return (weapons.TryGetValue(GetKey(type, 0), out res) ? res : null);
        }

        /// <summary>
        /// Throws NullReferenceException for an unregistered type, because Get returns null.
        /// </summary>
        public static float Dps(WeaponType wt)
        {
            return Get(wt).Dps();
        }

        public static IEnumerable<WeaponTemplate> GetValues()
        {
            return weapons.Values.AsEnumerable();
        }

        /// <summary>
        /// Laser damage is 8 per second times the shoot interval, so each 0.15 s shot deals 1.2 and
        /// its Dps is 8. The others come to cannon 9/1 = 9, grenade 4/0.3 ≈ 13.3 and rocket 30/2.5
        /// = 12 damage per second. The fifth argument is energy.
        /// </summary>
        private static void InitWeaponsConfig()
        {
                Add(new WeaponTemplate(WeaponType.Cannon, 
                                      0,
                                      new Damage(9f, DamageType.Cannon),
                                      TimeSpan.FromSeconds(1), 
                                      0.40f,
                                      "model1",
                                      "icon1",
                                      "Crossfire I",
                                      new Cost(Currency.Money, 100)));

                Add(new WeaponTemplate(WeaponType.Grenade,
                                      0,
                                      new Damage(4, DamageType.Grenade),
                                      TimeSpan.FromSeconds(0.3),
                                      0.05f,
                                      "model1",
                                      "icon1",
                                      "Flamer I", new Cost(Currency.Money, 100)));

            Add(new WeaponTemplate(WeaponType.Laser,
                                       0,
                                       new Damage(8 * (float)LaserShootDeltaTime.TotalSeconds, DamageType.Laser),
                                       LaserShootDeltaTime,
                                       0.15f,
                                       "model1",
                                       "icon1",
                                       "Beam I",
                                       new Cost(Currency.Money, 100)));

            Add(new WeaponTemplate(WeaponType.Rocket,
                                       0,
                                       new Damage(30, DamageType.Rocket),
                                       TimeSpan.FromSeconds(2.5),
                                       3.5f,
                                       "model1",
                                       "icon1",
                                       "Boom I",
                                       new Cost(Currency.Money, 100)));

        }

        /// <summary>
        /// Inserts the template, or replaces the one with the same type and level.
        /// </summary>
        private static void Edit(WeaponTemplate newTemplate)
        {
            weapons[GetKey(newTemplate.Type, newTemplate.Level)] = newTemplate;
        }

        /// <summary>
        /// Case-insensitive prefix test; a null string throws.
        /// </summary>
        public static bool IsWeaponString(string str)
        {
            return str.ToLower().StartsWith("weapon");
        }

        /// <summary>
        /// Replaces the template for that weapon type (the key comes from the existing template, so
        /// level 0).
        /// </summary>
        public static void SetConfigString(string str)
        {
//            weapon:cannon;damage 0.2;
//            weapon:cannon;firerate 0.3;
//            weapon:grenade;damage 0.2;
//            weapon:grenade;firerate 0.3;
//            weapon:rocket;damage 0.2;
//            weapon:rocket;firerate 0.3;
//            weapon:laser;damage 0.2;
//            weapon:laser;firerate 0.3;
            var parts = str.Split(new[] {':', ';'}, StringSplitOptions.RemoveEmptyEntries);
            // Splitting on ':' and ';' with empties removed turns "weapon:laser;firerate 0.3;"
            // into ["weapon", "laser", "firerate 0.3"]. Index 0 is never checked and index 1 names
            // the weapon.
            var type = ParseWeaponType(parts[1]);
            var existsTemplate = Get(type);
            // Starts from the current values, so a parameter left out of the string keeps its old
            // value. "damage" replaces the amount; it is not a multiplier.
            float newDamage = existsTemplate.Damage.Amount;
            var newCooldown = existsTemplate.Cooldown;
            for (var i = 2; i < parts.Length; ++i)
            {
                // Splits on single spaces, so a doubled space leaves an empty value and parsing
                // then fails.
                var subparts = parts[i].Trim().Split(new []{' '});
                var name = subparts[0].Trim().ToLower();
                var value = subparts[1].Trim();
                switch (name)
                {
                    case "damage":
                        {
                            // AllowDecimalPoint with the invariant culture accepts only '.'
                            // decimals, with no sign or exponent.
                            newDamage = Single.Parse(value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture);
                            break;
                        }
                    case "firerate":
                        {
                            var sec = TimeSpan.FromSeconds(Double.Parse(value, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture));
                            // For grenades and lasers only the static shoot interval changes, and
                            // the template's cooldown stays as it was. Any such change already
                            // applied stays in place if a later parameter throws.
                            if(type == WeaponType.Grenade)
                                GrenadeShootDeltaTime = sec;
                            else if (type == WeaponType.Laser)
                                LaserShootDeltaTime = sec;
                            else
                                newCooldown = sec;
                            break;
                        }
                    default: throw new ArgumentException("wrong param name " + name);
                }
            }
            // Every field except damage amount and cooldown is copied from the existing template.
            var newTemplate = GetNewTemplate(existsTemplate, newDamage, newCooldown);
            Edit(newTemplate);
        }
        private static WeaponTemplate GetNewTemplate(WeaponTemplate exists, float damage, TimeSpan cooldown)
        {
            var res = new WeaponTemplate(exists.Type,
                                     exists.Level,
                                     new Damage(damage, exists.Damage.Type),
                                     cooldown,
                                     exists.Energy,
                                     exists.Model,
                                     exists.Icon,
                                     exists.Name,
                                     exists.BuyCost);
            
            return res;
        }

        /// <summary>
        /// Case-insensitive and trimmed; any other name throws ArgumentException.
        /// </summary>
        private static WeaponType ParseWeaponType(string str)
        {
            switch (str.ToLower().Trim())
            {
                case "cannon": return WeaponType.Cannon;
                case "rocket": return WeaponType.Rocket;
                case "laser": return WeaponType.Laser;
                case "grenade": return WeaponType.Grenade;

                default: throw new ArgumentException("wrong weapon Type for parse: " + str);
            }
        }
    }

    /// <summary>
    /// Immutable after construction because every setter is private; changes go through a new
    /// instance.
    /// </summary>
    public class WeaponTemplate
    {
        public WeaponType Type { get; private set; }
        public byte Level { get; private set; }
        public string Model { get; private set; }
        public string Icon { get; private set; }
        public string Name { get; private set; }
        public Cost BuyCost { get; private set; }
        public float Energy { get; private set; }
        public Damage Damage { get; private set; }

        public TimeSpan Cooldown { get; private set; }

        public WeaponTemplate(WeaponType type, byte level, Damage damage, TimeSpan cooldown, float energy, string model, string icon, string name, Cost buyCost)
        {
            Type = type;
            Level = level;
            Model = model;
            Icon = icon;
            Name = name;
            BuyCost = buyCost;
            Energy = energy;
            Damage = damage;
            Cooldown = cooldown;
        }

        /// <summary>
        /// Damage per cooldown second. A zero cooldown gives infinity through double division.
        /// </summary>
        public float Dps()
        {
            return (float)(Damage.Amount/Cooldown.TotalSeconds);
        }

    }
}
