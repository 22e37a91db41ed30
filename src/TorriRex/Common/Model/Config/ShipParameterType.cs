/*
 * Marks the four damage parameter types as weapon parameters; every other parameter type is not
 * one.
 */
using TorriRex.Model.Types;

namespace TorriRex.Model.Config {
	public static class ShipParameterTypeUtils {
		public static bool IsWeapon(this ShipParameterType type) {
			switch(type) {
			case ShipParameterType.GunDamage:
			case ShipParameterType.LauncherDamage:
			case ShipParameterType.RocketDamage:
			case ShipParameterType.LaserDamage:
					return true;
			default:
					return false;
			}
		}
	}
}
