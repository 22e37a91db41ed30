using UnityEngine;

namespace Unity.Utils
{
    /// <summary>Helpers for game objects and UI rectangles.</summary>
    public static class Utils
    {
        /// <summary>Puts the object and all its children on the layer.</summary>
        public static void SetLayer(this GameObject obj, int layer)
        {
            obj.layer = layer;
            foreach (Transform child in obj.transform)
                SetLayer(child.gameObject, layer);
        }

        /// <summary>The world bounds of all renderers of the object and its children (a point at its position if it has none).</summary>
        public static Bounds CalcBounds(GameObject obj)
        {
            var renderers = obj.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
                return new Bounds(obj.transform.position, Vector3.zero);
            var bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; ++i)
                bounds.Encapsulate(renderers[i].bounds);
            return bounds;
        }

        /// <summary>The size of the rectangle.</summary>
        public static Vector2 GetSize(this RectTransform rectTransform)
        {
            return rectTransform.rect.size;
        }
    }
}
