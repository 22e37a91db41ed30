/*
 * Builds a fixed table of bot weapon settings, each a bag of numbered parameters. WeaponParameters
 * stores values of any numeric type under int keys and converts them on read, returning 0 for keys
 * that were never set. BotsWeaponConfig's static constructor fills the table once, on first
 * access, mapping every bot weapon kind to a freshly built parameter set. Higher tiers are built
 * by copying tier 1 and overriding only Damage. The test sets derive their numbers from the shared
 * WeaponConfig templates.
 */
using System;
using System.Collections.Generic;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace UnityClient.Configs
{
    public class WeaponParameters
    {
        /// <summary>
        /// Values stay boxed in whatever type the caller passed (int, double or float) until
        /// GetValue converts them.
        /// </summary>
        private Dictionary<int, object> data;

        public WeaponParameters()
        {
            data = new Dictionary<int, object>();
        }

        /// <summary>
        /// Overwrites an existing key and returns this, so calls can be chained. Setting Damage
        /// twice keeps the last value.
        /// </summary>
        public WeaponParameters set(int paramNum, object value)
        {
            if (data.ContainsKey(paramNum))
                data[paramNum] = value;
            else
                data.Add(paramNum, value);
            return this;
        }

        /// <summary>
        /// Convert.ChangeType rounds to the nearest value, with halves going to even, when reading
        /// a fraction as int. Damage 4.7 read by getInt gives 5, and 0.5f gives 0. A value that is
        /// not IConvertible throws InvalidCastException.
        /// </summary>
        private T GetValue<T>(int type, T defaultValue)
        {
            if (!data.ContainsKey(type))
                return defaultValue;
            var result = (T) Convert.ChangeType(data[type], typeof (T));
            return result;
        }

        /// <summary>
        /// Returns 0 when the parameter was never set. A Kamikadze set therefore reads ShotDelay as
        /// 0 rather than failing.
        /// </summary>
        public float getFloat(int paramNum)
        {
            return GetValue(paramNum, 0f);
        }

        public int getInt(int paramNum)
        {
            return GetValue(paramNum, 0);
        }
    }

    public static class BotsWeaponConfig
    {
        #region Parameter's Numbers

        /// <summary>
        /// Keys into WeaponParameters. Each must be unique, or two parameters would overwrite each
        /// other.
        /// </summary>
        public const int Damage = 0;
        public const int Distance = 1;
        public const int ShotDelay = 2;
        public const int BurstLength = 3;
        public const int BurstDelay = 4;
        public const int FlameDuration = 5;
        public const int PlayerAgressionDuration = 6;

        #endregion

        /// <summary>
        /// Callers share this dictionary and the parameter objects in it, so a set call on an entry
        /// is seen by every later reader.
        /// </summary>
        public static Dictionary<BotWeaponType, WeaponParameters> data { get; private set; }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each BotWeaponType may appear only once. Any
        /// exception here, including one from WeaponConfig.Get, surfaces as
        /// TypeInitializationException on first use of the class.
        /// </summary>
        static BotsWeaponConfig()
        {
            data = new Dictionary<BotWeaponType, WeaponParameters>();
            data.Add(BotWeaponType.Machinegun1, Machinegun1Parameters());
            data.Add(BotWeaponType.Machinegun2, Machinegun2Parameters());
            data.Add(BotWeaponType.Machinegun3, Machinegun3Parameters());
            data.Add(BotWeaponType.Machinegun4, Machinegun4Parameters());
            data.Add(BotWeaponType.Machinegun5, Machinegun5Parameters());
            data.Add(BotWeaponType.MachinegunTest, MachinegunTestParameters());
            data.Add(BotWeaponType.AbilityTower, AbilityTowerParameters());
            data.Add(BotWeaponType.Kamikadze1, Kamikadze1Parameters());
            data.Add(BotWeaponType.Rocket1, Rocket1Parameters());
            data.Add(BotWeaponType.Rocket2, Rocket2Parameters());
            data.Add(BotWeaponType.Rocket3, Rocket3Parameters());
            data.Add(BotWeaponType.Rocket4, Rocket4Parameters());
            data.Add(BotWeaponType.Rocket5, Rocket5Parameters());
            data.Add(BotWeaponType.RocketTest, RocketTestParameters());
            data.Add(BotWeaponType.Flame1, Flame1Parameters());
            data.Add(BotWeaponType.Flame2, Flame2Parameters());
            data.Add(BotWeaponType.Flame3, Flame3Parameters());
            data.Add(BotWeaponType.Flame4, Flame4Parameters());
            data.Add(BotWeaponType.Flame5, Flame5Parameters());
            data.Add(BotWeaponType.FlameTest, FlameTestParameters());
            data.Add(BotWeaponType.TutorialBot, TutorialBotParams());
            data.Add(BotWeaponType.TutorialMachinegunBot, TutorialMachinegunBotParams());
            data.Add(BotWeaponType.TutorialBoss, TutorialBossParameters());
            // kinds the bots read that have no parameters of their own: the nearest existing set
            data.Add(BotWeaponType.TutorialHelicopterBullet, TutorialMachinegunBotParams());
            data.Add(BotWeaponType.TutorialHelicopterRocket, Rocket1Parameters());
            // Each mapping calls its builder again, so shared kinds such as QuadPlasmer and
            // Machinegun5 still get separate objects.
            data.Add(BotWeaponType.QuadPlasmer, Machinegun5Parameters());
            data.Add(BotWeaponType.Boss, TutorialBossParameters());
        }

        private static WeaponParameters Machinegun1Parameters()
        {
            var result = new WeaponParameters();
            // ShotDelay and BurstDelay hold seconds, matching the TotalSeconds values the test
            // sets compute.
            result.set(Damage, 2)
                .set(Distance, 12)
                .set(ShotDelay, 0.3)
                .set(BurstDelay, 5)
                .set(BurstLength, 3)
                .set(PlayerAgressionDuration, 4);
            return result;
        }

        /// <summary>
        /// Builds a fresh tier-1 set and changes only Damage, so all tiers keep tier 1's distance,
        /// delays and burst length.
        /// </summary>
        private static WeaponParameters Machinegun2Parameters()
        {
            var result = Machinegun1Parameters();
            result.set(Damage, 3);
            return result;
        }

        private static WeaponParameters Machinegun3Parameters()
        {
            var result = Machinegun1Parameters();
            result.set(Damage, 4);
            return result;
        }

        private static WeaponParameters Machinegun4Parameters()
        {
            var result = Machinegun1Parameters();
            result.set(Damage, 4.7);
            return result;
        }

        private static WeaponParameters Machinegun5Parameters()
        {
            var result = Machinegun1Parameters();
            result.set(Damage, 5.5);
            return result;
        }

        public static WeaponParameters MachinegunTestParameters()
        {
            var result = new WeaponParameters();
            WeaponTemplate template = WeaponConfig.Get(WeaponType.Cannon);
            // The delays are twice the cannon cooldown. A 0.5 s cooldown gives 1,000,000 ticks ×
            // 10 = 10,000,000 ticks, which is 1.0 s.
            result.set(Damage, template.Damage.Amount)
                .set(Distance, 30)
                .set(ShotDelay, TimeSpan.FromTicks(template.Cooldown.Ticks*2).TotalSeconds)
                .set(BurstDelay, TimeSpan.FromTicks(template.Cooldown.Ticks*2).TotalSeconds)
                .set(BurstLength, 2)
                .set(PlayerAgressionDuration, 0);
            return result;
        }

        private static WeaponParameters AbilityTowerParameters()
        {
            return MachinegunTestParameters();
        }

        /// <summary>
        /// Only Distance and Damage are set. The other parameters read as 0.
        /// </summary>
        private static WeaponParameters Kamikadze1Parameters()
        {
            var result = new WeaponParameters();
            result.set(Distance, 0)
                .set(Damage, 10);
            return result;
        }

        private static WeaponParameters Rocket1Parameters()
        {
            var result = new WeaponParameters();
            result.set(Distance, 15)
                .set(Damage, 10)
                .set(ShotDelay, 5)
                .set(BurstLength, 1)
                .set(PlayerAgressionDuration, 4);
            return result;
        }

        private static WeaponParameters Rocket2Parameters()
        {
            var result = Rocket1Parameters();
            result.set(Damage, 12);
            return result;
        }

        private static WeaponParameters Rocket3Parameters()
        {
            var result = Rocket1Parameters();
            result.set(Damage, 14);
            return result;
        }

        private static WeaponParameters Rocket4Parameters()
        {
            var result = Rocket1Parameters();
            result.set(Damage, 16);
            return result;
        }

        private static WeaponParameters Rocket5Parameters()
        {
            var result = Rocket1Parameters();
            result.set(Damage, 18);
            return result;
        }

        public static WeaponParameters RocketTestParameters()
        {
            var result = new WeaponParameters();
            WeaponTemplate template = WeaponConfig.Get(WeaponType.Rocket);
            // Unlike the machinegun test set, this uses the rocket cooldown unscaled, in seconds.
            result.set(Distance, 30)
                .set(Damage, template.Damage.Amount)
                .set(ShotDelay, template.Cooldown.TotalSeconds)
                .set(BurstLength, 1)
                .set(PlayerAgressionDuration, 0);
            return result;
        }

        /// <summary>
        /// Flame sets have no Distance or BurstLength, so both read as 0.
        /// </summary>
        private static WeaponParameters Flame1Parameters()
        {
            var result = new WeaponParameters();
            result.set(Damage, 1)
                .set(FlameDuration, 3)
                .set(ShotDelay, 1);
            return result;
        }

        private static WeaponParameters Flame2Parameters()
        {
            var result = Flame1Parameters();
            result.set(Damage, 1.2);
            return result;
        }

        private static WeaponParameters Flame3Parameters()
        {
            var result = Flame1Parameters();
            result.set(Damage, 1.4);
            return result;
        }

        private static WeaponParameters Flame4Parameters()
        {
            var result = Flame1Parameters();
            result.set(Damage, 1.6);
            return result;
        }

        private static WeaponParameters Flame5Parameters()
        {
            var result = Flame1Parameters();
            result.set(Damage, 1.8);
            return result;
        }

        private static WeaponParameters FlameTestParameters()
        {
            var result = new WeaponParameters();
            // Takes its damage from the grenade template but keeps its own fixed flame duration
            // and delay.
            WeaponTemplate template = WeaponConfig.Get(WeaponType.Grenade);
            result.set(Damage, template.Damage.Amount)
                .set(FlameDuration, 10)
                .set(ShotDelay, 1);
            return result;
        }

        private static WeaponParameters TutorialBotParams()
        {
            var result = new WeaponParameters();
            result.set(Damage, 5)
                .set(Distance, 35)
                .set(ShotDelay, 4)
                .set(BurstLength, 1)
                .set(PlayerAgressionDuration, 1);
            return result;
        }

        private static WeaponParameters TutorialMachinegunBotParams()
        {
            var result = new WeaponParameters();
            // Float values round on integer reads. BurstDelay 2.5f read by getInt gives 2, while
            // getFloat returns 2.5.
            result.set(Damage, 2f)
                .set(Distance, 40)
                .set(ShotDelay, 0.1f)
                .set(BurstDelay, 2.5f)
                .set(BurstLength, 6)
                .set(PlayerAgressionDuration, 0.5f);
            return result;
        }

        private static WeaponParameters TutorialBossParameters()
        {
            var result = new WeaponParameters();
            result.set(Damage, 5)
                .set(Distance, 25)
                .set(ShotDelay, 3)
                .set(BurstDelay, 1)
                .set(BurstLength, 1)
                .set(PlayerAgressionDuration, 1);
            return result;
        }
    }
}
