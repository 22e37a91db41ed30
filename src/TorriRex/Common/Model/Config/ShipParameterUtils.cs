/*
 * Maps weapon types and damage types onto the damage parameter type that a ship template stores
 * for them.
 */
using System;
using TorriRex.Model.Types;

namespace TorriRex.Model.Config {
	public static class ShipParameterUtils {
		public static ShipParameterType ToShipParameterType(this WeaponType wt) {
			switch (wt) {
			case WeaponType.Cannon: return ShipParameterType.GunDamage;
			case WeaponType.Grenade: return ShipParameterType.LauncherDamage;
			case WeaponType.Rocket: return ShipParameterType.RocketDamage;
			case WeaponType.Laser: return ShipParameterType.LaserDamage;
			// A type with no damage parameter, such as WeaponType.Ability, throws
			// ArgumentException.
			default: throw new ArgumentException();
			}
		}

		/// <summary>
		/// Gives the same mapping keyed by DamageType. In ShipTemplate all four results point to
		/// one shared parameter object.
		/// </summary>
		public static ShipParameterType ToShipParameterType(this DamageType wt) {
			switch (wt) {
			case DamageType.Cannon: return ShipParameterType.GunDamage;
			case DamageType.Grenade: return ShipParameterType.LauncherDamage;
			case DamageType.Rocket: return ShipParameterType.RocketDamage;
			case DamageType.Laser: return ShipParameterType.LaserDamage;
			default: throw new ArgumentException();
			}
		}
	}
}
