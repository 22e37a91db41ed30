/*
 * Records which weapon types a ship can mount, with a minimum and maximum level per type. The
 * levels are kept in byte arrays indexed by the WeaponType value. A type counts as mountable only
 * when its maximum level is nonzero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TorriRex.Model.Types;

namespace TorriRex.Model.Config {
	public class SettableWeapons {
		private readonly byte[] _minLevels;
		private readonly byte[] _maxLevels;

		private SettableWeapons() {
			// The arrays are sized by the number of enum names, so the byte-cast indexing needs
			// every WeaponType value to lie in 0..count-1.
			var count = Enum.GetNames(typeof(WeaponType)).Length;
			_minLevels = new byte[count];
			_maxLevels = new byte[count];
		}

		public SettableWeapons(WeaponType type, byte minLevel, byte maxLevel)
			: this() {
			this.SetLevels(type, minLevel, maxLevel);
			this.Count = 1;
		}

		public SettableWeapons(WeaponType type1, byte minLevel1, byte maxLevel1, WeaponType type2, byte minLevel2, byte maxLevel2)
			: this() {
			this.SetLevels(type1, minLevel1, maxLevel1);
			this.SetLevels(type2, minLevel2, maxLevel2);
			// Count is the number of types passed. Passing the same type twice keeps the second
			// levels but still gives 2.
			this.Count = 2;
		}

		public int Count { get; private set; }

		private void SetLevels(WeaponType type, byte minLevel, byte maxLevel) {
			_minLevels[(byte)type] = minLevel;
			_maxLevels[(byte)type] = maxLevel;
		}

		public bool CanSetWeapon(WeaponType type) {
			// A max level of 0 means the type is not mountable, whatever its min level.
			return _maxLevels[(byte)type] != 0;
		}

		public IEnumerable<WeaponType> GetSettableWeaponTypes() {
			foreach (WeaponType wt in Enum.GetValues(typeof(WeaponType))) {
				if (CanSetWeapon(wt))
					yield return wt;
			}
		}

		/// <summary>
		/// Returns the mountable type with the lowest enum value, and Cannon when none is
		/// mountable.
		/// </summary>
		public WeaponType GetRandomWeaponCanSet() {
			for (int i = 0; i < _minLevels.Length; i++) {
				WeaponType wt = (WeaponType)i;
				if (CanSetWeapon(wt))
					return wt;
			}
			return WeaponType.Cannon;
		}
	}
}
