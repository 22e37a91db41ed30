/*
 * Describes one hit as an amount, a damage type and a crit flag, with a multiply operator that
 * scales the amount. DamageTypeUtils converts damage types to weapon types and back. The two
 * directions are not inverses: all five ability and effect types map to WeaponType.Ability, but
 * Ability maps back only to DamageAbility. So ArmorAbility becomes DamageAbility after a round
 * trip.
 */
using System;
using TorriRex.Model.Types;

namespace TorriRex.Model.Config
{
    public struct Damage
    {
        public float Amount;
        public DamageType Type;
        public bool IsCrit;

        public Damage(float amount, DamageType type, bool isCrit = false)
        {
            Amount = amount;
            Type = type;
            IsCrit = isCrit;
        }

        public override string ToString()
        {
            return $"{{Amount: {Amount}, DamageType: {Type}, IsCrit: {IsCrit}}}";
        }

        /// <summary>
        /// damage is a copy, so the caller's value is untouched, and Type and IsCrit carry over
        /// unchanged. For example, 5 Rocket times 0.8 gives 4 Rocket.
        /// </summary>
        public static Damage operator*(Damage damage, float factor)
        {
            damage.Amount *= factor;
            return damage;
        }
    }

    public static class DamageTypeUtils
    {
        /// <summary>
        /// Throws ArgumentException wherever ToWeaponTypeOpt gives null.
        /// </summary>
        public static WeaponType ToWeaponType(this DamageType dt)
        {
            var wt = dt.ToWeaponTypeOpt();
            if (wt.HasValue)
                return wt.Value;
            throw new ArgumentException($"Cannot convert {dt} to weapon type");
        }

        /// <summary>
        /// A type with no case here returns null.
        /// </summary>
        public static WeaponType? ToWeaponTypeOpt(this DamageType dt)
        {
            switch (dt)
            {
                case DamageType.Cannon:
                    return WeaponType.Cannon;
                case DamageType.Grenade:
                    return WeaponType.Grenade;
                case DamageType.Rocket:
                    return WeaponType.Rocket;
                case DamageType.Laser:
                    return WeaponType.Laser;
                case DamageType.DamageAbility:
                case DamageType.ArmorAbility:
                case DamageType.EnergyAbility:
                case DamageType.SpeedAbility:
                case DamageType.Effect:
                    return WeaponType.Ability;
            }
            return null;
        }

        /// <summary>
        /// A weapon type with no case here throws ArgumentException.
        /// </summary>
        public static DamageType ToDamageType(this WeaponType wt)
        {
            switch (wt)
            {
                case WeaponType.Cannon:
                    return DamageType.Cannon;
                case WeaponType.Grenade:
                    return DamageType.Grenade;
                case WeaponType.Rocket:
                    return DamageType.Rocket;
                case WeaponType.Laser:
                    return DamageType.Laser;
                case WeaponType.Ability:
                    return DamageType.DamageAbility;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// True for every type except Laser.
        /// </summary>
        public static bool CanDamageAfterDeath(this DamageType dt)
        {
            return dt != DamageType.Laser;
        }
    }
}
