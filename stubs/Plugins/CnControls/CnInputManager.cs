// Stand-in for CnControls' CnInputManager: the axes of its on-screen joysticks. None is on screen here, so an
// axis is Unity's own input axis of that name.
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        public static float GetAxis(string axisName)
        {
            return Input.GetAxis(axisName);
        }
    }
}
