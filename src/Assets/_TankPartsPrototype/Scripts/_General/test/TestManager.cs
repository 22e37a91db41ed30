/*
 * Holder of debug switches and values for battle testing, reached through a static instance set in
 * Awake. Many members are plain flags, enums and references set in the inspector. The methods here
 * parse an ability description string into cooldown, mana, power and duration for logging, fill
 * arrays with a repeated value, and map the selected damage sound type to a battle damage type.
 * Several hooks have empty bodies, and UpdateTestConfig only logs an error.
 */
using UnityClient;
using UnityClient.GUI_Scripts;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.Network.Players;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Weapons;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Messaging;
using TorriRex.Model.Types;
using UnityEngine;
using Extensions = UnityClient.Extensions;
using BattleWeapon = TorriRex.Model.Battle.Weapon;
using System.Collections.Generic;
using System;
using System.Globalization;
using TorriRex.Model.Users;

namespace UnityClient.test
{
    class TestManager : MonoBehaviour
    {
        public static bool isTest;

        float timeToStart = 0.5f;

        bool isStarted;

        public enum ShipsToTest
        {
            TestSequence,
            All,
            Nuboships,
            Tier1,
            Tier2,
            Tier3,
        }

        public enum ShipUpgradeType
        {
            Balanced,
            Damage,
            Armor,
        }

        /// <summary>
        /// Points at the most recently awakened TestManager and stays null until an Awake has run.
        /// </summary>
        public static TestManager instance { get; private set; }
        public int preferBotsCount = 2;
        [HideInInspector] public static int botsCount;
        public static float timeForUpdateConfig;
        public static List<GameObject> testBots { get; private set; }
        public static float timeToRespBot = 2;

        //TEST EFFECTS
        public bool setEffect;
        float lastTimeEffectReseted;
        public bool clearEffects;

        enum EffectType
        {
            Slow,
            BrokeWeapon,
            Blaster,
            Freezing,
            Crit,
            Phoenix,
        }

        [SerializeField]
        EffectType effect = EffectType.Phoenix;

        void SetEffect(EffectType effect)
		{
		}

		//EFFECTS END

        [SerializeField] public bool fullMana;
        public RewardPanel rewardPanel;

		public float timeToResetEffect = 5;

        public bool testFlag;
        public UILabel testLabel;




        //PAUSE
        public bool godMode;

        void Awake()
        {
            instance = this;
        }


        //REWIND
        public WeaponType weaponType;

        #region TEST REPLAY

        public bool pauseOnLaserShoot;
        public bool disableStopLaserShooting;
        #endregion

        #region SHIP EXAMINER

        public bool testPlayerEmulation;
        public ShipId shipId;

        /// <summary>
        /// Splits on colons and semicolons, ignores the first two pieces, and reads each remaining
        /// piece as a key and a value separated by a space. Unknown keys are skipped and missing
        /// ones stay at -1. For example, "Name:Shield; cd 2.5; mana 10" gives the pieces Name,
        /// Shield, cd 2.5 and mana 10, so it logs cd 2.5, mana 10, pow -1, dur -1.
        /// </summary>
        private static void ParseAbil(string str)
        {
            var strs = str.Split(new[] { ':', ';' }, StringSplitOptions.RemoveEmptyEntries);
            var cd = -1f;
            var mana = -1;
            var pow = -1f;
            var dur = -1f;
            for (var i = 2; i < strs.Length; i++)
            {
                // The value must be the second space-separated word. A piece with no space has no
                // second element, so reading s2[1] throws.
                var s2 = strs[i].Trim().Split(new[] { ' ' });
                var key = s2[0].Trim();
                var val = s2[1].Trim();
                if (key == "cd")
                {
                    // AllowDecimalPoint on its own rejects signs and thousands separators, and the
                    // parse uses the current culture's decimal separator.
                    cd = float.Parse(val, NumberStyles.AllowDecimalPoint);
                }
                else if (key == "mana")
                {
                    mana = int.Parse(val);
                }
                else if (key == "pow")
                {
                    pow = float.Parse(val, NumberStyles.AllowDecimalPoint);
                }
                else if (key == "duration")
                {
                    dur = float.Parse(val, NumberStyles.AllowDecimalPoint);
                }
            }
            Debug.Log(string.Format("cd: {0}, mana {1}, pow {2}, dur {3}", cd, mana, pow, dur));
        }

        [Serializable]
        public class Abilities
        {
            [SerializeField] public bool useTestAbilities;
            [SerializeField] public AbilityId[] abils;
            [SerializeField] public float effectDuration = 5f;
        }

        [SerializeField] public Abilities abilities;
        #endregion

        #region TEST SOUND
        [SerializeField] ActionButton suicideButton;
        [SerializeField] ActionButton getDamageButton;
        [SerializeField] GetDamageSoundPool.DamageSoundType damageSoundType;
        [SerializeField] AudioSourceController audioSource;
        [SerializeField] TripleAudioSourceController tripleAudioSource;
        #endregion
        
        [SerializeField] Vector3 inertia;

        public bool playAbilityIconSound;

        public float value;
        public float value2;
        public bool flag;


        /// <summary>
        /// Returns a new array holding length copies of value. For reference types every slot
        /// shares the same object, and a length of zero gives an empty array.
        /// </summary>
        private static T[] GetArray<T>(T value, int length)
        {
            var arr = new T[length];
            for (int i = 0; i < length; i++)
            {
                arr[i] = value;
            }
            return arr;
        }

        public static void UpdateTestConfig(string[] config)
        {
            Debug.LogError("update test config not implemented");
        }

        void HitCurrentPlayer()
        {
        }

        void Suicide()
        {
        }

        /// <summary>
        /// Maps each damage sound choice to the damage type used for a hit, for example Machinegun
        /// to Cannon and Default to Nature. Any other value throws ArgumentException.
        /// </summary>
        DamageType GetDamageType()
        {
            switch (damageSoundType)
            {
                case GetDamageSoundPool.DamageSoundType.Default:
                    return DamageType.Nature;
                   case GetDamageSoundPool.DamageSoundType.Abilities:
                    return DamageType.DamageAbility;
                   case GetDamageSoundPool.DamageSoundType.Granades :
                    return DamageType.Grenade;
                   case GetDamageSoundPool.DamageSoundType.Laser:
                    return DamageType.Laser;
                   case GetDamageSoundPool.DamageSoundType.Machinegun:
                    return DamageType.Cannon;
                   case GetDamageSoundPool.DamageSoundType.Rockets:
                    return DamageType.Rocket;
            }
            throw new ArgumentException();
        }

        void GetDamage()
        {
        }
    }
}
