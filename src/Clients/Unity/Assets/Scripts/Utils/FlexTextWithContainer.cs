/*
 * Keeps a TextMeshPro label's RectTransform as wide as the text's preferred width, and widens or
 * narrows an optional Container by the same amount. Update applies a change only when the
 * preferred width has moved more than half a unit from the last applied value.
 */
using System;
using TMPro;
using UnityEngine;

namespace Unity.Utils
{

    public class FlexTextWithContainer : MonoBehaviour
    {
        public TextMeshProUGUI Text;
        public RectTransform Container;

        private float _lastTextWidth;

        public void Awake()
        {
            if (Text == null) Text = GetComponent<TextMeshProUGUI>();
            // Falls back to a TextMeshProUGUI on the same object and stops at once when there is
            // none.
            if (Text == null) throw new ArgumentNullException("Text");
        }

        public void Update()
        {
            var textWidth = Text.preferredWidth;
            if (Math.Abs(_lastTextWidth - textWidth) > 0.5f)
            {
                _lastTextWidth = textWidth;
                var rectTransform = (RectTransform) Text.transform;
                var widthDelta = textWidth - rectTransform.GetWidth();
                rectTransform.SetWidth(textWidth);
                if (Container != null)
                {
                    Container.SetWidth(Container.GetWidth() + widthDelta);
                }
            }
        }
    }
}
