/*
 * Horizontal LayoutGroup that gives every child the same cell: the inner height tall and that
 * height times aspect wide. With adjustHorizontal on, cells shrink when such a row would be wider
 * than the rect. The cell width then becomes the rect's width shared among the children, the
 * height follows through aspect, and the reported vertical size drops to match.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Unity.Utils
{
    public class HorizontalLayoutWithAspect : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_AdjustHorizontal;
        [SerializeField] protected float m_Aspect = 1.0f;

        public float spacing
        {
            get { return m_Spacing; }
            set { SetProperty(ref m_Spacing, value); }
        }

        public float aspect { get { return m_Aspect; } set { SetProperty(ref m_Aspect, value); } }
        public bool adjustHorizontal { get { return m_AdjustHorizontal; } set { SetProperty(ref m_AdjustHorizontal, value); } }


        /// <summary>
        /// Row width at full height: height 50, no padding, aspect 2, spacing 5 and 3 children
        /// gives (100 + 5)*3 - 5 = 310; with no children it is just the horizontal padding.
        /// </summary>
        private float FullHorizontal
        {
            get
            {
                var vertical = rectTransform.rect.size[1];
                var h = ((vertical - padding.vertical)*aspect + spacing)*rectChildren.Count + padding.horizontal;
                if (rectChildren.Count > 0) h -= spacing;
                return h;
            }
        }

        /// <summary>
        /// Cell width when the rect's width is shared: width 200, no padding, spacing 5 and 3
        /// children gives 205/3 - 5 = 63.33; Math.Max keeps an empty group from dividing by zero.
        /// </summary>
        private float HorFromHor
        {
            get { return (rectTransform.rect.size[0] - padding.horizontal + spacing)/Math.Max(1, rectChildren.Count) - spacing; }
        }

        private float VertFromHor
        {
            get { return HorFromHor/aspect + padding.vertical; }
        }

        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            var h = FullHorizontal;
            // Caps the reported width at the current rect width.
            if (m_AdjustHorizontal)
            {
                var horizontal = rectTransform.rect.size[0];
                if (h > horizontal)
                {
                    h = horizontal;
                }
            }
            SetLayoutInputForAxis(h, h, h, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            var v = rectTransform.rect.size[1];
            if (m_AdjustHorizontal)
            {
                var h = FullHorizontal;
                // Height drops only when the full-height row would overflow; it then becomes the
                // shared cell height plus padding, 63.33/2 = 31.67 with the numbers above.
                if (h > rectTransform.rect.size[0])
                {
                    v = VertFromHor;
                }
            }
            SetLayoutInputForAxis(v, v, v, 1);
        }

        public override void SetLayoutHorizontal()
        {
            var vertical = rectTransform.rect.size[1];
            // Starts at the left padding, or further right when alignment leaves free space for
            // the content.
            var x = Mathf.Max(padding.left, GetStartOffset(0, GetTotalPreferredSize(0) - padding.horizontal));
            var w = (vertical - padding.vertical)*aspect;
            if (m_AdjustHorizontal)
            {
                // Takes the narrower of the full-height width and the shared width, so the row
                // fits the rect's width.
                w = Math.Min(w, HorFromHor);
            }
            for (var i = 0; i < rectChildren.Count; i++)
            {
                var rect = rectChildren[i];
                SetChildAlongAxis(rect, 0, x, w);
                x += w + spacing;
            }
        }

        public override void SetLayoutVertical()
        {
            var size = rectTransform.rect.size[1];

            var innerSize = size - padding.vertical;
            if (m_AdjustHorizontal)
            {
                // Height follows the chosen width whenever the shared width is the narrower one,
                // so each cell keeps its aspect.
                innerSize = Math.Min(innerSize, HorFromHor/aspect);
            }
            // All children share one vertical offset, taken from childAlignment within the
            // available height.
            var y = GetStartOffset(1, innerSize);
            for (var i = 0; i < rectChildren.Count; i++)
            {
                var rect = rectChildren[i];
                SetChildAlongAxis(rect, 1, y, innerSize);
            }
        }
    }
}
