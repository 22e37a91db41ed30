/*
 * Groups small client constants: GameObject tag strings, pool identifiers with the names produced
 * for pooled objects, and input axis names. GetPoolEntryName turns a PoolEntry into the name
 * string used for it.
 */
namespace UnityClient.Configs
{
    public class OtherConfigs
    {
        /// <summary>
        /// Tag strings for GameObjects; a tag comparison succeeds only if the string matches the
        /// tag name defined in the project exactly.
        /// </summary>
        public class Tags
        {
            public const string BONUS = "Bonus";
            public const string LEVEL = "Level";
        }

        public enum PoolType
        {
            PoolEffects,
            TutorialPool
        }

        /// <summary>
        /// Most members are used by their names, because GetPoolEntryName returns ToString() for
        /// them, so renaming a member changes the name it produces.
        /// </summary>
        public enum PoolEntry
        {
            GunHit,
            GunMiss,
            PlayerDeath,
            ShipDeathDetails,
            HelicopterDeath,
            PiranhaDeath,
            Bullet,
            Bullet2,
            Bullet3,
            Bullet4,
            Bullet5,
            Bullet6,
            Bullet7,
            Bullet8,
            Bullet9,
            Bullet10,
            TutorialBullet,
            Rocket,
            Rocket2,
            Rocket3,
            Rocket4,
            Rocket5,
            Rocket6,
            Rocket7,
            Rocket8,
            Rocket9,
            Rocket10,
            TutorialRocket,
            RocketExplosion,
            RocketExplosion2,
            RocketExplosion3,
            RocketExplosion4,
            RocketExplosion5,
            RocketExplosion6,
            RocketExplosion7,
            RocketExplosion8,
            RocketExplosion9,
            RocketExplosion10,
        }

        /// <summary>
        /// The ten explosion members get zero-based names that are one less than their suffix:
        /// RocketExplosion gives "Explosion 0" and RocketExplosion2 gives "Explosion 1". Every
        /// other member returns its own enum name; for example, Bullet3 gives "Bullet3".
        /// </summary>
        public static string GetPoolEntryName(PoolEntry entry)
        {
            switch (entry)
            {
                case PoolEntry.RocketExplosion:
                    return "Explosion 0";
                case PoolEntry.RocketExplosion2:
                    return "Explosion 1";
                case PoolEntry.RocketExplosion3:
                    return "Explosion 2";
                case PoolEntry.RocketExplosion4:
                    return "Explosion 3";
                case PoolEntry.RocketExplosion5:
                    return "Explosion 4";
                case PoolEntry.RocketExplosion6:
                    return "Explosion 5";
                case PoolEntry.RocketExplosion7:
                    return "Explosion 6";
                case PoolEntry.RocketExplosion8:
                    return "Explosion 7";
                case PoolEntry.RocketExplosion9:
                    return "Explosion 8";
                case PoolEntry.RocketExplosion10:
                    return "Explosion 9";
                default:
                    return entry.ToString();
            }
        }

        /// <summary>
        /// These strings match the default axis names in Unity's Input Manager; an axis renamed
        /// there will no longer match them.
        /// </summary>
        public const string keyboardXAxis = "Horizontal";
        public const string keyboardYAxis = "Vertical";
        public const string mouseScrollWheelAxis = "Mouse ScrollWheel";
        public const string mouseXAxis = "Mouse X";
        public const string mouseYAxis = "Mouse Y";
    }
}
