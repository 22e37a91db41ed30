/*
 * Gathers stateless helpers for the arena client. Ability texts flow from a localized template
 * looked up by the ability's lowercase Sid, through PatchAbilityText or
 * AbilityTechDescNextLvlCompare, which swap #-tokens for numbers computed by the small per-token
 * functions, and then, in TechDesc, through a swap of $-tokens for localized labels. Every
 * effect-pool helper resolves the same pool, named after Share.GameScene.effectsPoolType, so
 * spawning and despawning need that scene setting to name a registered pool. The rest are
 * independent transform, component, team, input, angle and curve helpers that keep no state of
 * their own.
 */
using System;
using TorriRex.Model;
using UnityEngine;
using System.Linq;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityClient.ClientApplication;
using UnityClient.Managers;
using TorriRex.Model.Boat;
using UnityClient.Configs;
using UnityClient.GUI_Scripts;
using UnityClient.Bots;
using UnityClient.Controllers;
using static UnityClient.Configs.OtherConfigs;
using Common.Nexus;
using UnityClient.SoundScripts;
using UnityClient.Tutorial;
using UnityClient.PlayerScripts;

namespace UnityClient.Utility
{
    public static class ArenaUtils
    {
        /// <summary>
        /// Formats numbers with at most two decimals and no trailing zeros, using the current
        /// culture: 3 prints as 3, 2.5 as 2.5 and 1.234 as 1.23.
        /// </summary>
        private const string floatFormat = "0.##";

        public static Vector3 GetRandomPosXZ(Vector3 center, float rad)
        {
            // The X and Z offsets are picked independently, so the point lies in a square of side
            // 2*rad around center, not a circle; Y is taken from center unchanged.
            float x = UnityEngine.Random.Range(-rad, rad);
            float z = UnityEngine.Random.Range(-rad, rad);
            return new Vector3(center.x + x, center.y, center.z + z);
        }

        public static string GetKeyCodeName(KeyCode code)
        {
            if (code == KeyCode.None)
                return string.Empty;
            // Unity's KeyCode values 97 to 122 are the letters A to Z, whose enum names are
            // already the display text.
            if (97 <= (int)code && (int)code <= 122)
                return code.ToString();
            // 48 to 57 are the top-row digits Alpha0 to Alpha9; subtracting 48 gives the digit, so
            // Alpha7 (55) shows as 7.
            if (48 <= (int) code && (int) code <= 57)
            {
                int d = (int) code - 48;
                return d.ToString();
            }
            // 256 to 265 are Keypad0 to Keypad9 and map to plain digits the same way, so keypad
            // and top-row digits display identically.
            if (256 <= (int) code && (int) code <= 265)
            {
                int d = (int) code - 256;
                return d.ToString();
            }
            if (code == KeyCode.BackQuote)
                return "~";
            // Any key not matched above shows as this placeholder rather than its enum name.
            return "**";
        }

        public static GameState ConvertState(CombatState state)
        {
            switch (state)
            {
                case CombatState.Loading:
                    return GameState.LoadingDeathmatch;
                case CombatState.Playing:
                    return GameState.Deathmatch;
                case CombatState.Summary:
                    return GameState.EndDeathmatch;
            }
            // Any other combat state is logged and mapped to the garage state, so callers still
            // receive a GameState.
            Debug.LogError("unexpected state: " + state);
            return GameState.Garage;
        }

        public static string GetRealCurrencyPriceText(int value)
        {
            // Both web platforms share one localized key and Android has its own; any other
            // platform throws here, while the parameterless overload below logs and returns an
            // empty string instead.
            switch (DevelopManager.CurrentPlatform)
            {
                case TargetPlatform.WebPlayerStreamed:
                case TargetPlatform.WebGL:
                {
                    return LangUtils.Lang("RealCurrencyPrice.VK", value);
                }
                case TargetPlatform.Android:
                {
                   return LangUtils.Lang("RealCurrencyPrice.Android", value);
                }
                default:
                    throw new ArgumentException();
            }
        }

        public static string GetRealCurrencyPriceText()
        {
            switch (DevelopManager.CurrentPlatform)
            {
                case TargetPlatform.WebPlayerStreamed:
                case TargetPlatform.WebGL:
                {
                    return LangUtils.Lang("RealCurrencyPrice.VK1");
                }
                case TargetPlatform.Android:
                {
                    return LangUtils.Lang("RealCurrencyPrice.Android1");
                }
                default:
                {                    
                    GameManager.Instance.LogError("real Currency is not determined for {0} platform", DevelopManager.CurrentPlatform);
                    return string.Empty;
                }
            }
        }

        public static string GetShipTypeText(ShipId shipId)
        {
            // The ship type from ShipConfig is turned into its enum name and used as the key
            // inside the ShipParametersCommon section.
            return Lang.Instance["ShipParametersCommon", ShipConfig.GetShipType(shipId).ToString()];
        }

        public static string DefaultName(this ShipTemplate ship)
        {
            return Lang.Instance["ShipName", ship.Sid];
        }

        /// <summary>
        /// Read with an achievement level through GetOrLast in Text, the same way the config's
        /// LevelValue is read, so both pick their entry from one level number.
        /// </summary>
        private static readonly string[] AchievePrefixes = new[]
        {
            "Achieve.Text.1", "Achieve.Text.2", "Achieve.Text.3"
        };
        public static string Name(this AbilityInfo ab)
        {
            return Lang.Instance["Ability.Name", ab.Sid.ToLower()];
        }

        public static string Text(this AchieveId id, int level)
        {
            var ach = AchieveConfig.Get(id);
            // A per-level text is used only when the language table has an entry for that prefix
            // and the achievement's Sid; otherwise the generic Achieve.Text.Any entry is formatted
            // with the same level value.
            if (Lang.Instance.ContainsKey(AchievePrefixes.GetOrLast(level), ach.Sid))
            {
                return Lang.Instance.FormatP(AchievePrefixes.GetOrLast(level), ach.Sid, ach.LevelValue.GetOrLast(level));
            }
            return Lang.Instance.FormatP("Achieve.Text.Any", ach.Sid, ach.LevelValue.GetOrLast(level));
        }
        //на меню техника
        public static string Desc(this AbilityInfo ab, int level, ShipId shipId)
        {
            if (level==0) //если вызвалось на охоте, то приплыл нулевой уровень, да и формулы тоже завязанны на 1 уровень
                level = 1;

            // The template is the Ability.Desc entry under the lowercase Sid, with its #-tokens
            // replaced by numbers for this level and the ship's tier.
            return PatchAbilityText(ab, level, shipId, Lang.Instance["Ability.Desc", ab.Sid.ToLower()]);
        }

        //проавила: дамаг в процентах, броня и энергия — просто числа, остльное вроде все понятно
        
        private static float Dot(AbilityInfo ab, int lvl, int shipTier)//damage over time, %
        {
            // Dividing by 0.1 multiplies by ten before truncation, so a damage of 2 shows as 20
            // and 2.57 as 25.
            return (int) (ab.Damage(lvl, shipTier) / 0.1f);
        }
        
        private static float D(AbilityInfo ab, int lvl, int shipTier) //damage, дамаг может быть не целым от генераторов - урон нужно округлить к целым (до 1-го знака?).
        {
            // Truncates toward zero rather than rounding, so 12.9 shows as 12.
            return (int) ab.Damage(lvl, shipTier); 
        }
        
        private static float Id(AbilityInfo ab, int lvl, int shipTier) //interDamageTimeout, sec, дамаг тикает несколько раз в секунду (иногда всего 1 раз), цифру нужно в этих случаях пересчитать в дамаг за секунду
        {
            // Inverts the configured value, so 0.25 shows as 4; under float division a value of 0
            // gives infinity.
            return 1f / ab.Damage(lvl, shipTier);
        }
        
        private static float Ivp(AbilityInfo ab, int lvl, int shipTier)//invulnerability percent, %
        {
            // Turns a multiplier into the share removed, in percent: a Pow of 0.5 shows as 50.
            // Unlike the other percent helpers this one is not truncated.
            return 100 * (1 - ab.Pow(lvl));
        }
        
        private static float Iv(AbilityInfo ab, int lvl, int shipTier)//impulseValue, press
        {
            // Same truncated damage value as D, exposed under its own token.
            return (int)ab.Damage(lvl, shipTier);
        }
        
        private static float T(AbilityInfo ab, int lvl, int shipTier) //time, sec
        {
            // Duration and cooldown come from TimeSpans and keep fractions, so 1.5 seconds prints
            // as 1.5 through floatFormat.
            return (float) ab.Duration(lvl).TotalSeconds;
        }
        
        private static float R(AbilityInfo ab, int lvl, int shipTier) //reload, sec
        {
            return (float) ab.Cooldown(lvl).TotalSeconds;
        }
        
        private static float M(AbilityInfo ab, int lvl, int shipTier)	//mana    ..
        {
            // Mana here and the diameter below are shown as configured, with no scaling or
            // truncation.
            return (ab.Mana(lvl)); 
        }
        
        private static float L(AbilityInfo ab, int lvl, int shipTier)	 //..    ..extra length       
        {
            return ab.Diametr(lvl);//не во всех абилках используется, просто значение из конфига
        }

        private static float V(AbilityInfo ab, int lvl, int shipTier) //value
        {
            return ab.Param(lvl);
        }

        private static float Ppi(AbilityInfo ab, int lvl, int shipTier)//percent point increment 
        {
            // Reciprocal as a whole percent: a Param of 4 shows as 25.
            return (int)(100/ab.Param(lvl));
        }
        
        private static float Pp(AbilityInfo ab, int lvl, int shipTier) //percent point	проценты - это не дамаг, а просто число
        {
            // Param as a whole percent: 0.25 shows as 25.
            return (int)(ab.Param(lvl) * 100);
        }
        
        private static float Pi(AbilityInfo ab, int lvl, int shipTier) //percent increment
        {
            // Increase above 1 as a whole percent: a Pow of 1.5 shows as 50.
            return (int)((ab.Pow(lvl) - 1) * 100);
        }

        private static float Pw(AbilityInfo ab, int lvl, int shipTier)
        {
            // Reduction below 1 as a whole percent: a Pow of 0.5 shows as 50; unlike Ivp the
            // result is truncated.
            return (int)((1 - ab.Pow(lvl)) * 100);
        }

        private static float Pow(AbilityInfo ab, int lvl, int shipTier)
        {
            // Raw multiplier truncated to a whole number, so 2.7 shows as 2.
            return (int)ab.Pow(lvl);
        }

        private static float P(AbilityInfo ab, int lvl, int shipTier)
        {
            // Multiplier as a whole percent: 0.5 shows as 50.
            return (int)(ab.Pow(lvl) * 100);
        }

        private static string PatchAbilityText(AbilityInfo ab, int lvl, ShipId shipId, string text)
        {
            // Tokens are replaced one after another on the whole string, so any token that begins
            // with another must be replaced first: #dot before #d, #ivp before #iv, and #ppi, #pp,
            // #pi, #pw and #pow before #p. A new token needs the same placement. Every helper is
            // evaluated even when its token is absent from the template.
            int shipTier = ShipConfig.Tier(shipId);
            return text
                .Replace("#dot", Dot(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#d", D(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#id", Id(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#ivp", Ivp(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#iv", Iv(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#t", T(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#r", R(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#m", M(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#l", L(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#v", V(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#ppi", Ppi(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#pp", Pp(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#pi", Pi(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#pw", Pw(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#pow", Pow(ab, lvl, shipTier).ToString(floatFormat))
                .Replace("#p", P(ab, lvl, shipTier).ToString(floatFormat));
        }

        private static String FormattedStr(String format, AbilityInfo ab, int lvl, int tier, Func<AbilityInfo, int, int, float> F)
        {
           
            // Evaluates the same helper at lvl and lvl+1; if nothing changes only the current
            // number is printed, otherwise format receives the current value as {0} and the
            // difference as {1}. With the format from the colored TechDesc, 10 now and 12 next
            // gives 10 (+2), with the bracket colored.
            float currVal = F(ab, lvl, tier);
            float diff = F(ab, lvl + 1, tier) - currVal;
            if (diff == 0)
                return currVal.ToString(floatFormat);
            else
                return String.Format(format, currVal.ToString(floatFormat), diff.ToString(floatFormat));
        }

        private static String AbilityTechDescNextLvlCompare(AbilityInfo ab, int lvl, String nextLvlStringFormat, ShipId  shipId, string text)
        {
            // Same token order and prefix rule as PatchAbilityText, but every number goes through
            // FormattedStr so it carries its next-level gain.
            int shipTier = ShipConfig.Tier(shipId);
            return text
               .Replace("#dot", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, Dot))
                .Replace("#d", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, D))
                .Replace("#id", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, Id))
                .Replace("#ivp", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, Ivp))
                .Replace("#iv", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, Iv))
                .Replace("#t", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, T))
                .Replace("#r", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, R))
                .Replace("#m", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, M))
                .Replace("#l", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, L))
                .Replace("#v", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, V))
                .Replace("#ppi", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, Ppi))
                .Replace("#pp", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, Pp))
                .Replace("#pi", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, Pi))
                .Replace("#pw", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, Pw))
                .Replace("#pow", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, Pow))
                .Replace("#p", FormattedStr(nextLvlStringFormat, ab, lvl, shipTier, P));
                
        }

        public static float GetParameterValue(Ship ship, ShipParameterType paramType)
        {
            // Uses the ship's current grade for this parameter; GetParameterNextValue below asks
            // for one grade higher to preview an upgrade.
            return GetParameterValue(ship.Template, paramType, ship.GetGrade(paramType));
        }

        public static float GetParameterNextValue(Ship ship, ShipParameterType paramType)
        {
            return GetParameterValue(ship.Template, paramType, ship.GetGrade(paramType) + 1);
        }

        //если медленно посчитается - можно закэшировать
        public static int GetParameterValue(ShipTemplate template, ShipParameterType paramType)
        {
            // Base value at grade 0, truncated to an integer.
            return (int) GetParameterValue(template, paramType, 0);
        }

        private static float GetParameterValue(ShipTemplate template, ShipParameterType paramType, int grade)
        {
            switch (paramType)
            {
                case ShipParameterType.Damage:
                    // The aggregate Damage type has no single config value, so it logs and yields
                    // 0 instead of throwing.
                    Debug.LogError("try to get damage param value");
                    return 0;
                case ShipParameterType.GunDamage:
                case ShipParameterType.LauncherDamage:
                case ShipParameterType.RocketDamage:
                    {                        
                        // Per-grade multiplier times the configured DPS of the matching weapon
                        // type, which Util.AsWeaponType derives from the parameter type.
                        return template.GetParam(paramType).Value(grade) * WeaponConfig.Dps(Util.AsWeaponType(paramType));
                    }
                case ShipParameterType.LaserDamage:
                    {
                        //высчитаем доп урон от лазера. у стреляющих из лазера будет фикс. урон (не зависящий от grade), который может значительно отличатся от средней дамаги в секунду от лазера
                        //вот средняя дамага в секунду от лазера
                        return template.GetParam(paramType).Value(grade) * BattleShip.AverageLaserDps;
                    }
                case ShipParameterType.Armor:
                case ShipParameterType.Energy:
                case ShipParameterType.Speed:
                    {
                        // Armor, energy and speed are plain config values with no DPS scaling.
                        return template.GetParam(paramType).Value(grade);
                    }
                default:
                    // Any other parameter type throws.
                    throw new ArgumentException();
            }
        }

        //лучше не нагружать этим схему локализации: в эту фукнцию как будто не заглядывали при создании текстов
        public static string TechDesc(this AbilityInfo ab, int lvl, ShipId shipId, bool multiline)
        {
            try
            {
                // Any exception from the lookup or the replacements is caught below, logged with
                // the ability id and level, and turned into an empty string, so callers get no
                // exception from this overload.
                string unformattedStr = PatchAbilityText(ab, lvl, shipId, Lang.Instance["Ability.DescParams", ab.Sid.ToLower()]);

                // The template separates entries with a comma and space; multiline mode puts each
                // on its own line. This runs before labels are inserted, so commas inside
                // localized labels are not split.
                if (multiline)
                    unformattedStr = unformattedStr.Replace(", ", "\n");

                // As with the #-tokens, longer $-tokens sharing a prefix come first: $impr_spd and
                // $impr_health before $impr, $reduceEnergy before $reduce.
                return unformattedStr
                    .Replace("$dam", LangUtils.Lang("AbilityDesc.Damage"))	//cl_lang AbilityDesc.Damage
                    .Replace("$energy", LangUtils.Lang("AbilityDesc.Energy"))	//cl_lang AbilityDesc.Energy
                    .Replace("$cooldown", LangUtils.Lang("AbilityDesc.Cooldown"))	//cl_lang AbilityDesc.Cooldown
                    .Replace("$dur", LangUtils.Lang("AbilityDesc.Duration"))	//cl_lang AbilityDesc.Duration
                    .Replace("$dot", LangUtils.Lang("AbilityDesc.Dot"))	//cl_lang AbilityDesc.Dot
                    .Replace("$slow", LangUtils.Lang("AbilityDesc.Slow"))	//cl_lang AbilityDesc.Slow
                    .Replace("$distance", LangUtils.Lang("AbilityDesc.Distance"))	//cl_lang AbilityDesc.Distance
                    .Replace("$shield", LangUtils.Lang("AbilityDesc.Shield"))	//cl_lang AbilityDesc.Shield
                    .Replace("$imr_atk_spd", LangUtils.Lang("AbilityDesc.ImprAtkSpd"))	//cl_lang AbilityDesc.ImprAtkSpd
                    .Replace("$impr_spd", LangUtils.Lang("AbilityDesc.ImprSpd"))	//cl_lang AbilityDesc.ImprSpd
                    .Replace("$invis", LangUtils.Lang("AbilityDesc.Invis"))	//cl_lang AbilityDesc.Invis
                    .Replace("$next_shot_pwr", LangUtils.Lang("AbilityDesc.NextShotPower"))	//cl_lang AbilityDesc.NextShotPower
                    .Replace("$uniq_usage", LangUtils.Lang("AbilityDesc.UniqUsage"))	//cl_lang AbilityDesc.UniqUsage
                    .Replace("$impr_health", LangUtils.Lang("AbilityDesc.ImprHP"))	//cl_lang AbilityDesc.ImprHP
                    .Replace("$invul", LangUtils.Lang("AbilityDesc.Invul"))	//cl_lang AbilityDesc.Invul
                    .Replace("$repair", LangUtils.Lang("AbilityDesc.Repair"))	//cl_lang AbilityDesc.Repair
                    .Replace("$chance", LangUtils.Lang("AbilityDesc.Chance"))	//cl_lang AbilityDesc.Chance
                    .Replace("$impr", LangUtils.Lang("AbilityDesc.Impr"))	//cl_lang AbilityDesc.Impr
                    .Replace("$requirHP", LangUtils.Lang("AbilityDesc.RequirHP"))	//cl_lang AbilityDesc.RequeirHP
		            .Replace("$stand", LangUtils.Lang("AbilityDesc.Standing")) //cl_lang AbilityDesc.Standing
                    .Replace("$stockEnergy", LangUtils.Lang("AbilityDesc.StockEnergy"))	//cl_lang AbilityDesc.StockEnergy
		            .Replace("$reduceEnergy", LangUtils.Lang("AbilityDesc.ReduceEnergy"))	//cl_lang AbilityDesc.ReduceEnergy
                    .Replace("$reduce", LangUtils.Lang("AbilityDesc.ReduceEffect"))
                    .Replace("$critPow", LangUtils.Lang("AbilityDesc.CritPower"));
		//cl_lang AbilityDesc.CritPower
            }
            catch (Exception exc)
            {
                Debug.LogError("exception while getting tech description for abil " + ab.Id + ", lvl " + lvl +
                               ", exc Type " + exc.GetType() + ", stack: " + exc.StackTrace);
                return String.Empty;
            }
        }

        public static string TechDesc(this AbilityInfo ab, int lvl, ShipId shipId, Color nextLvlParamsColor)
        {
            // {0} takes the current value and {1} the next-level gain, wrapped in a colored span
            // by GUIUtils.
            var nextLvlStringFormat = "{0} " + GUIUtils.TextMeshColoredString("(+{1})", nextLvlParamsColor);
            var unformattedStr = AbilityTechDescNextLvlCompare(ab, lvl, nextLvlStringFormat, shipId,
                Lang.Instance["Ability.DescParams", ab.Sid.ToLower()]);
            // Always multiline, and with no try/catch here, so lookup or formatting exceptions
            // reach the caller.
            unformattedStr = unformattedStr.Replace(", ", "\n");

            // Same label set as the other TechDesc overload, in a different order that still puts
            // longer prefixed tokens first.
            return unformattedStr
                    .Replace("$dam", LangUtils.Lang("AbilityDesc.Damage"))	//cl_lang AbilityDesc.Damage
                    .Replace("$energy", LangUtils.Lang("AbilityDesc.Energy"))	//cl_lang AbilityDesc.Energy
                    .Replace("$cooldown", LangUtils.Lang("AbilityDesc.Cooldown"))	//cl_lang AbilityDesc.Cooldown
                    .Replace("$dur", LangUtils.Lang("AbilityDesc.Duration"))	//cl_lang AbilityDesc.Duration
                    .Replace("$dot", LangUtils.Lang("AbilityDesc.Dot"))	//cl_lang AbilityDesc.Dot
                    .Replace("$slow", LangUtils.Lang("AbilityDesc.Slow"))	//cl_lang AbilityDesc.Slow
                    .Replace("$distance", LangUtils.Lang("AbilityDesc.Distance"))	//cl_lang AbilityDesc.Distance
                    .Replace("$shield", LangUtils.Lang("AbilityDesc.Shield"))	//cl_lang AbilityDesc.Shield
                    .Replace("$imr_atk_spd", LangUtils.Lang("AbilityDesc.ImprAtkSpd"))	//cl_lang AbilityDesc.ImprAtkSpd
                    .Replace("$impr_spd", LangUtils.Lang("AbilityDesc.ImprSpd"))	//cl_lang AbilityDesc.ImprSpd
                    .Replace("$invis", LangUtils.Lang("AbilityDesc.Invis"))	//cl_lang AbilityDesc.Invis
                    .Replace("$next_shot_pwr", LangUtils.Lang("AbilityDesc.NextShotPower"))	//cl_lang AbilityDesc.NextShotPower
                    .Replace("$uniq_usage", LangUtils.Lang("AbilityDesc.UniqUsage"))	//cl_lang AbilityDesc.UniqUsage
                    .Replace("$impr_health", LangUtils.Lang("AbilityDesc.ImprHP"))	//cl_lang AbilityDesc.ImprHP
                    .Replace("$invul", LangUtils.Lang("AbilityDesc.Invul"))	//cl_lang AbilityDesc.Invul
                    .Replace("$repair", LangUtils.Lang("AbilityDesc.Repair"))	//cl_lang AbilityDesc.Repair
                    .Replace("$chance", LangUtils.Lang("AbilityDesc.Chance"))	//cl_lang AbilityDesc.Chance
                    .Replace("$impr", LangUtils.Lang("AbilityDesc.Impr"))	//cl_lang AbilityDesc.Impr
                    .Replace("$requirHP", LangUtils.Lang("AbilityDesc.RequirHP"))	//cl_lang AbilityDesc.RequeirHP
		            .Replace("$stand", LangUtils.Lang("AbilityDesc.Standing")) //cl_lang AbilityDesc.Standing
                    .Replace("$reduceEnergy", LangUtils.Lang("AbilityDesc.ReduceEnergy"))	//cl_lang AbilityDesc.ReduceEnergy
                    .Replace("$reduce", LangUtils.Lang("AbilityDesc.ReduceEffect"))
                    .Replace("$stockEnergy", LangUtils.Lang("AbilityDesc.StockEnergy"))	//cl_lang AbilityDesc.StockEnergy
                    .Replace("$critPow", LangUtils.Lang("AbilityDesc.CritPower"));	//cl_lang AbilityDesc.CritPower
        }

        
        public static string GetObjName(this Transform trans)
        {
            // Builds the object's name followed by each ancestor's name up to the root, such as
            // Gun, Turret, Ship.
            string name = trans.name;
            Transform parent = trans.transform.parent;
            while (parent != null)
            {
                name += ", " + parent.name;
                parent = parent.parent;
            }
            return name;
        }

        public static void StopParticles(params GameObject[] objs)
        {
            // Null or destroyed objects are skipped through Unity's bool conversion; only a
            // ParticleSystem on the object itself is stopped, not on its children.
            foreach (var rocket in objs)
                if (rocket)
                {
                    var particleSystem = rocket.GetComponent<ParticleSystem>();
                    if (particleSystem)  
                        particleSystem.Stop();
                }
        }

        public static T MyGetComponentInChildren<T>(Transform parent) where T : Component
        {
            
            // Checks the object itself, then only its direct children in order, returning the
            // first match; deeper descendants are not searched, unlike Unity's
            // GetComponentInChildren.
            var thisObjComp = parent.GetComponent<T>();
            if (thisObjComp)
                return thisObjComp;

            for (int i = 0; i < parent.childCount; ++i)
            {
                var comp = parent.GetChild(i).GetComponent<T>();
                if (comp)
                    return comp;
            }
            return null;
        }

        public static void SetLocalX(this Transform t, float x)
        {
            // localPosition is a struct property and cannot be edited in place, so a whole new
            // vector is assigned with the other two axes kept.
            t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z);
        }

        public static void SetLocalY(this Transform t, float y)
        {
            t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z);
        }

        public static void Reset(this Transform transform)
        {
            // Puts the transform at its parent's origin with no rotation and unit scale.
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public static T FindChildElement<T>(Transform parent, String childName) where T : UnityEngine.Object
        {
            // A child found by name wins; if it lacks T, a warning is logged and null is returned
            // without trying the fallback search.
            var child = parent.FindChild(childName);
            if (child)
            {
                var comp = child.GetComponent<T>();
                if (comp == null)
                    Debug.LogWarningFormat("found child by name {0}, but it doesn't have required component {1}", childName, typeof(T));
                
                return child.GetComponent<T>();
            }

            // Fallback accepts the component only when exactly one exists on parent and its
            // descendants; zero or several matches log a warning and yield null.
            var comps = parent.GetComponentsInChildren<T>();
            if (comps.Length == 1)
            {
                return comps[0];
            }
            
            Debug.LogWarningFormat("not found gui object {0}, searched name {1}, found children with such component {2}", typeof(T), childName, comps.Length);
            return null;
        }

        public static T InitAsChild<T>(T template, Transform parent) where T : MonoBehaviour
        {
            var obj = (UnityEngine.Object.Instantiate(template.gameObject) as GameObject);
            // Assigning parent keeps the world pose, so the template's local scale, rotation and
            // position are copied afterwards to sit the copy under parent the way the template
            // sits under its own.
            obj.transform.parent = parent;
            obj.transform.localScale = template.transform.localScale;
            obj.transform.localRotation = template.transform.localRotation;
            obj.transform.localPosition = template.transform.localPosition;
            return obj.GetComponent<T>();
        }

        private static float GetSpeedCoef(float distance)
        {
            return distance * timeKCoef + timeBCoef;
        }

        const float timeKCoef = 0.02f;
        const float timeBCoef = 0.01f;

        public static Vector3 PredictTargetPosition(Vector3 shooterPos, float shootSpeed, Vector3 targetPos, Vector3 targetVelocity, float shootDelay)
        {
            float distance = (shooterPos - targetPos).magnitude;
            // Flight time is the delay plus distance over the speed scaled by GetSpeedCoef.
            // Example: distance 50, speed 20, delay 0.5 gives a factor of 0.02*50+0.01 = 1.01 and
            // 0.5 + 50/(20*1.01), about 2.98 s. As distance grows the travel part tends to
            // 50/shootSpeed. The target is then extrapolated linearly along its current velocity.
            var time = shootDelay + distance / (shootSpeed * GetSpeedCoef(distance));
          
            var p = targetPos + targetVelocity * time; 
            return p;
        }

        public static bool NGUIClickOutside(Transform transform)
        {
            // Down events last one frame, so this must be polled every frame: any of the three
            // mouse buttons pressed this frame, or on touch devices any touch that began this
            // frame.
            var res = Input.mousePresent && (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2));
            if (!res && Input.touchSupported && Input.touchCount > 0)
            {
                foreach (Touch t in Input.touches)
                    if (t.phase == TouchPhase.Began)
                    {
                        res = true;
                        break;
                    }
            }
            // Counts as outside only when NGUI reports a hovered object that is neither transform
            // nor one of its descendants; with nothing hovered the result is false.
            if (res && (UICamera.hoveredObject != null) && (!UICamera.hoveredObject.transform.IsChildOf(transform)))
                return true;
            return false;
        }

        public static Transform InitFromPool(string entryName, Vector3 position, Quaternion rotation)
        {
            // Returns null when the effects pool for the current scene is not registered.
            var poolName = Share.GameScene.effectsPoolType.ToString();
            return PathologicalGames.PoolManager.Pools.ContainsKey(poolName) ? PathologicalGames.PoolManager.Pools[poolName].Spawn(entryName, position, rotation) : null;
        }

        public static Transform InitFromPool(PoolEntry entry, Vector3 position, Quaternion rotation)
        {
            return InitFromPool(GetPoolEntryName(entry), position, rotation);
        }

        public static Transform InitFromPool(Transform prefab, Transform from)
        {
            return InitFromPool(prefab, from.position, from.rotation);
        }

        public static Transform InitFromPool(Transform prefab, Vector3 pos, Quaternion rot)
        {
            var poolName = Share.GameScene.effectsPoolType.ToString();
            return PathologicalGames.PoolManager.Pools.ContainsKey(poolName) ? PathologicalGames.PoolManager.Pools[poolName].Spawn(prefab, pos, rot) : null;
        }

       
        public static Transform InitFromPool(string entryName, Vector3 position, Quaternion rotation, float lifetime)
        {
            var tr = InitFromPool(entryName, position, rotation);
            // Schedules the despawn through the same pool after lifetime seconds, and still
            // returns the spawned instance.
            PoolDespawn(tr, lifetime);
            return tr;
        }

        public static Transform InitFromPool(PoolEntry entry, Vector3 position, Quaternion rotation, float lifetime)
        {
            var tr = InitFromPool(entry, position, rotation);
            PoolDespawn(tr, lifetime);
            return tr;
        }

        public static void PoolDespawn(Transform inst)
        {
            // Indexes the pool directly, without the presence check the spawn overloads make.
            PathologicalGames.PoolManager.Pools[Share.GameScene.effectsPoolType.ToString()].Despawn(inst);  
        }

        public static void PoolDespawn(Transform inst, float lifetime)
        {
            PathologicalGames.PoolManager.Pools[Share.GameScene.effectsPoolType.ToString()].Despawn(inst, lifetime);  
        }

        public static SoundContainer GetSoundContainer(GameObject obj)
        {
            if (obj == null)
                return null;
            
            // Checks Player, then AbilityTowerController, then TutorialHelicopter1, returning the
            // first one present, or null if none is.
            SoundContainer comp = obj.GetComponent<Player>();
            if (comp != null)
                return comp;

            comp = obj.GetComponent<AbilityTowerController>();
            if (comp != null)
                return comp;
                                            
            comp = obj.GetComponent<TutorialHelicopter1>();
            return comp;
        }

        public static GamePlayObject GamePlayObject(this Component obj)
        {
            // Searches from the root GameObject; the root has no parent, so in effect only the
            // root itself is checked and components on child objects are not found.
            return obj.transform.root.gameObject.GetComponentInParent<GamePlayObject>();
        }

        
        private static IWithTeam WithTeamComponent(Component obj)
        {
            return obj.transform.root.gameObject.GetComponentInParent<IWithTeam>();
        }

        public static Team Team(this Component obj)
        {
            // Objects whose root has no IWithTeam count as Team.None.
            var teamComp = WithTeamComponent(obj);
            
            return teamComp == null ? Utility.Team.None : teamComp.Team;
        }

        public static bool IsAttackable(this Component obj)
        {
            var go = GamePlayObject(obj);
            
            // Attackable means a GamePlayObject exists on the root, is alive, and its team is
            // Blue, Red or EnemyToAll.
            return go != null && go.Alive && go.Team.IsActive();
        }

        public static T InitSubcontroller<T>(T template, Transform parent) where T: MonoBehaviour
        {
            var obj = (UnityEngine.Object.Instantiate(template.gameObject) as GameObject).GetComponent<T>();
            obj.transform.parent = parent;
            // Unlike InitAsChild, the copy is reset to its parent's origin with identity rotation
            // and unit scale instead of taking the template's local values.
            Reset(obj.transform);
            return obj;
        }

       

        public static Nullable<Currency> ParseCurrency(string s)
        {
            // Matching is case-insensitive; unknown names give null.
            string lowerStr = s.ToLower();
            if (lowerStr == "money")
                return Currency.Money;
            if (lowerStr == "gold")
                return Currency.Gold;
            if (lowerStr == "stars")
                return Currency.Stars;
            return null;
        }

        public static Vector3 ProectionXZ(Vector3 v)
        {
            // Flattens the vector onto the ground plane by zeroing Y.
            return new Vector3(v.x, 0.0f, v.z);
        }

        public static ObjectId ObjectId(this Component obj)
        {
            if (obj == null)
                return Common.Nexus.ObjectId.None;

            // Looks only at the component's own GameObject, not the root as GamePlayObject does; a
            // missing component gives ObjectId.None.
            var go = obj.GetComponent<GamePlayObject>();
          
            return go == null ? Common.Nexus.ObjectId.None : go.Id;
        }

        /// <summary>
        /// Multiplying by SemiCircle divides by 180, and by Circle divides by 360.
        /// </summary>
        private const float SemiCircle = 0.0055555557f;
        private const float Circle = 0.0027777778f;

        //к углу b-c скорее всего нужно будет добавить 180 градусов 
        //c   b
        // \  |
        // a\ |
        //для такого треугольника нужно 180 - a
        public static float ClampAndAbsAngle(float angle)
        {
            // For negative input, timesOfRoundAngle counts whole half-turns, truncated toward
            // zero; C#'s % keeps the sign, so odd negative counts take the else branch. Examples:
            // -30 gives 0 half-turns and 30; -400 gives -2 and -(-400+360) = 40; -200 gives -1, so
            // 360*(1-0) is added for 160.
            if (angle < 0)
            {
                int timesOfRoundAngle = (int)(angle * SemiCircle);
                var res = 0f;
                if (timesOfRoundAngle % 2 == 0)
                {
                    res = -(angle - 180f * timesOfRoundAngle);
                }
                else
                {
                    var plusAngle = 360f * (1 - (int)(angle * Circle));
                    res = angle + plusAngle;
                }
                
                return res;
            }
            if (angle > 180)
            {
                // Subtracts whole turns and takes the absolute value: 270 gives |270-360| = 90,
                // 560 gives |560-720| = 160. Angles from 0 to 180 fall through unchanged.
                var res = Mathf.Abs(angle - (360f * (int)(((int)angle + 180) * Circle)));
                return res;
            }
            return angle;
        } 

        
        public static float DebugDistance(Vector3 v1, Vector3 v2)
        {
            // Outside test builds it returns 0 without computing the distance.
            return DevelopManager.TestBuild ? Vector3.Distance(v1, v2) : 0f;  
        }

        public static Keyframe LastFrame(this AnimationCurve curve)
        {
            // An empty curve has no last key, so indexing fails; Duration below checks the key
            // count first.
            return curve.keys[curve.length - 1];
        }
        public static float Duration(this AnimationCurve curve)
        {
            // Null or single-key curves have zero duration; otherwise it is the time between the
            // first and last keys.
            if (curve == null) return 0.0f;
            if (curve.length <= 1) return 0.0f;
            return curve.LastFrame().time - curve.keys[0].time;
        }

        public static T1 ReturnResult<T1, T2>(T1 res, T2 paramValue, out T2 outParam)
        {
            // Lets one expression both assign an out parameter and return a value, for example
            // inside a return statement.
            outParam = paramValue;
            return res;
        }

    }
}
