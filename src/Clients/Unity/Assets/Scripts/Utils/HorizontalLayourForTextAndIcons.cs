/*
 * Horizontal LayoutGroup that lays out one main element among icon children. Each icon's width is
 * the full rect height × aspect × IconsRatio, and its height is the inner height × IconsRatio. The
 * main element takes the width left after padding and one icon plus spacing per other child, or
 * only its preferred width when ExpandMain is off and that is smaller. Each child is then aligned
 * vertically on its own.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Unity.Utils
{
    public class HorizontalLayourForTextAndIcons : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_expandMain;
        [SerializeField] protected GameObject m_mainElement;
        [SerializeField] protected float m_Aspect = 1.0f;
        [SerializeField] protected float m_Ratio = 1.0f;

        public float spacing
        {
            get { return m_Spacing; }
            set { SetProperty(ref m_Spacing, value); }
        }
        public float aspect { get { return m_Aspect; } set { SetProperty(ref m_Aspect, value); } }
        public float IconsRatio { get { return m_Ratio; } set { SetProperty(ref m_Ratio, value); } }
        public bool ExpandMain { get { return m_expandMain; } set { SetProperty(ref m_expandMain, value); } }
        public GameObject MainElement { get { return m_mainElement; } set { SetProperty(ref m_mainElement, value); } }

        /// <summary>
        /// The reported size is the plain sum of the child widths, used as min, preferred and
        /// flexible alike.
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();

            var horizontal = rectTransform.rect.size[0];
            var vertical = rectTransform.rect.size[1];
            var total = 0f;
            for (int i = 0; i < rectChildren.Count; i++)
            {
                RectTransform rect = rectChildren[i];
                if (!rect.gameObject.activeSelf) continue;
                float w;
                if (rect.gameObject != MainElement)
                {
                    w = vertical*aspect;
                    w *= IconsRatio;
                }
                else
                {
                    // Example: width 300, height 40, padding 5+5, aspect 1, IconsRatio 0.5,
                    // spacing 4 and three children gives 300 - 10 - (20 + 4)*2 = 242.
                    var mainW = horizontal - padding.left - padding.right - ((vertical*aspect*IconsRatio) + spacing)*(rectChildren.Count - 1);
                    w = ExpandMain ? mainW : Math.Min(LayoutUtility.GetPreferredWidth(rect), mainW);
                }
                total += w;
            }
            SetLayoutInputForAxis(total, total, total, 0);
        }

        public override void CalculateLayoutInputVertical()
        {
            var vertical = rectTransform.rect.size[1];
            SetLayoutInputForAxis(vertical, vertical, vertical, 1);
        }

        public override void SetLayoutHorizontal()
        {
            var horizontal = rectTransform.rect.size[0];
            var vertical = rectTransform.rect.size[1];
            // Starts at the left padding, or further right when alignment leaves free space for
            // the content; Max keeps overflowing content from starting left of the padding.
            var x = Mathf.Max(padding.left, GetStartOffset(0, GetTotalPreferredSize(0) - padding.horizontal));
            for (var i = 0; i < rectChildren.Count; i++)
            {
                var rect = rectChildren[i];
                if (!rect.gameObject.activeSelf) continue;
                float w;
                if (rect.gameObject != MainElement)
                {
                    w = vertical*aspect;
                    w *= IconsRatio;
                }
                else
                {
                    var mainW = horizontal - padding.left - padding.right - ((vertical*aspect*IconsRatio) + spacing)*(rectChildren.Count - 1);
                    w = ExpandMain ? mainW : Math.Min(LayoutUtility.GetPreferredWidth(rect), mainW);
                }
                SetChildAlongAxis(rect, 0, x, w);
                x += w + spacing;
            }
        }

        /// <summary>
        /// Icons are shorter than the main element, for example 15 against 30 at IconsRatio 0.5, so
        /// GetStartOffset places each one by childAlignment within the inner height.
        /// </summary>
        public override void SetLayoutVertical()
        {
            var size = rectTransform.rect.size[1];
            var innerSize = size - padding.vertical;
            for (var i = 0; i < rectChildren.Count; i++)
            {
                var rect = rectChildren[i];
                if (!rect.gameObject.activeSelf) continue;
                var itemSize = innerSize;
                if (rect.gameObject != MainElement)
                {
                    itemSize *= IconsRatio;
                }
                var y = GetStartOffset(1, itemSize);
                SetChildAlongAxis(rect, 1, y, itemSize);
            }
        }
    }
}
