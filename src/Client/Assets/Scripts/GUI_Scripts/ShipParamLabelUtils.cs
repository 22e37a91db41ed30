/*
 * Converts between ship parameter types, label types and weapon types, and looks up the localized
 * caption for a label. The first two switches are inverse mappings over the same seven members.
 * Any other value throws ArgumentException, and ShipParameter2Label also logs it first.
 */
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using System;
using Unity.Localization;
using UnityClient.GUI_Scripts.Garage;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public static class ShipParamLabelUtils
    {
        /// <summary>
        /// Extension method, so it can be called as spt.ShipParameter2Label().
        /// </summary>
        public static LabelType ShipParameter2Label(this ShipParameterType spt)
        {
            switch (spt)
            {
                case ShipParameterType.GunDamage:
                    return LabelType.GunDamage;

                case ShipParameterType.LauncherDamage:
                    return LabelType.LauncherDamage;

                case ShipParameterType.RocketDamage:
                    return LabelType.RocketDamage;

                case ShipParameterType.LaserDamage:
                    return LabelType.LaserDamage;

                case ShipParameterType.Armor:
                    return LabelType.Armor;

                case ShipParameterType.Energy:
                    return LabelType.Energy;

                case ShipParameterType.Speed:
                    return LabelType.Speed;

                default:
                    Debug.LogError("unexpected ship param Type " + spt);
                    throw new ArgumentException();
            }
        }

        public static ShipParameterType Label2ShipParameter(LabelType spt)
        {
            switch (spt)
            {
                case LabelType.GunDamage:
                    return ShipParameterType.GunDamage;

                case LabelType.LauncherDamage:
                    return ShipParameterType.LauncherDamage;

                case LabelType.RocketDamage:
                    return ShipParameterType.RocketDamage;

                case LabelType.LaserDamage:
                    return ShipParameterType.LaserDamage;

                case LabelType.Armor:
                    return ShipParameterType.Armor;

                case LabelType.Energy:
                    return ShipParameterType.Energy;

                case LabelType.Speed:
                    return ShipParameterType.Speed;

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Only the four weapon types map, each to its damage label. Chaining this with
        /// Label2ShipParameter gives the matching parameter type.
        /// </summary>
        public static LabelType WeaponType2LabelType(WeaponType wt)
        {
            switch (wt)
            {
                case WeaponType.Cannon:   return LabelType.GunDamage;
                case WeaponType.Grenade:  return LabelType.LauncherDamage;
                case WeaponType.Rocket:   return LabelType.RocketDamage;
                case WeaponType.Laser:    return LabelType.LaserDamage;
                default:                  throw new ArgumentException();
            }
        }

        /// <summary>
        /// The key is the enum member's name in the ShipParametersCommon table, so renaming a
        /// LabelType member changes which entry is looked up.
        /// </summary>
        public static string GetLabelText(LabelType labelType)
        {
            return Lang.Instance["ShipParametersCommon", labelType.ToString()];
        }
    }

}
