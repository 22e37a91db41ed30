/*
 * Holds tuning values for each bot type and builds them once into a shared static lookup. The
 * static constructor calls one factory method per BotType and adds the result to BotParams, so
 * looking up a type that was never added throws KeyNotFoundException from the dictionary. A
 * property that a factory leaves out keeps its default: zero, TimeSpan.Zero, or a Damage with zero
 * Amount. Setters are internal, so code outside this assembly can read the shared instances but
 * not change them.
 */
using System;
using System.Collections.Generic;
using Common.Geometry;
using TorriRex.Model.Types;

namespace TorriRex.Model.Config
{
    public class BotParams
    {
        public float MaxHealth { get; internal set; }
        public float Speed { get; internal set; }
        public int Sight { get; internal set; }
        public float PreferYPos { get; internal set; }
        public float YVelocity { get; internal set; }
        public float AngularSpeed { get; internal set; }
        public TimeSpan TimeExpanding { get; internal set; }
        public TimeSpan LifeTime { get; internal set; }
        public float AttackAngle { get; internal set; }
        public Damage Damage { get; internal set; }
        public float Distance { get; internal set; }
        public TimeSpan ShootDelay { get; internal set; }
    }

    public static class BotsConfig
    {
        public static readonly Dictionary<BotType, BotParams> BotParams = new Dictionary<BotType, BotParams>();

        /// <summary>
        /// Runs once, on first use of BotsConfig. Dictionary.Add throws on a repeated key, so each
        /// BotType may appear only once here.
        /// </summary>
        static BotsConfig()
        {
            BotParams.Add(BotType.HelicopterGunner, HelicopterGunnerParameters());
            BotParams.Add(BotType.HelicopterRocket, HelicopterRocketParameters());
            BotParams.Add(BotType.HelicopterTest, HelicopterTestParameters());
            BotParams.Add(BotType.TutorialHelicopter, TutorialHelicopterParameters());
            BotParams.Add(BotType.TutorialTarget, TutorialTargetParameters());
            BotParams.Add(BotType.TutorialBoss, TutorialBossParameters());
            BotParams.Add(BotType.AbilityTower, AbilityTowerParameters());
        }

        private static BotParams HelicopterGunnerParameters()
        {
            return new BotParams
            {
                MaxHealth = 70,
                Speed = 8,
                Sight = 75,
                AngularSpeed = 5,
                PreferYPos = 2,
                Damage = new Damage(1, DamageType.Cannon),
                YVelocity = 1
            };
        }

        private static BotParams HelicopterRocketParameters()
        {
            return new BotParams
            {
                MaxHealth = 110,
                Speed = 8,
                Sight = 105,
                AngularSpeed = 5,
                PreferYPos = 2,
                Damage = new Damage(5, DamageType.Rocket),
                YVelocity = 1
            };
        }

        /// <summary>
        /// Health is float.MaxValue and no Damage is set, so this bot carries a default Damage with
        /// zero Amount.
        /// </summary>
        private static BotParams HelicopterTestParameters()
        {
            return new BotParams
            {
                MaxHealth = float.MaxValue,
                Speed = 8,
                Sight = 75,
                AngularSpeed = 5,
                PreferYPos = 2,
                YVelocity = 1
            };
        }

        /// <summary>
        /// Same values as HelicopterGunnerParameters, but built as a separate instance.
        /// </summary>
        private static BotParams TutorialHelicopterParameters()
        {
            return new BotParams
            {
                MaxHealth = 70,
                Speed = 8,
                Sight = 75,
                AngularSpeed = 5,
                PreferYPos = 2,
                Damage = new Damage(1, DamageType.Cannon),
                YVelocity = 1
            };
        }

        /// <summary>
        /// Only MaxHealth is set; speed, sight, damage and every timing stay at zero.
        /// </summary>
        private static BotParams TutorialTargetParameters()
        {
            return new BotParams
            {
                MaxHealth = 7
            };
        }
        /// <summary>
        /// Speed is 100, far above the helicopters' 8, and AngularSpeed 3.5 is below their 5.
        /// </summary>
        private static BotParams TutorialBossParameters()
        {
            return new BotParams
            {
                MaxHealth = 90,
                Speed = 100,
                Sight = 105,
                AngularSpeed = 3.5f,
                PreferYPos = 2,
                Damage = new Damage(5, DamageType.Rocket),
                YVelocity = 1
            };
        }

        /// <summary>
        /// Damage and ShootDelay are read from the cannon weapon config at the moment this runs, so
        /// WeaponConfig must be usable while BotsConfig is being initialised. Damage is 80% of the
        /// cannon's: a cannon damage of 10 would give 8 here.
        /// </summary>
        private static BotParams AbilityTowerParameters()
        {
            return new BotParams
            {
                MaxHealth = 100,
                TimeExpanding = TimeSpan.FromSeconds(2),
                LifeTime = TimeSpan.FromSeconds(30),
                AttackAngle = 15f,
                Damage = new Damage(WeaponConfig.Get(WeaponType.Cannon).Damage.Amount * 0.8f, DamageType.Cannon),
                Distance = 60,
                ShootDelay = WeaponConfig.Get(WeaponType.Cannon).Cooldown
            };
        }
    }
}
