// Stand-in for Unity's built-in UI (UnityEngine.UI, UnityEngine.EventSystems, Canvas): graphics hold their values,
// layout groups place their children for real after LateUpdate; nothing is drawn, so no pointer is ever over a UI object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        // Called (as Unity does) when the size or anchors of this object's RectTransform change.
        protected virtual void OnRectTransformDimensionsChange() { }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        protected virtual void OnEnable() { if (current == null) current = this; }
        protected virtual void OnDisable() { if (current == this) current = null; }
        public bool IsPointerOverGameObject() => false;
        public bool IsPointerOverGameObject(int pointerId) => false;
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) { raycastResults.Clear(); }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        /// <summary>
        /// Counts half the font size for each character, whatever the characters are: "Hello" at
        /// the default size 14 gives 5 × 14 × 0.5 = 35. Unity measures the font's glyphs instead.
        /// </summary>
        public float preferredWidth => text.Length * fontSize * 0.5f;
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    public class InputField : UIBehaviour
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public static class LayoutUtility
    {
        public static float GetPreferredWidth(RectTransform rect)
        {
            var g = rect.GetComponent<LayoutGroup>();
            if (g != null) return g.GetTotalPreferredSize(0);
            var t = rect.GetComponent<Text>();
            return t != null ? t.preferredWidth : 0f;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        readonly Vector2[] totals = new Vector2[3];
        readonly List<RectTransform> m_RectChildren = new List<RectTransform>();

        public RectOffset padding { get => m_Padding; set => SetProperty(ref m_Padding, value); }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => SetProperty(ref m_ChildAlignment, value); }
        protected RectTransform rectTransform => transform as RectTransform;
        protected List<RectTransform> rectChildren => m_RectChildren;

        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            foreach (Transform c in transform)
                if (c is RectTransform r && c.gameObject.activeInHierarchy) m_RectChildren.Add(r);
        }
        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected internal float GetTotalPreferredSize(int axis) => totals[1][axis];

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            totals[0][axis] = totalMin; totals[1][axis] = totalPreferred; totals[2][axis] = totalFlexible;
        }

        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float required = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float surplus = rectTransform.rect.size[axis] - required;
            float alignment = axis == 0 ? ((int)childAlignment % 3) * 0.5f : ((int)childAlignment / 3) * 0.5f;
            return (axis == 0 ? padding.left : padding.top) + surplus * alignment;
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null) return;
            rect.anchorMin = new Vector2(0f, 1f); rect.anchorMax = new Vector2(0f, 1f);
            var sd = rect.sizeDelta; sd[axis] = size; rect.sizeDelta = sd;
            var ap = rect.anchoredPosition;
            ap[axis] = axis == 0 ? pos + size * rect.pivot[axis] : -pos - size * (1f - rect.pivot[axis]);
            rect.anchoredPosition = ap;
        }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if (currentValue == null && newValue == null || currentValue != null && currentValue.Equals(newValue)) return;
            currentValue = newValue;
        }

        // The layout pass the player loop runs after LateUpdate (Unity rebuilds layouts before rendering).
        internal static void RunAll()
        {
            // Every enabled group is rebuilt each frame in World.behaviours order, horizontal then
            // vertical, whether or not anything changed. Unity rebuilds only layouts marked dirty,
            // and the SetProperty setters here mark nothing.
            foreach (var g in World.behaviours.OfType<LayoutGroup>().ToArray())
            {
                if (!g.enabledState || g.destroyed) continue;
                try
                {
                    g.CalculateLayoutInputHorizontal(); g.SetLayoutHorizontal();
                    g.CalculateLayoutInputVertical(); g.SetLayoutVertical();
                }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Axis { Horizontal, Vertical }
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected Vector2 m_Spacing = Vector2.zero;
        public Vector2 cellSize { get => m_CellSize; set => SetProperty(ref m_CellSize, value); }
        public Vector2 spacing { get => m_Spacing; set => SetProperty(ref m_Spacing, value); }

        int PerRow
        {
            get
            {
                float avail = rectTransform.rect.size.x - padding.horizontal;
                return Mathf.Max(1, Mathf.FloorToInt((avail + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
            }
        }
        /// <summary>
        /// Minimum and preferred width both count the columns that fit the current width, capped by
        /// the child count. For example, 5 cells 100 wide with no spacing or padding in a rect 250
        /// wide give 2 columns, a width of 200. Unity's flexible grid prefers ceil(sqrt(5)) = 3
        /// columns (300), with a minimum of one column.
        /// </summary>
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            float w = padding.horizontal + (cellSize.x + spacing.x) * Mathf.Min(rectChildren.Count, PerRow) - spacing.x;
            SetLayoutInputForAxis(w, w, -1, 0);
        }
        public override void CalculateLayoutInputVertical()
        {
            int rows = Mathf.CeilToInt(rectChildren.Count / (float)PerRow);
            float h = padding.vertical + (cellSize.y + spacing.y) * rows - spacing.y;
            SetLayoutInputForAxis(h, h, -1, 1);
        }
        public override void SetLayoutHorizontal() => Place(0);
        public override void SetLayoutVertical() => Place(1);
        /// <summary>
        /// Cells start at the top-left padding corner and fill row by row. Unlike Unity,
        /// childAlignment never shifts the block of cells, and there is no start corner or start
        /// axis to choose.
        /// </summary>
        void Place(int axis)
        {
            int per = PerRow;
            for (int i = 0; i < rectChildren.Count; i++)
            {
                int index = axis == 0 ? i % per : i / per;
                SetChildAlongAxis(rectChildren[i], axis, (axis == 0 ? padding.left : padding.top) + (cellSize[axis] + spacing[axis]) * index, cellSize[axis]);
            }
        }
    }
}
