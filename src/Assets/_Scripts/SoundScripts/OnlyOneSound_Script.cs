/*
 * Marks an object with one named sound and a CanPlaySound flag. The component has no methods and
 * only stores these values for other code to read.
 */
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.SoundScripts
{
    public class OnlyOneSound_Script : MonoBehaviour
    {
        /// <summary>
        /// Sound names grouped per weapon or ability, mostly as shoot, flying and hit variants.
        /// Each value is fixed explicitly because Unity serializes enum fields as integers, so
        /// renumbering or reordering would change what saved objects refer to.
        /// </summary>
        public enum SoundName
        {
            /// <summary>
            /// Default for soundName on a new component.
            /// </summary>
            None = 0,

            BulletFlying = 1,
            BulletHit = 2,
            BulletMiss = 3,

            FlamerShoot = 4,
            FlamerHit = 5,

            LazerShoot = 6,
            LazerHit = 7,

            RocketFlying = 8,
            RocketHit = 9,
            RocketMiss = 10,
            RocketReUse = 11,


            Wind = 12,
            IslandWithPeople = 13,
            Win = 14,

            GUISimpleClick = 15,
            GUIGoodClick = 16,
            GUIBadClick = 17,

            BonusPickedUp = 18,

            AB_CannonBallShoot = 19,
            AB_CannonBallFlying = 20,
            AB_CannonBallHit = 21,

            AB_MegaCannonBallShoot = 22,
            AB_MegaCannonBallFlying = 23,
            AB_MegaCannonBallHit = 24,

            AB_Lighting = 25,
            AB_ChainLighting = 26,

            AB_FireBallShoot = 27,
            AB_FireBallFlying = 28,
            AB_FireBallHit = 29,

            AB_MegaFireBallShoot = 30,
            AB_MegaFireBallFlying = 31,
            AB_MegaFireBallHit = 32,

            AB_MegaRocketShoot = 33,
            AB_MegaRocketFlying = 34,
            AB_MegaRocketHit = 35,

            AB_Phoenix = 36,

            AB_TowerShoot = 37,
            AB_TowerBuild = 38,

            AB_Repair = 39,
            AB_Jump = 40,
            AB_Shield = 41,
            AB_FireStorm = 42,
            AB_Invul = 43,
            AB_Slower = 44,
            AB_Peace = 45,

            AB_BlasterShoot = 46,
            AB_BlasterHit = 47,

            AB_FreezeShoot = 48,
            AB_FreezeHit = 49,
        }

        private AudioSource audioSorce;
        public bool CanPlaySound = true;

        public SoundName soundName = SoundName.None;
    }
}
