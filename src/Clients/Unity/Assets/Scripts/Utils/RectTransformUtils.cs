using UnityEngine;

namespace Unity.Utils
{
    /// <summary>Width of a UI rectangle (FlexTextWithContainer fits a text's box and its container to the text).</summary>
    public static class RectTransformUtils
    {
        public static float GetWidth(this RectTransform rectTransform)
        {
            return rectTransform.rect.width;
        }

        /// <summary>Makes the rectangle as wide as given, keeping its anchors.</summary>
        public static void SetWidth(this RectTransform rectTransform, float width)
        {
            var size = rectTransform.sizeDelta;
            size.x += width - rectTransform.rect.width;
            rectTransform.sizeDelta = size;
        }
    }
}
