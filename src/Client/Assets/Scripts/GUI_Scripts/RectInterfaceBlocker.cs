/*
 * Surrounds an open rectangle with four box-collider blockers, so input outside it is caught while
 * the rectangle stays clear. bottomLeft and upperRight define the rectangle. UpdateBlockerSizes
 * places each blocker at a corner and shifts its collider away from the rectangle; it runs in
 * Start, every Update and after SetUnblockRect. SetUnlbockRectAsParent takes the rectangle from
 * another object's box collider, after moving this object under it and to a fixed total depth.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class RectInterfaceBlocker : MonoBehaviour
    {
        public enum PointerPosition
        {
            Right, RightUp, Up, LeftUp, Left, LeftDown, Down, RightDown
        }

        public Vector2 bottomLeft;
        public Vector2 upperRight;

        [SerializeField]
        private GameObject rightUpBlocker;
        [SerializeField]
        private GameObject upLeftBlocker;
        [SerializeField]
        private GameObject leftBottomBlocker;
        [SerializeField]
        private GameObject bottomRightBlocker;
        [SerializeField]
        private GameObject[] pointerObjs;

        /// <summary>
        /// Target for the summed local z of this object and its ancestors, applied by
        /// SetPreferZPos.
        /// </summary>
        private float preferZPos = -1200f;

        void Awake()
        {
        }

        void Start()
        {
            UpdateBlockerSizes();
        }

        void Update()
        {
            UpdateBlockerSizes();
        }

        InterfacePointer[] InitPointers(GameObject[] objs)
        {
            var pointersArr = new InterfacePointer[objs.Length];
            for (var i = 0; i < objs.Length; ++i)
                pointersArr[i] = new InterfacePointer(objs[i], this);
            return pointersArr;
        }

        void UpdateBlockerSizes()
        {
            // The blockers form a pinwheel. rightUp sits at the bottom-right corner and extends
            // right and up; upLeft sits at the top-right and extends left and up. leftBottom sits
            // at the top-left and extends left and down; bottomRight sits at the bottom-left and
            // extends right and down.
            SetColliderPos(rightUpBlocker, upperRight.x, bottomLeft.y, GUIUtils.RectCorner.rightUp);
            SetColliderPos(upLeftBlocker, upperRight.x, upperRight.y, GUIUtils.RectCorner.upLeft);
            SetColliderPos(leftBottomBlocker, bottomLeft.x, upperRight.y, GUIUtils.RectCorner.leftBottom);
            SetColliderPos(bottomRightBlocker, bottomLeft.x, bottomLeft.y, GUIUtils.RectCorner.bottomRight);
        }

        void SetColliderPos(GameObject obj, float x, float y, GUIUtils.RectCorner pos)
        {
            obj.transform.localPosition = new Vector3(x, y, obj.transform.localPosition.z);
            var boxCollider = obj.GetComponent<Collider>() as BoxCollider;
            float centerX;
            if (pos == GUIUtils.RectCorner.rightUp || pos == GUIUtils.RectCorner.bottomRight)
                centerX = 0.5f;
            else
                centerX = -0.5f;
            float centerY;
            if (pos == GUIUtils.RectCorner.rightUp || pos == GUIUtils.RectCorner.upLeft)
                centerY = 0.5f;
            else
                centerY = -0.5f;
            // Offsetting the center by half the size makes the box start at the corner. For
            // example, size (400, 300) with rightUp gives center (200, 150), so the box spans
            // 0..400 by 0..300 from the corner.
            boxCollider.center = new Vector3(centerX * boxCollider.size.x, centerY * boxCollider.size.y, boxCollider.center.z);
        }

        private float GetZPos()
        {
            var currentTransform = transform;
            var thisZpos = currentTransform.localPosition.z;
            while (currentTransform.parent != null)
            {
                currentTransform = currentTransform.parent;
                thisZpos += currentTransform.localPosition.z;
            }
            return thisZpos;
        }

        public void SetUnblockRect(float minX, float maxX, float minY, float maxY)
        {
            bottomLeft = new Vector2(minX, minY);
            upperRight = new Vector2(maxX, maxY);
            UpdateBlockerSizes();
        }

        public void SetUnlbockRectAsParent(GameObject obj)
        {
            var validCollider = obj.GetComponent<Collider>() as BoxCollider;
            // Without a box collider on obj, the rectangle is built from the screen's width and
            // height, and the object is not reparented.
            if (validCollider == null)
            {
                SetUnblockRect(-Screen.width, Screen.height, -Screen.height, Screen.width);
                return;
            }
            // Reparenting puts this object in obj's space. SetPreferZPos then zeroes local x and
            // y, so obj's collider-local bounds can be used directly.
            transform.parent = obj.transform;

            SetPreferZPos();
            var objCenter = validCollider.center;
            var objSize = validCollider.size;
            // Bounds are center plus or minus half size: center (0, 10) and size (200, 100) give x
            // -100..100 and y -40..60.
            var objMinX = objCenter.x - objSize.x / 2;
            var objMaxX = objCenter.x + objSize.x / 2;
            var objMinY = objCenter.y - objSize.y / 2;
            var objMaxY = objCenter.y + objSize.y / 2;
            SetUnblockRect(objMinX, objMaxX, objMinY, objMaxY);
        }

        public void SetPreferZPos()
        {
            // Sets local position to (0, 0, offset) so the summed z equals preferZPos. With
            // ancestors summing to 200 and own z 50, the total is 250 and offset is -1200 - 250 +
            // 50 = -1400, giving a new total of -1200.
            var offset = preferZPos - GetZPos() + transform.localPosition.z;
            transform.localPosition = offset * Vector3.forward;
        }
        #region backlighter methods

        public void BlockAllExceptWidget(UIWidget widget)
        {
        }

        public void BlockAll()
        {
        }
        #endregion
    }
}
