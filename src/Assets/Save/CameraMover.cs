/*
 * A camera mover state. It is updated every tick and released when the camera leaves it.
 */
namespace Unity.GameEngine
{
   public interface ICameraMoverState {
      void Update();
      void Release();
   }
}
