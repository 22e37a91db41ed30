/*
 * Builds a frame of four textured quads around a RectTransform's rectangle, on the UI layer at
 * depth z, and sizes them to that rectangle. The constructor creates a root stretched over the
 * parent, then one quad per side anchored to the midpoint of its edge, and finally calls Resize
 * with the parent's current size. Resize must be called again whenever the parent's size changes,
 * because nothing here follows it automatically.
 */
using UnityEngine;

namespace Unity.Utils
{
    public class Clipping
    {
        /// <summary>
        /// Thickness of every strip, in the parent's local units; fixed for the object's lifetime.
        /// </summary>
        private readonly float _frameSize;
        private RectTransform _left;
        private RectTransform _right;
        private RectTransform _top;
        private RectTransform _bottom;

        public Clipping(RectTransform parent, Material material, float size, float z)
        {
            _frameSize = size;

            Root = new GameObject("Clipping");
            var rootTransform = Root.AddComponent<RectTransform>();
            rootTransform.SetParent(parent, false);
            rootTransform.localScale = Vector3.one;
            rootTransform.anchorMin = Vector2.zero;
            rootTransform.anchorMax = Vector2.one;
            // This sets the frame's depth relative to the parent; the zero offsets set next make
            // the root cover the parent exactly.
            rootTransform.localPosition = new Vector3(0, 0, z);
            rootTransform.offsetMin = Vector2.zero;
            rootTransform.offsetMax = Vector2.zero;

            // The pivot only affects the RectTransform's rect; the quad mesh stays centred on the
            // transform, which Resize shifts outward by half the frame size.
            _left = CreateClippingSide(rootTransform, material, "Left");
            _left.pivot = new Vector2(1, 0.5f);
            _left.anchorMin = _left.anchorMax = new Vector2(0, 0.5f);

            _right = CreateClippingSide(rootTransform, material, "Right");
            _right.pivot = new Vector2(0, 0.5f);
            _right.anchorMin = _right.anchorMax = new Vector2(1, 0.5f);

            _top = CreateClippingSide(rootTransform, material, "Top");
            _top.pivot = new Vector2(0.5f, 0);
            _top.anchorMin = _top.anchorMax = new Vector2(0.5f, 1);

            _bottom = CreateClippingSide(rootTransform, material, "Bottom");
            _bottom.pivot = new Vector2(0.5f, 1);
            _bottom.anchorMin = _bottom.anchorMax = new Vector2(0.5f, 0);

            Root.SetLayer(UiUtils.Layer);
            Resize(parent.rect.size);
        }

        public GameObject Root { get; private set; }

        private static RectTransform CreateClippingSide(RectTransform rootTransform, Material material, string name)
        {
            // CreatePrimitive yields a unit quad with a MeshCollider. The collider is destroyed so
            // the strips cannot be hit by physics raycasts, and the shared material is assigned so
            // no per-object material copy is made.
            var go = GameObject.CreatePrimitive(PrimitiveType.Quad);
            go.name = name;
            var rt = go.AddComponent<RectTransform>();
            rt.SetParent(rootTransform);
            Object.Destroy(go.GetComponent<MeshCollider>());
            go.GetComponent<Renderer>().sharedMaterial = material;
            return rt;
        }

        /// <summary>
        /// Example: a frame of 10 around a 200x100 rect makes the left and right strips 10x120,
        /// centred 5 units outside their edges, so their extra 10 above and below fills the
        /// corners. The top and bottom strips are 200x10, centred 5 units beyond their edges.
        /// localScale carries the size because a unit quad mesh ignores sizeDelta.
        /// </summary>
        public void Resize(Vector2 rectSize)
        {
            var sideSize = new Vector2(_frameSize, _frameSize*2 + rectSize.y);
            _left.sizeDelta = sideSize;
            _left.localScale = new Vector3(sideSize.x, sideSize.y, 1);
            _left.anchoredPosition3D = new Vector3(-_frameSize/2, 0, 0);
            _right.sizeDelta = sideSize;
            _right.localScale = new Vector3(sideSize.x, sideSize.y, 1);
            _right.anchoredPosition3D = new Vector3(_frameSize/2, 0, 0);
            sideSize = new Vector2(rectSize.x, _frameSize);
            _top.sizeDelta = sideSize;
            _top.localScale = new Vector3(sideSize.x, sideSize.y, 1);
            _top.anchoredPosition3D = new Vector3(0, _frameSize/2, 0);
            _bottom.sizeDelta = sideSize;
            _bottom.localScale = new Vector3(sideSize.x, sideSize.y, 1);
            _bottom.anchoredPosition3D = new Vector3(0, -_frameSize/2, 0);
        }
    }
}
