/*
 * Moves a ground marker each frame to where the player is aiming. On desktop, the marker follows
 * the current target while a targeted ability is selected, and the cursor otherwise. On mobile, it
 * follows the current touch target, or else the last touch point. A flag from the ability
 * controller is passed on as ignoreFancies for each position lookup. The marker snaps into place
 * when enabled and eases toward the aim point after that. Without a player, it asks the scene
 * service to turn it off.
 */
using UnityClient.Controllers;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityClient.SceneServices;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    public class Selecter : MonoBehaviour
    {
        /// <summary>
        /// Bit 16 is set, so the raycasts only hit colliders on layer 16.
        /// </summary>
        private const int TargetLayerMask = 1 << 16;

        [SerializeField] private ParticleSystem areaParticles;
        [SerializeField] private float sizeDistCoef = 1f;
        /// <summary>
        /// Lerp clamps its factor to 1, so each frame the marker covers deltaTime times 50 of the
        /// remaining gap: about 83 percent at 60 frames per second, and it snaps outright at 0.02
        /// seconds or more per frame.
        /// </summary>
        private readonly float _lerpCoef = 50f;

        private static Vector3 _prevInputPos;

        private static CurrentPlayerController CurrentPlayer
        {
            get { return CurrentPlayerController.Instance; }
        }

        private void OnEnable()
        {
            // Placed instantly on enable so it does not slide in from its old position.
            MoveUnderCursor(false, true);
        }

        private void LateUpdate()
        {
            if (CurrentPlayer == null)
            {
                Share.GameScene.SceneService.DisableSelecter();
                return;
            }

            if (DevelopManager.IsMobile)
            {
                if (MobileControl.CurrentTarget != null)
                {
                    MoveUnderTarget(CurrentPlayer.ShipAbilitiesController.IsFindFancedTargetAbilitySelected());
                }
                else
                {
                    MoveUnderTouch(CurrentPlayer.ShipAbilitiesController.IsFindFancedTargetAbilitySelected());
                }
            }
            else
            {
                if (CurrentPlayer.ShipAbilitiesController.IsFindFancedTargetAbilitySelected())
                {
                    MoveUnderTarget(true);
                }
                else if (CurrentPlayer.ShipAbilitiesController.IsTargetAbilitySelected())
                {
                    MoveUnderTarget(false);
                }
                else
                {
                    MoveUnderCursor(false, false);
                }
            }
        }

        private void MoveUnderTarget(bool ignoreFancies)
        {
            if (Share.GameScene.Gui.CurrentTarget != null)
            {
                if (!ignoreFancies)
                {
                    //To make selector alwasy visible on obstacles between currentcameraplayer and target
                    var start = Share.GameScene.SceneService.MainCamera.transform.position;
                    var dir = Share.GameScene.Gui.CurrentTargetTransform.position - Share.GameScene.SceneService.MainCamera.transform.position;
                    RaycastHit hit;
                    // If the camera-to-target line is blocked and the fire-point-to-target line is
                    // blocked as well, the marker goes to the first blocking point of the camera
                    // ray at the surface height there, with no easing.
                    if (Physics.Raycast(start, dir, out hit, dir.magnitude, TargetLayerMask))
                    {
                        //If there is obstacle then raycast to target from player
                        var start2 = CurrentPlayer.WeaponController.firePoint.position;
                        dir = Share.GameScene.Gui.CurrentTargetTransform.position - start2;
                        var ray = new Ray(start2, dir);
                        if (Physics.Raycast(ray, dir.magnitude, TargetLayerMask))
                        {
                            var y = Share.GameScene.GetSkyDownSurfaceY(hit.point);
                            var position = new Vector3(hit.point.x, y, hit.point.z);
                            transform.position = position;
                            return;
                        }
                    }
                }

                transform.position = Vector3.Lerp(transform.position, Share.GameScene.Gui.CurrentTargetTransform.position, Time.deltaTime * _lerpCoef);
            }
            else
            {
                // Without a current target, the marker falls back to the cursor with the same
                // flag.
                MoveUnderCursor(ignoreFancies, false);
            }
        }

        private void MoveUnderCursor(bool ignoreFancies, bool instant)
        {
            var pos = Share.GameScene.SceneService.GetPositionUnderCursor(ignoreFancies);
            transform.position = instant ? pos : Vector3.Lerp(transform.position, pos, Time.deltaTime * _lerpCoef);
        }

        private void MoveUnderTouch(bool ignoreFancies)
        {
            Vector3 touchPos;
            // The flag picks either the raw touch position or the scene service's version of it.
            if (ignoreFancies)
            {
                touchPos = MobileControl.LastTouchSkyPos;
            }
            else
            {
                touchPos = Share.GameScene.SceneService.GetFanciedPosition(MobileControl.LastTouchSkyPos);
            }
            transform.position = Vector3.Lerp(transform.position, touchPos, Time.deltaTime * _lerpCoef);
        }

        public void SetScale(float scale)
        {
            // Particle start size grows linearly with the given scale; for example, scale 2 with
            // coefficient 1.5 gives 3.
            areaParticles.startSize = scale * sizeDistCoef;
        }
    }
}
