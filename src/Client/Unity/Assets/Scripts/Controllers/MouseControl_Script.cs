/*
 * Turns keyboard and mouse input into static movement, attack and boost state for the current
 * player, but only while GameManager.WsadMode is on. Attack and boost directions come from the
 * cursor's offset from the player's screen position. Movement comes from the Horizontal and
 * Vertical axes. BlockLMB suppresses a left-click attack only until the end of the next OnUpdate,
 * which clears the block even outside WSAD mode.
 */
using TorriRex.Model.Battle;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.Controllers
{
    public class MouseControl_Script
    {
        private static float lastHorizontal;
        private static bool lmbBlocked;

        private static readonly KeyCode accelerationKey = KeyCode.LeftShift;

        public static Vector2 MoveCoords { get; private set; }
        public static bool AccelerationPressed { get; private set; }
        public static Vector2 AttackCoords { get; private set; }
        public static bool AttackPressed { get; private set; }

        

        public static void BlockLMB()
        {
            lmbBlocked = true;
        }

        public static void OnUpdate()
        {
            if (GameManager.WsadMode)
            {
                var player = Share.Room.CurrentPlayerController;
                // With no player or with the settings panel open, attack and movement are zeroed
                // and nothing else is updated.
                if (player == null ||  Share.GameScene.Gui.SettingsPanel.gameObject.activeSelf)
                {
                    AttackPressed = false;
                    MoveCoords = Vector2.zero;
                    return;
                }

                var halfScreenHeight = Screen.height/2;
                var vecCpOnScreen = Camera.main.WorldToScreenPoint(player.gameObject.transform.position);
                // Offsets are divided by half the screen height and clamped. On a 1080 px screen,
                // a cursor 270 px right of the player gives dirX 0.5, and one 800 px right gives
                // 1.
                var dirX = Mathf.Clamp((Input.mousePosition.x - vecCpOnScreen.x)/halfScreenHeight, -1f, 1f);
                var dirY = Mathf.Clamp((Input.mousePosition.y - vecCpOnScreen.y)/halfScreenHeight, -1f, 1f);


                // An attack starts only on the frame the button goes down outside the UI, and
                // stays pressed until the button is released.
                if (Input.GetKeyDown(KeyCode.Mouse0))
                {
                    if (!UICamera.isOverUI && !lmbBlocked)
                    {
                        AttackCoords = new Vector2(dirX, dirY).normalized;
                        AttackPressed = true;
                    }
                }
                else if (AttackPressed && !Input.GetKey(KeyCode.Mouse0))
                {
                    AttackPressed = false;
                }

                if (Input.GetKeyDown(KeyCode.Mouse1))
                {
                    if (!UICamera.isOverUI)
                    {
                        player.BoostToDirection(false, dirX, dirY);
                    }
                }

                // While a UI input has focus, keys neither move the ship nor trigger Q and E
                // boosts.
                if (!UICamera.inputHasFocus)
                {
                    var horiz = Input.GetAxis("Horizontal");
                    // When the smoothed axis shrinks in magnitude, as it does after key release,
                    // turning is cut to zero at once. For example, 0.8 followed by 0.6 gives 0.
                    if (Mathf.Abs(horiz) < Mathf.Abs(lastHorizontal))
                    {
                        lastHorizontal = horiz;
                        horiz = 0;
                    }
                    else
                    {
                        lastHorizontal = horiz;
                    }
                    // Clamping Vertical to the range -0.5 to 1 limits reverse to half strength.
                    MoveCoords = new Vector2(horiz,
                        Mathf.Clamp(Input.GetAxis("Vertical"), -0.5f, 1f));

                    if (GameManager.QeForBusts)
                    {
                        if (Input.GetKeyDown(KeyCode.Q))
                        {
                            player.BoostToDirection(false, 0, 0);
                        }
                        else if (Input.GetKeyDown(KeyCode.E))
                        {
                            player.BoostToDirection(true, 0, 0);
                        }
                    }
                }
                else
                {
                    MoveCoords = Vector2.zero;
                }

                AccelerationPressed = Input.GetKey(accelerationKey);
            }

            lmbBlocked = false;
        }
    }
}
