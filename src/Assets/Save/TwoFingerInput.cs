namespace Unity.GameEngine
{
   using UnityEngine;

   internal enum TwoFingerState {
      Idle,
      Scale,
      Rotate,
   }
}
