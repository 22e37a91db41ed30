/*
 * Places an animated pointer above an interface blocker's top edge, tweening it between two
 * heights.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class InterfacePointer
    {
        private const float ZPos = -200f;

        public GameObject Obj { get; private set; }
        private readonly RectInterfaceBlocker _blocker;

        public InterfacePointer(GameObject obj, RectInterfaceBlocker blocker)
        {
            Obj = obj;
            _blocker = blocker;
        }

        /// <summary>
        /// Height is the blocker's upper right y plus the offset, or just the offset without a
        /// blocker; e.g. upperRight.y 50 and offset 10 give (0, 60, -200).
        /// </summary>
        private Vector3 GetLocalPos(float offset)
        {
            float height = _blocker == null ? 0f : _blocker.upperRight.y;
            return new Vector3(0f, height + offset, ZPos);
        }

        /// <summary>
        /// Установка указателя на вершину щита
        /// </summary>
        /// <param name="defaultPos">позиция панели интерфейса</param>
        public void SetPointer(Vector2 defaultPos, float additiveOffset, float maxAnimOffset)
        {
            var shieldPos = new Vector3(defaultPos.x, defaultPos.y);

            TweenPosition tweenPos = Obj.GetComponent<TweenPosition>();
            // The tween runs from additiveOffset to additiveOffset plus maxAnimOffset above the
            // top edge, both shifted by defaultPos.
            tweenPos.from = shieldPos + GetLocalPos(additiveOffset);
            tweenPos.to = shieldPos + GetLocalPos(additiveOffset + maxAnimOffset);

            tweenPos.duration = 2f;
            float f = tweenPos.tweenFactor; // NOTE: HACK for tween updating localPosition. 

            tweenPos.duration = 1f;
            f = tweenPos.tweenFactor; // NOTE: HACK for tween updating localPosition.

            // Restarts from the from position, then turns the pointer 180 degrees about z.
            tweenPos.ResetToBeginning();
            Obj.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 180f));
        }
    }
}
