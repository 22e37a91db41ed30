/*
 * Renders one 3D model at a time into a RenderTexture shown by a RawImage, using a single camera
 * instance created by Init. SetModel sizes the texture from the image, replaces the previous model
 * and fits the new one to the camera view; Update recreates the texture when it is no longer
 * created. Init must run before SetModel, which uses the shared root and camera.
 */
using Unity.Utils;
using UnityEngine;
using UnityEngine.UI;
using Utils = Unity.Utils.Utils;

namespace Unity.GameEngine
{
    public static class UiModelRendererSimple
    {
        private static GameObject _root;
        private static Camera _camera;
        private static GameObject _model;
        private static RenderTexture _rt;
        static readonly Quaternion DefRotation = Quaternion.Euler(-20, 45, -20);

        public static bool Enabled
        {
            get { return _root != null && _root.activeSelf; }
            set
            {
                // Before Init, the getter reports false and the setter changes nothing on the
                // object; turning off also discards the texture's contents.
                if (_root != null && _root.activeSelf != value)
                    _root.SetActive(value);
                if (!value && _rt != null)
                    _rt.DiscardContents();
            }
        }

        public static void Init(GameObject prefab)
        {
            _root = Object.Instantiate(prefab);
            _root.name = "UiModelRendererSimple";
            _camera = _root.GetComponent<Camera>();
            var pos = _root.transform.position;
            pos *= 2;
            _root.transform.position = pos;
            Enabled = false;
        }

        public static void SetModel(RawImage image, GameObject model, float canvasScale)
        {
            if (model == null)
            {
                Enabled = false;
                return;
            }
            Enabled = true;
            var size = image.rectTransform.GetSize();
            // Pixel size is the rect size times canvasScale, rounded, raised to a power of two and
            // clamped to 64..1024. For example, 150 at scale 1.5 gives 225 and then 256, while 900
            // at 1.5 gives 1350, then 2048, clamped to 1024.
            int textureWidth = Mathf.Max(64, Mathf.Min(1024, Mathf.NextPowerOfTwo(Mathf.RoundToInt(size.x * canvasScale))));
            int textureHeight = Mathf.Max(64, Mathf.Min(1024, Mathf.NextPowerOfTwo(Mathf.RoundToInt(size.y * canvasScale))));
            image.texture = CreateTexture(textureWidth, textureHeight);

            if (_model != null)
                Object.Destroy(_model);
            _model = model;
            _model.transform.SetParent(_root.transform, false);
            Unity.Utils.Utils.SetLayer(_model, UiLayerManager.UiLayer);
            SetModelPosition();
        }

        public static void Update()
        {
            if (_root == null || !_root.activeInHierarchy || _rt == null)
                return;

            if (!_rt.IsCreated())
            {
                // disable RT
                _camera.targetTexture = null;
                
                // recreate RT, throw out old content
                _rt.Create();

                // reenable RT
                _camera.targetTexture = _rt;
            }
        }

        static RenderTexture CreateTexture(int textureWidth, int textureHeight)
        {
            // Reuses the texture when its size matches and it is still created; otherwise the
            // camera is pointed at a new 32-bit-depth ARGB32 texture with 8x anti-aliasing before
            // the old one is released.
            if (_rt != null && _rt.IsCreated() && _rt.width == textureWidth && _rt.height == textureHeight)
                return _rt;

            var prevRt = _rt;
            _rt = new RenderTexture(textureWidth, textureHeight, 32, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
            _rt.antiAliasing = 8;
            _camera.targetTexture = _rt;
            if (prevRt != null)
                prevRt.Release();
            return _rt;
        }

        static void SetModelPosition()
        {
            if (_model == null)
                return;

            var t = _model.transform;

            // Bounds are measured with an identity local transform, so the scale and rotation
            // below start from the model's own size.
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            var bounds = Unity.Utils.Utils.CalcBounds(_model);

            // Set default rotation
            t.localRotation = DefRotation;

            var verts = bounds.extents;
            var boundsCenter = bounds.center - t.position;

            // The pair p1,p2 differs in x and z and the pair p3,p4 in y and z, so after rotation
            // their transformed differences give the box's spread across screen x and screen y.
            Vector3 p1 = new Vector3(verts.x, -verts.y, verts.z) + boundsCenter;
            Vector3 p2 = new Vector3(-verts.x, -verts.y, -verts.z) + boundsCenter;
            Vector3 p3 = new Vector3(-verts.x, verts.y, verts.z) + boundsCenter;
            Vector3 p4 = new Vector3(verts.x, -verts.y, -verts.z) + boundsCenter;

            var cameraMiddle = Mathf.Lerp(_camera.nearClipPlane, _camera.farClipPlane, 0.5f);

            Vector3 cameraBottomLeft = _camera.ViewportToWorldPoint(new Vector3(0, 0, cameraMiddle));
            Vector3 cameraTopRight = _camera.ViewportToWorldPoint(new Vector3(1, 1, cameraMiddle));
            Vector3 cameraMiddlePoint = _camera.ViewportToWorldPoint(new Vector3(.5f, .5f, cameraMiddle));

            var diffModelX = t.TransformPoint(p1).x - t.TransformPoint(p2).x;
            var diffCameraX = cameraTopRight.x - cameraBottomLeft.x;

            var diffModelY = t.TransformPoint(p3).y - t.TransformPoint(p4).y;
            var diffCameraY = cameraTopRight.y - cameraBottomLeft.y;

            var xScale = diffCameraX / diffModelX;
            var yScale = diffCameraY / diffModelY;
            // The smaller ratio fits both axes: a 4 by 3 view and a 2 by 1 model give 2 and 3, so
            // scale 2. A zero model span makes its ratio infinite, leaving the other ratio.
            float scale = Mathf.Min(xScale, yScale);
            t.localScale = new Vector3(scale, scale, scale);

            var worldPoint = t.TransformPoint(new Vector3(Mathf.Lerp(p2.x, p1.x, .5f), Mathf.Lerp(p4.y, p3.y, .5f),
                Mathf.Lerp(p4.z, p3.z, .5f)));
            // Moves the model by the gap between its scaled box centre and the view centre at
            // mid-depth.
            t.localPosition = cameraMiddlePoint - worldPoint;
        }
    }
}
