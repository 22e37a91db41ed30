/*
 * An input state that is given each touch and reports through its bool result whether it took the
 * touch.
 */
namespace Unity.GameEngine
{
   using UnityEngine;

   public interface IInputState {
      bool OnTouch(Touch touch);
      void Update();
   }

}
