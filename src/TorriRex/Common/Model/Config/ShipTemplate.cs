/*
 * Describes one ship model in read-only fields: identity, price, physics, boost, gun position,
 * mountable weapons, unlock dependencies, abilities, upgradeable stats and per-weapon resistance.
 * The upgradeable stats sit in an array indexed by ShipParameterType and read through GetParam.
 * Resistances sit in an array indexed by WeaponType. Both arrays are sized by the enum's name
 * count, so each enum's values must run from zero without gaps.
 */
using System;
using TorriRex.Model.Types;
using Common.Geometry;
using Pathfinding.Serialization.JsonFx;

namespace TorriRex.Model.Config {
    public class ShipTemplate {
        public readonly ShipId Id;
        public readonly string Sid;
        public readonly Cost BuyCost;
		public readonly int MinRank;
        public readonly float Capacity;
        public readonly int Tier;
        public readonly ShipType Type;

        public readonly int Mass;
        public readonly float Size;
        public readonly int MotorForce;
        public readonly float AngularDrag;
        public readonly float DragJoystickIsOn;
        public readonly float DragJoystickIsOff;
        public readonly float CogY;

        public readonly int Volume;
        public readonly float EnergyRegen;

        public readonly int BoostPower;
        public readonly int BoostOxlad;
        public readonly double BoostTimer;
        public readonly int RotationFactor;

        public readonly Vector3Net GunPosition;

        public readonly SettableWeapons SettableWeapons;

        private readonly ShipParameter[] _shipParameters;
		public readonly ShipDependency[] Depends;

		public readonly AbilitySetTemplate2 Abilities;

        public readonly float[] WeaponResistance;

        public ShipTemplate(ShipId id, int tier, ShipType type, int minRank, string sid, Cost buyCost, float capacity,
            int mass, float size, float motorForce, int rotationFactor, float dragJoystickIsOn, float dragJoystickIsOff, float cogY,
            int volume, float energyRegen,
            int boostPower, int boostOxlad, float boostTimer,
            float gunPosX, float gunPosY, float gunPosZ, SettableWeapons settableWeapons,
			ShipDependency [] depends,
			AbilitySetTemplate2 abilities,
            ShipParameter damageParameter,
            ShipParameter armorParameter, ShipParameter energyParameter, ShipParameter speedParameter,
            float cannonResist = 1.0f, float grenadeResist = 1.0f, float rocketResist = 1.0f, float laserResist = 1.0f) {

            Id = id;
            Tier = tier;
            Type = type;
		    MinRank = minRank;
            Sid = sid;
            BuyCost = buyCost;
            Capacity = capacity;
            Mass = mass;
            Size = size;
            // The motorForce argument is per unit of mass and the product is truncated to int.
            // Example: 2.5 with mass 400 stores 1000.
            MotorForce = (int)(motorForce * mass);
            // AngularDrag is fixed at 6 for every ship rather than taken from an argument.
            AngularDrag = 6f;
            DragJoystickIsOn = dragJoystickIsOn;
            DragJoystickIsOff = dragJoystickIsOff;
            CogY = cogY;
            Volume = volume;
            EnergyRegen = energyRegen;
            BoostPower = boostPower;
            BoostOxlad = boostOxlad;
            BoostTimer = boostTimer;
            RotationFactor = rotationFactor;
            GunPosition = new Vector3Net(gunPosX, gunPosY, gunPosZ);

            SettableWeapons = settableWeapons;

            // Any parameter type not assigned below keeps a null slot, and GetParam returns that
            // null.
            var shipParameters = new ShipParameter[Enum.GetNames(typeof(ShipParameterType)).Length];
            // All four damage types share the single damageParameter object, so they have
            // identical values and grade costs.
            shipParameters[(int)ShipParameterType.GunDamage] = damageParameter;
            shipParameters[(int)ShipParameterType.LauncherDamage] = damageParameter;
            shipParameters[(int)ShipParameterType.RocketDamage] = damageParameter;
            shipParameters[(int)ShipParameterType.LaserDamage] = damageParameter;

            shipParameters[(int)ShipParameterType.Armor] = armorParameter;
            shipParameters[(int)ShipParameterType.Energy] = energyParameter;
            shipParameters[(int)ShipParameterType.Speed] = speedParameter;

            _shipParameters = shipParameters;
        
			Depends = depends;

			Abilities = abilities;

            // Resistances default to 1.0 through the optional arguments, and Ability is fixed at
            // 1.
            WeaponResistance = new float[Enum.GetNames(typeof(WeaponType)).Length];
            WeaponResistance[(int)WeaponType.Cannon] = cannonResist;
            WeaponResistance[(int)WeaponType.Grenade] = grenadeResist;
            WeaponResistance[(int)WeaponType.Laser] = laserResist;
            WeaponResistance[(int)WeaponType.Rocket] = rocketResist;
            WeaponResistance[(int)WeaponType.Ability] = 1f;
        }

        public ShipParameter GetParam(ShipParameterType paramType) {
            // A value outside the array's range throws IndexOutOfRangeException.
            return _shipParameters[(int)paramType];
        }

        public int MaxLvl() {
            // The level cap comes only from the Speed parameter's grade count; the other stats are
            // not consulted.
            return _shipParameters[(int)ShipParameterType.Speed].maxGrade;
        }
    }
}
