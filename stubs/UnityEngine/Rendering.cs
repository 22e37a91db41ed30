// Stand-in for Unity's rendering types (Camera, Renderer, Mesh, Material, Shader, Texture, Light ...):
// they hold the values that are set and draw nothing. Camera projections are computed for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, DefaultHDR = 9, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width; this.height = height; this.format = format;
        }
        /// <summary>
        /// Empty in this stub, so the texture's pixels never change; Unity copies them from the
        /// active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        /// <summary>
        /// Always an empty array here, where Unity returns the texture encoded as PNG.
        /// </summary>
        public byte[] EncodeToPNG() => new byte[0];
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public bool generateMips { get; set; } = true;
        public int antiAliasing { get; set; } = 1;
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
        /// <summary>
        /// Reports true even before Create is called, unlike Unity, which returns false until the
        /// texture exists on the GPU.
        /// </summary>
        public bool IsCreated() => true;
        public bool Create() => true;
        public void Release() { }
        public void DiscardContents() { }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default,
            RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default, int antiAliasing = 1)
            => new RenderTexture(width, height, depthBuffer, format) { antiAliasing = antiAliasing };
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly HashSet<string> globalKeywords = new HashSet<string>();
        internal static readonly Dictionary<int, object> globals = new Dictionary<int, object>();
        public bool isSupported => true;
        /// <summary>
        /// Always hands back a new Shader, one per call and never null, whereas Unity returns null
        /// for a shader name it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name)
        {
            // IDs are numbered 1, 2, 3 and so on in the order names are first asked for, so they
            // differ from Unity's and change when the call order changes.
            if (!ids.TryGetValue(name, out var id)) ids[name] = id = ids.Count + 1;
            return id;
        }
        public static void EnableKeyword(string keyword) => globalKeywords.Add(keyword);
        public static void DisableKeyword(string keyword) => globalKeywords.Remove(keyword);
        public static void SetGlobalFloat(string name, float value) => globals[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int id, float value) => globals[id] = value;
        public static void SetGlobalColor(string name, Color value) => globals[PropertyToID(name)] = value;
        public static void SetGlobalColor(int id, Color value) => globals[id] = value;
        public static void SetGlobalVector(string name, Vector4 value) => globals[PropertyToID(name)] = value;
        public static void SetGlobalVector(int id, Vector4 value) => globals[id] = value;
        public static void SetGlobalTexture(string name, Texture value) => globals[PropertyToID(name)] = value;
        public static void SetGlobalTexture(int id, Texture value) => globals[id] = value;
    }

    public sealed class ShaderVariantCollection : Object
    {
        public bool isWarmedUp { get; private set; }
        public void WarmUp() { isWarmedUp = true; }
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> props = new Dictionary<int, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            props = new Dictionary<int, object>(source.props); keywords = new HashSet<string>(source.keywords);
        }
        /// <summary>
        /// The shader source text is ignored here; the material gets a blank shader instead of one
        /// compiled from it.
        /// </summary>
        public Material(string contents) { shader = new Shader(); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => Get<Texture>(Shader.PropertyToID("_MainTex"), null); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get => Get(Shader.PropertyToID("_MainTex_ST_offset"), Vector2.zero); set => SetTextureOffset("_MainTex", value); }
        public string[] shaderKeywords { get => keywords.ToArray(); set { keywords.Clear(); keywords.UnionWith(value); } }

        T Get<T>(int id, T def) => props.TryGetValue(id, out var v) && v is T t ? t : def;
        public void SetFloat(string name, float value) => props[Shader.PropertyToID(name)] = value;
        public void SetFloat(int id, float value) => props[id] = value;
        public float GetFloat(string name) => Get(Shader.PropertyToID(name), 0f);
        public float GetFloat(int id) => Get(id, 0f);
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int id, int value) => SetFloat(id, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public void SetColor(string name, Color value) => props[Shader.PropertyToID(name)] = value;
        public void SetColor(int id, Color value) => props[id] = value;
        public Color GetColor(string name) => Get(Shader.PropertyToID(name), Color.white);
        public Color GetColor(int id) => Get(id, Color.white);
        public void SetVector(string name, Vector4 value) => props[Shader.PropertyToID(name)] = value;
        public void SetVector(int id, Vector4 value) => props[id] = value;
        public void SetTexture(string name, Texture value) => props[Shader.PropertyToID(name)] = value;
        public void SetTexture(int id, Texture value) => props[id] = value;
        public void SetTextureOffset(string name, Vector2 value) => props[Shader.PropertyToID(name + "_ST_offset")] = value;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public void CopyPropertiesFromMaterial(Material m) { foreach (var kv in m.props) props[kv.Key] = kv.Value; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        readonly List<MeshTopology> m_Topology = new List<MeshTopology> { MeshTopology.Triangles };
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0], m_Uv3 = new Vector2[0], m_Uv4 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        readonly List<int[]> m_Triangles = new List<int[]> { new int[0] };
        public Bounds bounds { get; set; }
        public int vertexCount => m_Vertices.Length;
        public int subMeshCount { get => m_Triangles.Count; set { while (m_Triangles.Count < value) m_Triangles.Add(new int[0]); while (m_Triangles.Count > Math.Max(1, value)) m_Triangles.RemoveAt(m_Triangles.Count - 1); } }
        public bool isReadable => true;

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set => m_Vertices = (Vector3[])value.Clone(); }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])value.Clone(); }
        public Vector4[] tangents { get => (Vector4[])m_Tangents.Clone(); set => m_Tangents = (Vector4[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_Uv.Clone(); set => m_Uv = (Vector2[])value.Clone(); }
        public Vector2[] uv2 { get => (Vector2[])m_Uv2.Clone(); set => m_Uv2 = (Vector2[])value.Clone(); }
        public Vector2[] uv3 { get => (Vector2[])m_Uv3.Clone(); set => m_Uv3 = (Vector2[])value.Clone(); }
        public Vector2[] uv4 { get => (Vector2[])m_Uv4.Clone(); set => m_Uv4 = (Vector2[])value.Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])value.Clone(); }
        public Color32[] colors32 { get => m_Colors.Select(c => (Color32)c).ToArray(); set => m_Colors = value.Select(c => (Color)c).ToArray(); }
        public int[] triangles { get => (int[])m_Triangles[0].Clone(); set { m_Triangles.Clear(); m_Triangles.Add((int[])value.Clone()); } }

        public void SetColors(List<Color> v) => m_Colors = v.ToArray();
        public void SetColors(List<Color32> v) => m_Colors = v.Select(c => (Color)c).ToArray();
        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            subMeshCount = Math.Max(subMeshCount, submesh + 1);
            m_Triangles[submesh] = (int[])indices.Clone();
            while (m_Topology.Count <= submesh) m_Topology.Add(MeshTopology.Triangles);
            m_Topology[submesh] = topology;
        }
        public MeshTopology GetTopology(int submesh) => submesh < m_Topology.Count ? m_Topology[submesh] : MeshTopology.Triangles;
        public void ClearBlendShapes() { }
        public void CombineMeshes(CombineInstance[] combine) => CombineMeshes(combine, true, true);
        /// <summary>
        /// Only submesh 0 of each source is read and only positions, normals and uv are combined,
        /// so tangents, colours and uv2 to uv4 end up empty, where Unity merges those channels too.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices = true)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uvs = new List<Vector2>(); var subs = new List<int[]>();
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                int offset = v.Count;
                var m = useMatrices ? ci.transform : Matrix4x4.identity;
                v.AddRange(ci.mesh.m_Vertices.Select(m.MultiplyPoint3x4));
                n.AddRange(ci.mesh.m_Normals.Select(x => m.MultiplyVector(x).normalized));
                uvs.AddRange(ci.mesh.m_Uv);
                subs.Add(ci.mesh.m_Triangles[0].Select(i => i + offset).ToArray());
            }
            Clear();
            m_Vertices = v.ToArray();
            if (n.Count == v.Count) m_Normals = n.ToArray();
            if (uvs.Count == v.Count) m_Uv = uvs.ToArray();
            m_Triangles.Clear();
            if (mergeSubMeshes) m_Triangles.Add(subs.SelectMany(t => t).ToArray()); else m_Triangles.AddRange(subs);
            if (m_Triangles.Count == 0) m_Triangles.Add(new int[0]);
            RecalculateBounds();
        }
        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_Tangents = new Vector4[0]; m_Colors = new Color[0];
            m_Uv = m_Uv2 = m_Uv3 = m_Uv4 = new Vector2[0];
            m_Triangles.Clear(); m_Triangles.Add(new int[0]);
        }
        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
        /// <summary>
        /// Does nothing, so isReadable stays true even when markNoLongerReadable is set, unlike
        /// Unity.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void Optimize() { }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool instanced;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Only checks enabled and active state; Unity's isVisible means some camera currently sees
        /// the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public bool receiveShadows { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Material sharedMaterial { get => m_Materials.Length > 0 ? m_Materials[0] : null; set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; instanced = true; }
        }
        public Material[] materials { get { Instance(); return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); instanced = true; } }
        void Instance()
        {
            if (instanced) return;
            instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                var mesh = mf != null ? mf.sharedMesh : null;
                if (mesh == null) return base.bounds;
                var lb = mesh.bounds; var b = new Bounds(transform.TransformPoint(lb.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(lb.center + Vector3.Scale(lb.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool instanced;
        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; instanced = false; } }
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) { m_Mesh = new Mesh(); instanced = true; }
                else if (!instanced) { m_Mesh = (Mesh)Object.Instantiate(m_Mesh); instanced = true; }
                return m_Mesh;
            }
            set { m_Mesh = value; instanced = true; }
        }
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        public static Camera main
        {
            get
            {
                foreach (var c in all) if (c != null && c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public static Camera current { get; private set; }
        public static void SetupCurrent(Camera cur) => current = cur;

        public Camera() { all.Add(this); }

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>
        /// The setter is ignored here; in Unity assigning pixelRect changes rect.
        /// </summary>
        public Rect pixelRect { get => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); set { } }
        public int pixelWidth => (int)pixelRect.width;
        public int pixelHeight => (int)pixelRect.height;
        /// <summary>
        /// Setting aspect has no effect here, while Unity keeps an assigned aspect until
        /// ResetAspect.
        /// </summary>
        public float aspect { get => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; set { } }
        public Matrix4x4 worldToCameraMatrix => Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix;
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
                float h = orthographicSize, w = h * aspect;
                return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
            }
            // An assigned matrix is dropped, unlike Unity, which then uses it instead of computing
            // one from the camera settings.
            set { }
        }
        /// <summary>
        /// Draws nothing, so targetTexture is left untouched.
        /// </summary>
        public void Render() { }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var v = projectionMatrix * (Vector4)worldToCameraMatrix.MultiplyPoint3x4(p);
            var c = worldToCameraMatrix.MultiplyPoint3x4(p);
            float w = v.w == 0f ? 1f : v.w;
            return new Vector3((v.x / w + 1f) * 0.5f, (v.y / w + 1f) * 0.5f, -c.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p); var r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var inv = (projectionMatrix * worldToCameraMatrix).inverse;
            // point at the requested distance in front of the camera
            float n = v.z;
            var near = inv.MultiplyPoint(new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, -1f));
            var far = inv.MultiplyPoint(new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, 1f));
            var dir = (far - near).normalized;
            float cos = Vector3.Dot(dir, transform.forward);
            if (orthographic) return near + transform.forward * (n - nearClipPlane);
            return transform.position + dir * (cos == 0f ? n : n / cos);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3(r.width == 0 ? 0 : (s.x - r.x) / r.width, r.height == 0 ? 0 : (s.y - r.y) / r.height, s.z); }
        public Ray ViewportPointToRay(Vector3 v)
        {
            var a = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            var b = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane + 1f));
            return new Ray(a, b - a);
        }
        public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
    }


    /// <summary>
    /// Has no members here: intensity, colour, range and the other Unity Light settings do not
    /// exist.
    /// </summary>
    public sealed class Light : Behaviour
    {
    }

    public static class Graphics
    {
        /// <summary>
        /// All Blit overloads are empty, so the destination keeps its contents.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Empty: the meshes under the root are not merged as Unity does.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot) { }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
    }
}
