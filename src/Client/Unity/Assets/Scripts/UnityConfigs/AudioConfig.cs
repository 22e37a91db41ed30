/*
 * Defines the numeric keys for sound effects and music clips that the bundle config uses to look
 * up clips, and holds inspector-assigned audio templates behind read-only properties. Unity
 * serializes enum fields as their integer values, so the explicit numbers are what stored
 * references and bundle entries match on.
 */
using TorriRex.Share.Types;
using UnityClient.Managers;
using UnityClient.SoundScripts;
using UnityEngine;

namespace UnityClient.Configs
{
    internal class AudioConfig : MonoBehaviour
    {
        /// <summary>
        /// Keys for SoundBundles.GetClip in BundlesConfig. Each group starts at its own round
        /// number, which leaves free values for adding entries inside a group. Renumbering an
        /// existing member would remap any saved value to a different sound.
        /// </summary>
        public enum SoundEntry
        {
            /// <summary>
            /// Takes the value 0, the default of any unassigned enum field.
            /// </summary>
            Unknown,

            //UI
            UIAbilityRestored = 10,
            UIChangeShip = 11,
            UIClick = 12,
            UIClickOK = 13,
            UIClickFail = 14,
            UINewAbility = 15,
            UIProgressBarStart = 16,
            UIProgressBarLoop = 17,
            UIProgressBarStop = 18,
            UIStartBattle = 19,

            //Damage
            DamageAbility = 30,
            DamageCannon = 31,
            DamageDefault = 32,
            DamageGrenade = 33,
            DamageLaserStart = 34,
            DamageLaserLoop = 35,
            DamageLaserStop = 36,
            DamageRocket = 37,

            //Player
            PlayerBoost = 50,
            PlayerCrash = 51,
            PlayerDeath = 52,
            PlayerForceAccelerationStart = 53,
            PlayerEngineForceLoop1 = 54,
            PlayerEngineForceLoop2 = 55,
            PlayerEngineForceLoop3 = 56,
            PlayerEngineForceLoop4 = 57,
            PlayerEngineForceLoop5 = 58,
            PlayerForceAccelerationStop = 59,
            PlayerEngineStart = 60,
            PlayerEngineLoop = 61,
            PlayerEngineStop = 62,
            PlayerRotate = 63,

            // Weapon
            WeaponBombStart = 70,
            WeaponBombExpl = 71,
            WeaponBulletShot = 72,
            WeaponBulletHit = 73,
            WeaponBulletOnAir = 74,
            WeaponBulletOnGround = 75,
            WeaponFlyingBullet = 76,
            WeaponLaserStart = 77,
            WeaponLaserLoop = 78,
            WeaponLaserStop = 79,
            WeaponRocketFlying = 80,
            WeaponRocketOnAir = 81,
            WeaponRocketShot = 82,

            //Abilities
            AbilityFireballStart = 90,
            AbilityFireballLoop = 91,
            AbilityFireballStop = 92,

            AbilityMegafireballStart = 93,
            AbilityMegafireballLoop = 94,

            /// <summary>
            /// No member takes 95 or 96, and the megarocket has only loop and stop keys.
            /// </summary>
            AbilityMegarocketLoop = 97,
            AbilityMegarocketStop = 98,

            AbilityFirestormStart = 99,
            AbilityFirestormLoop = 100,
            AbilityFirestormStop = 101,

            AbilityHealingStart = 102,
            AbilityHealingLoop = 103,
            AbilityHealingEnd = 104,

            AbilityLightingStrikeSingle = 105,
            AbilityLightingLoop = 106,
            AbilityLightingStop = 107,

            AbilityShieldStart = 108,
            AbilityShieldLoop = 109,
            AbilityShieldStop = 110,

            //World
            WorldBonusAppear = 150,
            WorldGetHealth = 151,
            WorldTramplinBoost = 152,
            WorldTramplinLanding = 153
        }

        /// <summary>
        /// Keys for MusicBundles.GetClip. The second group starts at 20, directly after the 10 to
        /// 17 block.
        /// </summary>
        public enum MusicEntry
        {
            Unknown,

            //Build
            BaleElevator = 10,
            HammerOnCement = 11,
            HammeringIntoWood = 12,
            HittingWedgeWithMaul = 13,
            IndustrialSewingMachine = 14,
            LargeDrillPress = 15,
            MetalConstructionBackground = 16,
            RatchetWrenchSlow = 17,

            //Drill
            BirdsSongsAndCalls = 20,
            Fakelf = 21,
            JungleBirdsAndInsects = 22,
            Lava = 23,
            MegaLava = 24,
            ParrotsSquawking = 25,
            RatSqueaksMovement = 26,
            ThunderClapLoud = 27,
            ThunderLightRain = 28,
            ThunderSweep = 29,
            VetrMeln = 30,
            WhiteStorksClicking = 31,
            WindLight = 32,
            WindZone = 33,
            WindZone2D = 34,
            Wood = 35
        }

        /// <summary>
        /// Templates assigned in the inspector. This class only exposes them and never creates or
        /// copies them.
        /// </summary>
        [SerializeField] private PlayerSounds_Script _playerAudioTemplate;
        [SerializeField] private BulletAudioSourceController _bulletAudioTemplate;
        [SerializeField] private AudioSourceController _bombBurstAudioTemplate;
        [SerializeField] private TripleAudioSourceController _laserAudioTemplate;
        [SerializeField] private TripleAudioSourceController _rocketAudioTemplate;
        [SerializeField] private GUISoundManager _guiSounds;


        public PlayerSounds_Script PlayerAudioTemplate
        {
            get { return _playerAudioTemplate; }
        }

        public BulletAudioSourceController BulletAudioTemplate
        {
            get { return _bulletAudioTemplate; }
        }

        public AudioSourceController BombBurstAudioTemplate
        {
            get { return _bombBurstAudioTemplate; }
        }

        public TripleAudioSourceController LaserAudioTemplate
        {
            get { return _laserAudioTemplate; }
        }

        public TripleAudioSourceController RocketAudioTemplate
        {
            get { return _rocketAudioTemplate; }
        }

        public GUISoundManager GUISounds
        {
            get { return _guiSounds; }
        }
    }
}
