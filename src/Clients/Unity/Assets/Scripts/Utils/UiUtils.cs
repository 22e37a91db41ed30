using UnityEngine;

namespace Unity.Utils
{
    /// <summary>Helpers for showing 3D models inside UI rectangles.</summary>
    public static class UiUtils
    {
        /// <summary>Unity's built-in "UI" layer.</summary>
        public const int Layer = 5;

        /// <summary>Puts the model at its origin, unrotated and unscaled, and returns the bounds of its renderers relative to it.</summary>
        public static Bounds PrepareForInscription(GameObject model)
        {
            var t = model.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            var bounds = Utils.CalcBounds(model);
            bounds.center -= t.position;
            return bounds;
        }

        /// <summary>Scales the model so that its bounds fit its parent's rectangle and centres it there.</summary>
        public static void InscribeInParent(GameObject model, Bounds bounds)
        {
            var parent = model.transform.parent as RectTransform;
            if (parent == null)
                return;
            var size = parent.rect.size;
            var extent = Mathf.Max(bounds.size.x, bounds.size.y, bounds.size.z);
            var scale = extent > 0 ? Mathf.Min(size.x, size.y) / extent : 1f;
            model.transform.localScale = new Vector3(scale, scale, scale);
            model.transform.localPosition = -bounds.center * scale;
        }
    }
}
