/*
 * A scene background that can be switched on and off and can capture a screenshot, plus the modes
 * a backing scene can use.
 */
namespace Unity.GameEngine
{
   using UnityEngine;

   public interface ISceneBackground {
      bool Active { get; set; }
      void CaptureScreenshot();
   }

   public enum BackingSceneMode {
      Default, Generate, Transparent
   }
}
