/*
 * Holds pool names for effect prefabs and the number of seconds each spawned effect stays alive.
 */
namespace UnityClient
{
   using UnityEngine;
   using TorriRex.Common.Net;

   public static class PoolParameters
   {
      /// <summary>
      /// These names are the keys used to find pooled prefabs, so each one must match the name of
      /// its prefab.
      /// </summary>
      public const string POOL_EFFECTS = "PoolEffects";
      public const string BULLET = "Bullet";
      public const string FIREBALL_HIT = "FireBall_Hit";
      public const string MEGA_FIREBALL_HIT = "FireBall_Mega_Hit";
      public const string BLASTER_HIT = "BlasterHit";
      public const string CANNONBALL_HIT = "CannonBall_Hit";
      public const string MEGA_CANNONBALL_HIT = "MegaCannonBall_Hit";
      public const string FREEZE_HIT = "FreezeHit";
      public const string MEGA_ROCKET_HIT = "MegaRocket_Hit";

      /// <summary>
      /// Durations in seconds, each paired with the name above it that has the same prefix. For
      /// example, CANNONBALL_HIT gets 4 seconds and MEGA_CANNONBALL_HIT gets 10.
      /// </summary>
      public const float BULLET_DURATION = 10f;
      public const float FIREBALL_HIT_DURATION = 5f;
      public const float MEGA_FIREBALL_HIT_DURATION = 5f;
      public const float BLASTER_HIT_DURATION = 6f;
      public const float CANNONBALL_HIT_DURATION = 4f;
      public const float MEGA_CANNONBALL_HIT_DURATION = 10f;
      public const float FREEZE_HIT_DURATION = 2f;
      public const float MEGA_ROCKET_HIT_DURATION = 4f;
   }
}
