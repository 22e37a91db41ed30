/*
 * Holds one ship's state: its type id, name, color, weapon, experience, repair deadline and one
 * upgrade grade per ShipParameterType, with its abilities alongside. Level is never stored; it is
 * derived from Exp through the tier's table in ShipConfig, and that level drives grade limits,
 * weapon grade, progress and rating. Parameter values and costs come from the ShipConfig template
 * evaluated at the stored grades. RepairTime is kept as a UTC deadline.
 */
using System;
using System.Linq;
using Common.Nexus;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Model.Boat
{
    public class Ship
    {
        public readonly ShipId Id;
        public string Name;
        public int ColorId;
        /// <summary>
        /// One entry per ShipParameterType, indexed by the enum value cast to byte, so every value
        /// must be below the number of enum names.
        /// </summary>
        public int[] Grades;
        public WeaponType WeaponType;
        public int Exp;
        public DateTime RepairTime;
        public ShipAbilities Abilities { get; private set; }

        public Ship(ShipId id)
        {
            Id = id;
            Name = string.Empty;
            Grades = new int[Enum.GetNames(typeof(ShipParameterType)).Length];
            Abilities = new ShipAbilities(this);
            var template = ShipConfig.Get(id);
            // An id unknown to ShipConfig stops construction with a NullReferenceException naming
            // the id.
            if (template == null) throw new NullReferenceException(string.Format("Unknown ship: {0}", id));
            WeaponType = template.SettableWeapons.GetRandomWeaponCanSet();
        }

        #region Guns

        public int GunDamageGrade
        {
            get { return Grades[(byte)ShipParameterType.GunDamage]; }
            set { Grades[(byte)ShipParameterType.GunDamage] = value; }
        }

        public int LauncherDamageGrade
        {
            get { return Grades[(byte)ShipParameterType.LauncherDamage]; }
            set { Grades[(byte)ShipParameterType.LauncherDamage] = value; }
        }

        public int RocketDamageGrade
        {
            get { return Grades[(byte)ShipParameterType.RocketDamage]; }
            set { Grades[(byte)ShipParameterType.RocketDamage] = value; }
        }

        public int LaserDamageGrade
        {
            get { return Grades[(byte)ShipParameterType.LaserDamage]; }
            set { Grades[(byte)ShipParameterType.LaserDamage] = value; }
        }

        public int ArmorGrade
        {
            get { return Grades[(byte)ShipParameterType.Armor]; }
            set { Grades[(byte)ShipParameterType.Armor] = value; }
        }

        public int EnergyGrade
        {
            get { return Grades[(byte)ShipParameterType.Energy]; }
            set { Grades[(byte)ShipParameterType.Energy] = value; }
        }

        public int SpeedGrade
        {
            get { return Grades[(byte)ShipParameterType.Speed]; }
            set { Grades[(byte)ShipParameterType.Speed] = value; }
        }

        #endregion

        public Cost RepairCost(DateTime when)
        {
            // This is positive while the deadline is after the time passed in. RepairTime is set
            // from DateTime.UtcNow, so that time should be UTC too; the remaining span and the
            // ship's tier set a gold price.
            var dt = RepairTime - when;
            var tier = ShipConfig.Tier(Id);
            return new Cost(Currency.Gold, ShipConfig.RepairCost(tier, dt));
        }

        public int MaxHp
        {
            get
            {
                return (int)GetParam(ShipParameterType.Armor);
            }
        }

        public int MaxMp
        {
            get { return (int) GetParam(ShipParameterType.Energy); }
        }

        public ShipTemplate Template
        {
            get 
            {
                return ShipConfig.Get(Id);
            }
        }

        public float MotorForce
        {
            get
            {
                // Scales motor force by current speed over the template's basic speed: a speed
                // value of 12 against a basic value of 10 gives 1.2 times Template.MotorForce.
                var curK = GetParam(ShipParameterType.Speed) / Template.GetParam(ShipParameterType.Speed).basicValue;
                return Template.MotorForce * curK;
            }
        }

        public float BoostPower { get { return Template.BoostPower; } }

        public float GetParam(ShipParameterType paramType)
        {
            // Asks the template parameter for its Value at the ship's current grade of that same
            // parameter.
            return Template.GetParam(paramType).Value(Grades[(byte)paramType]);
        }

        public float GetDamageParam(DamageType dt)
        {
            // Effect damage is not graded and always counts as 1.
            if (dt == DamageType.Effect)
                return 1;
            // Other damage types share the template's Damage parameter but use the grade of
            // whichever parameter ToShipParameterType maps them to.
            var param = Template.GetParam(ShipParameterType.Damage);
            var grade = Grades[(byte)dt.ToShipParameterType()];
            return param.Value(grade);
        }

        public int MaxAvailabledGrade(ShipParameterType parameterType)
        {
            // Grades are capped by both the current level and the template maximum: level 5 with a
            // maxGrade of 8 allows 5.
            return Math.Min(GetLevel(), Template.GetParam(parameterType).maxGrade);
        }

        public int GetGrade(ShipParameterType paramType)
        {
            return Grades[(byte)paramType];
        }

        public void SetGrade(ShipParameterType paramType, int newValue)
        {
            Grades[(byte) paramType] = newValue;
        }

        public static int CountGrades()
        {
            return EnumUtils.Length<ShipParameterType>();
        }

        #region Lvl related methods

        private int CalcLevel(int exp)
        {
            // Levels start at 1. The loop keeps a running total of the tier's per-level costs and
            // returns the first level whose total the exp has not yet reached. With costs [100,
            // 200] and 3 levels, exp 50 gives 1, exp 150 gives 2, and exp 300 or more gives 3.
            int maxLvl = Template.MaxLvl();
            int total = 0;
            var expForLvl = ShipConfig.expForLvl[ShipConfig.Tier(this.Id)];
            for (int i = 0; i < maxLvl - 1; i++)
            {
                total += expForLvl[i];
                if (exp < total) return i + 1;
            }
            return maxLvl;
        }

        public int GetLevel()
        {
            return CalcLevel(Exp);
        }

        public int GetLevel(int expChanging)
        {
            return CalcLevel(Exp + expChanging);
        }

        public int MaxLevel()
        {
            return Template.MaxLvl();
        }

        public void AddExp(int value)
        {
            // Non-positive amounts, and ships already at max level, gain nothing; Exp itself is
            // not capped, so the last addition can pass the final total.
            if (value <= 0 || GetLevel() >= Template.MaxLvl()) return;
            Exp += value;
        }

        public int ExpForNextLevel()
        {
            // At max level ExpForLevel returns int.MaxValue, so the result is int.MaxValue minus
            // Exp.
            return ExpForLevel(GetLevel()) - Exp;
        }

        /// <summary>
        ///  Exp for level
        ///  sum([1..level])
        /// </summary>
        public int ExpForLevel(int level)
        {
            try
            {
                // Levels from MaxLvl up have no next level, so int.MaxValue is returned.
                if (level >= Template.MaxLvl())
                    return int.MaxValue;

                // With entries [100, 200], level 1 gives 100 and level 2 gives 300; level 0 or a
                // negative level leaves the loop unrun and gives 0.
                int res = 0;
                int currentLvl = 0;
                var expForLvl = ShipConfig.expForLvl[ShipConfig.Tier(this.Id)];
                while (currentLvl < level)
                {
                    res += expForLvl[currentLvl];
                    currentLvl++;
                }

                return res;
            }
            catch(IndexOutOfRangeException e)
            {
                // A table shorter than the requested level is reported with the level and tier in
                // the message.
                throw new IndexOutOfRangeException("try to get exp for lvl " + level + " for tier " + ShipConfig.Tier(this.Id) + ", stack: " + e.StackTrace);
            }
        }

        public void ForceAddExp()
        {
            int curLvl = GetLevel();
            int expForCurLvl = ExpForLevel(curLvl - 1);
            int expForNextLvl = ExpForLevel(curLvl);
            // Grants 70% of the current level's span: at level 2 with [100, 200] the span is 300 -
            // 100 = 200, so 140 exp is added through AddExp, which changes nothing at max level.
            int value = (int)((expForNextLvl - expForCurLvl) * 0.7f);
            AddExp(value);
        }

        private float CalcLevelProgr(int exp)
        {
            int curLvl = CalcLevel(exp);
            if(curLvl == Template.MaxLvl())
                return 1;

            int curLvlExp = ExpForLevel(curLvl);
            int prevLvlExp = ExpForLevel(curLvl - 1);
            // Fraction of the way through the current level: exp 150 at level 2, which spans 100
            // to 300, gives 50 / 200 = 0.25.
            return (float)(exp - prevLvlExp) / (curLvlExp - prevLvlExp);
        }

        public float GetLevelProgr()
        {
            return CalcLevelProgr(Exp);
        }

        public float GetLevelProgr(int changingExp)
        {
            return CalcLevelProgr(Math.Max(0, Exp + changingExp));
        }

        public float ShipLevelProgr()
        {
            return (float)GetLevel() / Template.MaxLvl();
        }
        
        #endregion Lvl related methods

        #region Cost

        int GetParamCost(ShipParameter param, int grade, Currency cur)
        {
            int sum = 0;
            // Sums the costs of grades 1 up to grade - 1 in the given currency and skips grades
            // that have no cost, so grade 3 adds the costs of grades 1 and 2.
            for (int i = 1; i < grade; i++)
            {
                var cost = param.GetGradeCost(i);
                if (cost != null)
                    sum += cost.Value[cur];
            }
            return sum;
        }

        int GetShipCost(Currency cur = default(Currency))
        {
            var template = this.Template;
            int total = 0;
            // The purchase price, plus what the current grade of every parameter costs under
            // GetParamCost.
            total += template.BuyCost[cur];
            foreach (var paramType in EnumUtils.Values<ShipParameterType>())
            {
                total += GetParamCost(template.GetParam(paramType), this.GetGrade(paramType), cur);
            }
            return total;
        }

        public Cost GetSellCost()
        {
            return new Cost(Currency.Money, (int)(GetShipCost(Currency.Money) * 0.5f));
        }

        #endregion Cost

        #region Weapon Grades

        public int[] GetWeaponGrades()
        {
            var weaponsTypes = (WeaponType[]) Enum.GetValues(typeof (WeaponType));
            var grades = new int[weaponsTypes.Length];

            for (int i = 0; i < weaponsTypes.Length; i++)
            {
                // GetWeaponGrade depends only on tier and level, so every entry holds the same
                // value; the array follows Enum.GetValues order.
                grades[i] = GetWeaponGrade(weaponsTypes[i]);
            }
            return grades;
        }

        public int GetWeaponGrade(WeaponType wt)
        {
            var level = GetLevel();
            // A fixed table by tier, with level steps at 7, 12 and 16: tier 3 at level 10 gives 4
            // and tier 4 at level 16 gives 9, while tiers 0, 1 and any other tier give 0.
            switch (Template.Tier)
            {
                case 0:
                case 1:
                    return 0;
                case 2:
                    if(level < 7) return 1;
                    return 2;
                case 3:
                    if(level < 7) return 3;
                    if(level < 12) return 4;
                    return 5;
                case 4:
                    if(level < 7) return 6;
                    if(level < 12) return 7;
                    if(level < 16) return 8;
                    return 9;
                default:
                    return 0;
            }
        }

        #endregion

        public bool IsBroken()
        {
            return RepairTime > DateTime.UtcNow;
        }

        public void SetBreaking(TimeSpan time)
        {
            RepairTime = DateTime.UtcNow + time;
        }

        public void ChangeWeaponType(WeaponType newWeaponType)
        {
            this.WeaponType = newWeaponType;
        }

        #region Upgrades

        public bool IsParameterMaxed(ShipParameterType parameterType)
        {
            var param = Template.GetParam(parameterType);
            if (param == null)
                return true;
            return GetGrade(parameterType) >= param.maxGrade;
        }

        public float ParameterProgress(ShipParameterType param)
        {
            var sp = Template.GetParam(param);
            // An undefined parameter or a maxGrade of 0 gives 0; otherwise grade 3 of 6 gives 0.5.
            if (sp == null || sp.maxGrade == 0) return 0;
            return (float)GetGrade(param) / sp.maxGrade;
        }

        public float MaxDamageParametersProgress()
        {
            float max = 0;
            var settableWeapons = Template.SettableWeapons.GetSettableWeaponTypes();
            foreach (var weaponType in settableWeapons)
            {
                max = Math.Max(max, ParameterProgress(weaponType.ToShipParameterType()));
            }
            return max;
        }

        public Cost? GetUpgradeCost(ShipParameterType parameterType)
        {
            var param = Template.GetParam(parameterType);
            var grade = GetGrade(parameterType);
            // Price of the next grade, grade + 1, which is null when GetGradeCost returns no cost.
            var gc = param.GetGradeCost(grade + 1);
            return gc;
        }

        public void Upgrade(ShipParameterType parameterType)
        {
            // Only increments the grade; callers that need the IsParameterMaxed,
            // MaxAvailabledGrade or GetUpgradeCost limits must check them first.
            SetGrade(parameterType, GetGrade(parameterType) + 1);
        }

        public void ForceMaxUpgrade()
        {
            var tmpl = this.Template;
            // Exp equal to the sum of the first MaxLvl - 1 entries is the lowest amount that
            // CalcLevel maps to MaxLvl.
            Exp = ExpForLevel(tmpl.MaxLvl() - 1);
            foreach (var type in (ShipParameterType[])Enum.GetValues(typeof(ShipParameterType)))
            {
                // Every grade is set to the level just reached, whatever each parameter's
                // maxGrade.
                SetGrade(type, GetLevel());
            }
            Abilities.ForceMaxUpgrade();
        }

        public bool IsMaxed()
        {
            if (GetLevel() < MaxLevel())
                return false;
                
            int maxedParamsCount = 0;
            foreach (var paramType in EnumUtils.Values<ShipParameterType>())
            {
                if (IsParameterMaxed(paramType))
                    maxedParamsCount++;
            }
            // Tier 3 and above need at least 5 maxed parameters and lower tiers need 4; the
            // abilities must also be maxed.
            if (maxedParamsCount < (ShipConfig.Tier(Id) >= 3 ? 5 : 4))
                return false;

            return Abilities.IsMaxed();
        }

        #endregion

        public WeaponTemplate Weapon()
        {
            return WeaponConfig.Get(WeaponType);
        }

        public int Rating()
        {
            var tier = ShipConfig.Tier(Id);
            // Weighs tier by 40 and damage, armor and ability progress by 15, 15 and 20, then adds
            // 25 for any tier above 0. Tier 2 with progress 0.5, 1 and 0.25 gives 80 + 7.5 + 15 +
            // 5 + 25 = 132.5, truncated to 132.
            var rating = (40f * tier + 15f * MaxDamageParametersProgress() + 15f * ParameterProgress(ShipParameterType.Armor) + 20f * Abilities.AbilitiesProgress());
            if (tier > 0) rating += 25;
            return (int)rating;
        }

        public override string ToString()
        {
            var grades = Grades.Select((g, i) => string.Format("{0}: {1}", (ShipParameterType)(byte)i, g));
            return string.Format("{{Ship: {0}, Name: {1}, Level: {2}, Exp: {3}, {4}, WeaponType: {5}, Actions: {6}}}", Id, Name, GetLevel(), Exp, Output.Enumerable(grades), WeaponType, Output.Enumerable(Abilities.AsList()));
        }
    }
}
