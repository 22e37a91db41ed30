/*
 * Single-finger input as down, move and up events at screen positions, plus a per-frame Update.
 */
namespace Unity.GameEngine
{
   using UnityEngine;

   public interface ISingleFingerInput {
      bool TouchDown(Vector2 position);
      bool TouchMove(Vector2 position);
      bool TouchUp(Vector2 position);
      void Update();
   }
}
