/*
 * Holds one preset Effect per EffectId in a static array, which the static constructor fills once
 * through InitConfig. Make looks up an id's entry and sets its StartTime to the given start. Add
 * refuses to define an id twice.
 */
using System;
using TorriRex.Model.Config;

namespace TorriRex.Model.Battle
{
    #region EffectsConfig
    public static class EffectsConfig
    {
        private static readonly Effect[] Effects;

        static EffectsConfig()
        {
            // The array is sized by EnumUtils.MapSize so each id's numeric value can index it, and
            // it must exist before InitConfig writes into it.
            Effects = new Effect[global::Common.Nexus.EnumUtils.MapSize<EffectId>()];
            InitConfig();
        }

        private static void InitConfig()
        {
            Add(EffectId.TutorialDoubleDamage, 2f, TimeSpan.FromSeconds(15));
            Add(EffectId.DoubleDamage, 2f, TimeSpan.FromSeconds(7));
            Add(EffectId.StartInvul, 0f, TimeSpan.FromSeconds(1));
            Add(EffectId.StartNonDamage, 0f, TimeSpan.Zero);
            Add(EffectId.BrokeWeapon, 5f, TimeSpan.FromSeconds(10));
            Add(EffectId.ReduceEnergy, 5f, TimeSpan.FromSeconds(3));
            Add(EffectId.BotMachinegunResistance, 0.2f, TimeSpan.FromSeconds(999));
        }

        public static Effect Make(EffectId id, DateTime start)
        {
            var source = Effects[(int) id];
            source.StartTime = start;
            return source;
        }

        private static void Add(EffectId id, float amount, TimeSpan duration)
        {
            Add(new Effect(id, amount, DateTime.MinValue, duration));
        }

        private static void Add(Effect effect)
        {
            // A slot counts as free while its Id is still EffectId.None, so a second definition
            // for the same id throws.
            if (Effects[(int)effect.Id].Id != EffectId.None)
                throw new ArgumentException(string.Format("Effect already defined: {0}", effect));
            Effects[(int)effect.Id] = effect;
        }
    }
    #endregion
}
