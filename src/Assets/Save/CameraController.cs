/*
 * The contract for a camera controller: it exposes the Camera and its Transform, and applies a
 * user move made of a world pan, a zoom and two rotations.
 */
namespace Unity.GameEngine
{
   using UnityEngine;

   public interface ICameraController {
      Camera CameraRaw { get; }
      Transform CameraTransform { get; }
      bool UserMoveCamera(float worldDx, float worldDz, float zoomDelta, float rotateAroundY, float rotateAroundX);
   }
}
