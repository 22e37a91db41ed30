/*
 * Fills and places a tooltip: texts go into whichever labels are assigned, and the tooltip is
 * reparented under the given panel or widget at a local offset.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    internal class TooltipController : MonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshPro _titleLabel;
        [SerializeField] private TMPro.TextMeshPro _label;
        [SerializeField] private UISprite _bottomPointer;
        
        private void SetTooltip(Transform parent, Vector2 absOffset, string title, string text)
        {
            if (_titleLabel) _titleLabel.text = title;
            if (_label) _label.text = text;
            if (parent)
            {
                // Reparenting before setting localPosition makes the offset relative to the new
                // parent. With no parent, the tooltip stays where it is.
                transform.parent = parent;
                transform.localPosition = new Vector3(absOffset.x, absOffset.y, 0);
            }
        }

        public void SetTooltip(UIPanel panel, Vector2 absOffset, string title, string text)
        {
            SetTooltip(panel.transform, absOffset, title, text);
        }

        public void SetBottomPointerXOffset(float offset)
        {
            if (_bottomPointer)
                _bottomPointer.transform.localPosition = new Vector3(offset, _bottomPointer.transform.localPosition.y);
        }

        public void SetTooltip(UIWidget widget, Vector2 absOffset, string text)
        {
            // The widget form has no title and passes null to the title label.
            SetTooltip(widget.transform, absOffset, null, text);
        }
    }
}
