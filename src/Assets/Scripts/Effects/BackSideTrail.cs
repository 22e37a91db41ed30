/*
 * Builds a world-space ribbon behind the object. The mesh vertices lying at the largest local z
 * are collected once. A separate unparented object gets a mesh of quads that join each pair of
 * those points, running from where the points were when the trail was made to where they are now.
 * Awake collects the points, OnEnable creates the trail object and its mesh, and Update moves only
 * the leading edge each frame, so the quads stretch as the object travels. A TrailShineController
 * on the trail object fades it in with the current color and is notified when this component is
 * disabled or destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityClient.Effects;
using UnityEngine;
using DateTimeUtils = Common.Utils.DateTimeUtils;

namespace UnityClient.Weapons
{
    [RequireComponent(typeof(MeshFilter))]
    class BackSideTrail : MonoBehaviour
    {
        [SerializeField] private Material material;
        [SerializeField] private float lifetime;
        [SerializeField] private float appearingSpeed = 0.5f;

        private GameObject trail;
        /// <summary>
        /// Distinct local-space points, with duplicates removed by a HashSet. The order they come
        /// out in decides which points are joined as neighbours.
        /// </summary>
        private Vector3[] backSideVertices; // all trail vertices on one side of trail object

        private TrailShineController shineController;
        /// <summary>
        /// Green until SetColor is called. CreateTrail bakes this value into vertex colors, so a
        /// later change reaches the trail only through the shine controller.
        /// </summary>
        private Color color = Color.green;

        void Awake()
        {
            var mesh = this.GetMesh(gameObject);
            var maxZ = this.GetMaxZ(mesh.vertices);
            // Exact float comparison: only vertices whose z equals the maximum exactly are kept.
            this.backSideVertices = this.GetPointsOfZPos(mesh.vertices, maxZ);
        }

        void OnEnable()
        {
            // Each enable makes a new trail object, so the ribbon restarts from the current pose.
            this.trail = this.CreateTrail();
            this.UpdateTrailMesh();
        }

        void Update()
        {
            this.UpdateTrailMesh();
        }

        void OnDestroy()
        {
            if (shineController) shineController.OnDestroyParent();
        }

        void OnDisable()
        {
            if (shineController) shineController.OnDestroyParent();
            if (trail) trail.GetComponent<TrailShineController>().OnDestroyParent();
        }

        private GameObject CreateTrail()
        {
            GameObject newTrail = new GameObject("BackTrail");
            // No parent and an identity transform mean the world-space points from GlobalPos
            // render where they are computed, unaffected by this object's later motion.
            newTrail.transform.parent = null;
            newTrail.transform.position = Vector3.zero;
            newTrail.transform.rotation = Quaternion.identity;
            newTrail.transform.localScale = Vector3.one;
            MeshFilter trailMeshFilter = newTrail.AddComponent(typeof (MeshFilter)) as MeshFilter;
            newTrail.AddComponent(typeof (MeshRenderer));
            newTrail.GetComponent<Renderer>().material = material;

            this.CreateMesh(trailMeshFilter.mesh);

            shineController = newTrail.AddComponent<TrailShineController>();
            shineController.SetControllerParams(true, lifetime);
            shineController.SetAppearingColor(color, appearingSpeed);

            return newTrail;
        }

        private void CreateMesh(Mesh mesh)
        {
            mesh.Clear();

            // indexed mesh construction
            var vertices = new Vector3[backSideVertices.Length * 4]; // 4 copies of all vertices
            // For N points, the first 2N slots hold the leading edge as pairs (point i, point
            // i+1), with the last point wrapping to point 0. The next 2N slots hold the same pairs
            // as the trailing edge. For example, N = 3 gives 12 vertices, and edge 2 joins points
            // 2 and 0. Both halves start equal, so the ribbon has zero length until
            // UpdateTrailMesh moves the first half.
            for (var i = 0; i < backSideVertices.Length; i++) {
                vertices[i * 2] = this.GlobalPos(backSideVertices[i]);
                vertices[i * 2 + 1] = this.GlobalPos(backSideVertices[(i+1) % backSideVertices.Length]);
                vertices[i * 2 + backSideVertices.Length * 2] = this.GlobalPos(backSideVertices[i]);
                vertices[i * 2 + backSideVertices.Length*2 + 1] = this.GlobalPos(backSideVertices[(i+1) % backSideVertices.Length]);
            }
            var colors = new Color[backSideVertices.Length * 4];
            for (var i = 0; i < colors.Length; i++) colors[i] = color;
            var uvs = new Vector2[backSideVertices.Length * 4];
            for (var i = 0; i < uvs.Length; i++) {
                // The leading half gets u = 1 and the trailing half u = 0, with v alternating 0
                // and 1 between the two ends of each edge, so the texture runs along the ribbon's
                // length.
                float x = i < backSideVertices.Length * 2 ? 1 : 0;
                float y = (i % 2) == 0 ? 0 : 1;
                uvs[i] = new Vector2(x, y);
            }

            var triangles = new int[backSideVertices.Length * 6];
            // Each edge becomes a quad of two triangles joining its leading and trailing copies,
            // (2i, 2i+1, 2i+2N) and (2i+1, 2i+2N+1, 2i+2N), six indices per point.
            for (var i = 0; i < backSideVertices.Length; i++) {
                triangles[i * 6] = i * 2;
                triangles[i * 6 + 1] = i * 2 + 1;
                triangles[i * 6 + 2] = i * 2 + backSideVertices.Length * 2;
                triangles[i * 6 + 3] = i * 2 + 1;
                triangles[i * 6 + 4] = i * 2 + backSideVertices.Length * 2 + 1;
                triangles[i * 6 + 5] = i * 2 + backSideVertices.Length * 2;
            }
            
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.colors = colors;
            mesh.uv = uvs;
            mesh.triangles = triangles;
        }

        private Vector3 GlobalPos(Vector3 pointCoord)
        {
            // Scales componentwise by this object's localScale, then applies its world rotation
            // and position to turn a local mesh point into a world point.
            Vector3 globalPoint = new Vector3(pointCoord.x*transform.localScale.x, pointCoord.y*transform.localScale.y, pointCoord.z*transform.localScale.z);
            return transform.rotation * globalPoint + transform.position;
        }

        private Mesh GetMesh(GameObject go)
        {
            return go.GetComponent<MeshFilter>().mesh;
        }

        private float GetMaxZ(Vector3[] points)
        {
            // A null or empty array yields 0. In Awake that leaves backSideVertices empty, and the
            // trail mesh ends up with no vertices or triangles.
            if (points == null || points.Length == 0) return 0;
            var max = points[0].z;
            for (var i = 1; i < points.Length; i++) {
                if (points[i].z > max) max = points[i].z;
            }
            return max;
        }

        private Vector3[] GetPointsOfZPos(Vector3[] points, float zPos)
        {
            var result = new HashSet<Vector3>();
            foreach (var p in points) {
                if (p.z == zPos) result.Add(p);
            }
            return result.ToArray();
        }

        private void UpdateTrailMesh()
        {
            Mesh mesh = this.GetMesh(trail);
            Vector3[] vertices = mesh.vertices;
            // Only the leading half, indices 0 to 2N-1, is rewritten. The trailing half keeps the
            // positions set in CreateMesh, which is what stretches the quads.
            for (var i = 0; i < backSideVertices.Length; i++) {
                vertices[i * 2] = this.GlobalPos(backSideVertices[i]);
                vertices[i * 2 + 1] = this.GlobalPos(backSideVertices[(i+1) % backSideVertices.Length]);
            }
            // Mesh.vertices hands back a copy, so the edited array must be assigned back to take
            // effect.
            mesh.vertices = vertices;
        }

        /// <summary>
        /// Before the trail exists, this only changes the color CreateTrail will use. Afterwards
        /// the color is also forwarded to the shine controller.
        /// </summary>
        public void SetColor(Color color)
        {
            this.color = color;
            if (this.shineController) this.shineController.SetColor(color);
        }
    }
}
