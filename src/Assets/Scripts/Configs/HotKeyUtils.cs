/*
 * Picks a default hot key for a ship entry: weapon entries always get the back-quote key, and
 * other entries get the first of Alpha1 to Alpha6 that the ship's abilities do not already use, or
 * KeyCode.None when all six are taken.
 */
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using UnityEngine;

namespace UnityClient.Configs
{
    public static class HotKeyUtils
    {
        public static KeyCode _defaultWeaponKey = KeyCode.BackQuote;
        public static KeyCode[] _defaultAbilityKeys = { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Alpha5, KeyCode.Alpha6 };

        public static KeyCode GetDefaultHotKey(ShipId shipId, int entryId)
        {
            if(ShipAction.Weapon(entryId))
                return _defaultWeaponKey;

            var ship = Share.Client.User.Ships[shipId];

            var ret = KeyCode.None;
            foreach (var key in _defaultAbilityKeys)
            {
                // Keys are checked as their short values; for example, with Alpha1 and Alpha2
                // already used, Alpha3 is returned.
                if (ship.Abilities.HotKeyUsed((short)key)) continue;

                ret = key;
                break;
            }

            return ret;
        }
    }
}
