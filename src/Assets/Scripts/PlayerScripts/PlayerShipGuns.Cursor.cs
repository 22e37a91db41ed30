using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.PlayerScripts
{
    public partial class PlayerShipGuns
    {
        /// <summary>The world point under the mouse cursor (the ground point when fancies are ignored, as a grenade
        /// wants); false on mobile, where the attack joystick aims instead.</summary>
        private static bool GetMousePosition(bool ignoreFancies, out Vector3 position)
        {
            if (DevelopManager.IsMobile || Share.GameScene == null)
            {
                position = Vector3.zero;
                return false;
            }
            position = Share.GameScene.SceneService.GetPositionUnderCursor(ignoreFancies);
            return true;
        }
    }
}
