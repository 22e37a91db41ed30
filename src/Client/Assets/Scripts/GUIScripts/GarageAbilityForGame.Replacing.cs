/*
 * Runs the icon drag in three steps. A coroutine sets isReplacing after startMovingDelay and
 * blocks the garage. HandleReplacing then moves the icon on each call and reports place changes.
 * StopReplacing clears the flag, sends the icon back to its place and unblocks the garage only
 * after that move ends.
 */
using System.Collections;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    // The ability icon's dragging to another place and its hot key reassigning, reported to the ship description panel that holds it.
    public partial class GarageAbilityForGame
    {
        /// <summary>
        /// Looked up through the parents on every read, so the methods that use it twice keep it in
        /// a local.
        /// </summary>
        private ShipDescriptionPanel Panel
        {
            get { return GetComponentInParent<ShipDescriptionPanel>(); }
        }

        private IEnumerator StartReplacing()
        {
            yield return new WaitForSeconds(startMovingDelay);
            isReplacing = true;
            Panel.BlockGarage(true);
        }

        private void HandleReplacing(float dt)
        {
            // The factor is clamped to 1 so that a long frame lands on the cursor instead of
            // overshooting. For example, lerpCoef 10 at dt 0.05 covers half the distance.
            transform.localPosition = Vector3.Lerp(transform.localPosition, MousePosition(), Mathf.Clamp01(lerpCoef * dt));

            var panel = Panel;
            var newPlaceNum = panel.ApproximAbilitiesPlaceNum(transform.localPosition);
            // The panel hears only when the nearest place changes, not every move.
            if (newPlaceNum != placeNum)
            {
                placeNum = newPlaceNum;
                panel.OnMoveAbility(currentAbility, newPlaceNum);
            }
        }

        private IEnumerator StopReplacing()
        {
            isReplacing = false;
            var panel = Panel;
            MoveToPlace(placeNum, panel.GetPlacePosition(placeNum), startMovingDelay);
            // Waits on the stored move coroutine, so the garage stays blocked until the icon has
            // settled.
            yield return moveToPlaceCoroutine;
            panel.BlockGarage(false);
        }

        private void StartReassigning()
        {
            isReassigning = true;
            GUIUtils.SetActive(true, reassignDesc);
            Panel.OnReassingAbilityHotKey(currentAbility);
        }
    }
}
