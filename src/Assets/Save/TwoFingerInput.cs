/*
 * The gesture that a two-finger input is in: none yet, scaling, or rotating.
 */
namespace Unity.GameEngine
{
   using UnityEngine;

   internal enum TwoFingerState {
      None,
      Scale,
      Rotate,
   }
}
