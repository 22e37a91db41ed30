/*
 * Grid LayoutGroup that derives cell size from its own rect. Children are split into a fixed
 * number of Lines on the cross axis, with as many cells on the main axis (Direction) as needed.
 * Cells can be held to a width:height Ratio, Fitter can make the group report its width from its
 * height or its height from its width, and StartAxis chooses whether consecutive children fill
 * along x or y first. The layout system runs the input passes before the set passes, horizontal
 * before vertical. Axis index 0 is x and 1 is y throughout.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Unity.Utils
{
    public class FlexGridLayout : LayoutGroup
    {
        [SerializeField] private GridLayoutGroup.Axis _direction;

        public GridLayoutGroup.Axis Direction
        {
            get { return _direction; }
            // SetProperty marks the layout for rebuild only when the value actually changes.
            set { SetProperty(ref _direction, value); }
        }

        [SerializeField] private Vector2 _spacing;
        [SerializeField] private float _ratio = 1;
        /// <summary>
        /// The number of cells on the axis that is not Direction; ItemsAlongAxis divides by it in
        /// integer arithmetic, so it must be at least 1.
        /// </summary>
        [SerializeField] private int _lines = 1;
        [SerializeField] private FlexGridFitter _fitter;
        [SerializeField] private GridLayoutGroup.Axis _startAxis;
        public float Ratio
        {
            get { return _ratio; }
            set { SetProperty(ref _ratio, value); }
        }

        public Vector2 Spacing
        {
            get { return _spacing; }
            set { SetProperty(ref _spacing, value); }
        }

        public int Lines
        {
            get { return _lines; }
            set { SetProperty(ref _lines, value); }
        }

        public FlexGridFitter Fitter
        {
            get { return _fitter; }
            set { SetProperty(ref _fitter, value); }
        }

        public GridLayoutGroup.Axis StartAxis
        {
            get { return _startAxis; }
            set { SetProperty(ref _startAxis, value); }
        }


        public override void CalculateLayoutInputHorizontal()
        {
            // The base call collects rectChildren, which every count here depends on; the vertical
            // pass reuses that list without collecting it again.
            base.CalculateLayoutInputHorizontal();
            SetLayoutSize(0);
        }

        public override void CalculateLayoutInputVertical()
        {
            SetLayoutSize(1);
        }

        public override void SetLayoutHorizontal()
        {
            SetChildLayout(0);
        }

        public override void SetLayoutVertical()
        {
            SetChildLayout(1);
        }


        /// <summary>
        /// Each cell gets an equal share of the padded rect after spacing: width 300 with no
        /// padding, spacing 10 and 3 cells gives (300 - 20)/3 = 93.33. With useRatio, the side that
        /// is too large is shrunk until width/height equals Ratio, so 93.33x50 at Ratio 1 becomes
        /// 50x50.
        /// </summary>
        private Vector2 ItemSize(bool useRatio)
        {
            var mySize = GetComponent<RectTransform>().rect.size;
            mySize.x -= padding.horizontal;
            mySize.y -= padding.vertical;
            for (var i = 0; i != 2; ++i)
            {
                var itemsAlongAxis = ItemsAlongAxis(i);
                mySize[i] = (mySize[i] - (itemsAlongAxis - 1) * _spacing[i]) / itemsAlongAxis;
            }

            if (useRatio && _ratio > Mathf.Epsilon)
            {
                var size = mySize.y * _ratio;
                if (size > mySize.x)
                {
                    mySize.y = mySize.x/_ratio;
                }
                else
                {
                    mySize.x = size;
                }
            }
            return mySize;
        }

        private int MainAxis()
        {
            return Direction == GridLayoutGroup.Axis.Vertical ? 1 : 0;
        }

        /// <summary>
        /// Reports only the padding unless Fitter says this axis is driven by the other. Then the
        /// other axis's cell size, converted through Ratio, times the cell count plus spacing is
        /// added. Example: HeightControlsWidth with cell height 50, Ratio 2, 3 columns and spacing
        /// 10 gives 3*100 + 20 = 320 plus the horizontal padding.
        /// </summary>
        private void SetLayoutSize(int axis)
        {
            var size = AxisPadding(axis);
            if (_fitter == (axis == 0 ? FlexGridFitter.HeightControlsWidth : FlexGridFitter.WidthControlsHeight))
            {
                var itemSize = ItemSize(false)[1 - axis];
                if (_ratio > Mathf.Epsilon)
                {
                    itemSize *= (axis == 0 ? _ratio : 1f / _ratio);
                }
                var itemsAlongAxis = ItemsAlongAxis(axis);
                size += itemsAlongAxis * itemSize + _spacing[axis] * (itemsAlongAxis - 1);
            }

            SetLayoutInputForAxis(size, size, 0, axis);
        }

        private float AxisPadding(int axis)
        {
            return axis == 0 ? padding.horizontal : padding.vertical;
        }

        private int ItemsAlongAxis(int axis)
        {
            // The main axis holds ceil(children / Lines) cells, so 7 children on 3 lines gives 3;
            // the cross axis always holds Lines.
            return axis == MainAxis() ? (rectChildren.Count + _lines - 1)/_lines : _lines;
        }

        /// <summary>
        /// Uses the ratio-adjusted cell size and shifts the whole block by alignment: GetAnchor
        /// returns 0, 1 or 2 for start, centre or end, so half of the free space times that value
        /// is added to the leading padding.
        /// </summary>
        private void SetChildLayout(int axis)
        {
            var itemSize = ItemSize(true)[axis];
            float size = axis == 0 ? padding.left : padding.top;
            var itemsAlongAxis = ItemsAlongAxis(axis);
            var childrenSize = itemsAlongAxis*itemSize + (itemsAlongAxis - 1)*_spacing[axis];
            var containerSize = GetComponent<RectTransform>().rect.size[axis] - AxisPadding(axis);
            var anchor = GetAnchor(childAlignment, axis);
            size += (containerSize - childrenSize)*anchor * 0.5f;

            var step = itemSize + _spacing[axis];
            var layoutAxis = _startAxis == GridLayoutGroup.Axis.Horizontal ? 0 : 1;
            var layoutAxisCount = ItemsAlongAxis(layoutAxis);
            for (var i = 0; i != rectChildren.Count; ++i)
            {
                var r = rectChildren[i];
                // With StartAxis horizontal and 3 columns, child i goes to column i % 3 and row i
                // / 3, so child 4 lands at column 1, row 1.
                var pos = layoutAxis == axis ? i % layoutAxisCount : i / layoutAxisCount;
                SetChildAlongAxis(r, axis, size + pos * step, itemSize);
            }
        }

        /// <summary>
        /// TextAnchor values run row by row from UpperLeft (0) to LowerRight (8), so %3 gives the
        /// column and /3 the row.
        /// </summary>
        private static int GetAnchor(TextAnchor textAnchor, int axis)
        {
            var textAnchorI = (int) textAnchor;
            return axis == 0 ? textAnchorI%3 : textAnchorI/3;
        }
    }
}
