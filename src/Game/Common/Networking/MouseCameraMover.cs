/*
 * Camera mover that picks a drag strategy from the set of finger ids currently in Info.
 */
using UnityEngine;

namespace Unity.GameEngine
{
    public class MouseCameraMover : CameraMover
    {
        public MouseCameraMover(ICameraController cameraController)
            : base(cameraController)
        {
        }

        public static void Zoom(ICameraController cameraController, float scroll)
        {
            cameraController.UserMoveCamera(0, 0, -(Screen.height) * scroll * 0.05f, 0, 0);
        }

        protected override int StateHash()
        {
            var v = 0;
            for (int i = 0; i != Info.Count; i++)
            {
                // Each id sets bit id & 31, so finger 0 sets bit 0 and finger 1 sets bit 1, while
                // negative ids wrap into the high bits.
                v |= 1 << ((Info[i].Id) & 31);
            }

            return v;
        }

        protected override ICameraMoverState CreateState(int mask)
        {
            // Bit 1 is checked first, so finger 1 takes precedence over finger 0 when both are
            // down.
            if ((mask & 2) != 0)
                return new CameraMoverRightMouse(Info);
            if ((mask & 1) != 0)
                return new CameraMoverOneFinger(Info);
            return null;
        }
    }
}
