/*
 * Animates the mesh of one laser beam: an optional core plane whose vertex alpha is randomized on
 * each enable and whose UVs can be tiled to the beam length, and a pool of effect planes that a
 * coroutine switches on at random intervals. Each active effect plane lives for a random lifetime
 * near averageLifetime; Update moves its alpha along effectAlphaByTime, re-tiles its second UV set
 * by the object's z scale, and disables it once that lifetime has passed. Per-plane
 * EffectColorComponent objects apply the stored color and alpha and are ticked in Update and
 * LateUpdate. The per-plane arrays are sized in Awake and indexed in step with effectPlanes.
 */
using System;
using System.Collections;
using UnityClient.Effects;
using UnityClient.Managers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace UnityClient.Weapons
{
    public class LaserMeshController : MonoBehaviour
    {
        private static readonly int requiredCorePlaneVertexCount = 4;
        /// <summary>
        /// Corner UVs for the four core vertices; SetPlaneUVs multiplies each y by the scale so the
        /// texture repeats along the beam. The second set swaps the first two corners.
        /// </summary>
        private static readonly Vector2[] corePlaneUV1Coefs =
        {
            new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f)
        };
        private static readonly Vector2[] corePlaneUV2Coefs =
        {
            new Vector2(0f, 1f), new Vector2(0f, 0f), new Vector2(1f, 1f), new Vector2(1f, 0f)
        };
        private static readonly int requiredVertexCount = 4;

        [SerializeField] private GameObject corePlane;
        [SerializeField] private bool modifyCorePlane;
        [SerializeField] private GameObject[] effectPlanes;
        [SerializeField] private bool swapUV1;
        [SerializeField] private AnimationCurve effectAlphaByTime;
        /// <summary>
        /// Parallel to effectPlanes; an entry stays null when its plane slot is empty.
        /// </summary>
        private EffectColorComponent[] colorComponents;
        private float[] effectPlaneStartTimes;
        private float[] effectPlaneLifetimes;
        /// <summary>
        /// Time span between the curve's first and last keys, so that any lifetime maps onto the
        /// whole curve.
        /// </summary>
        private float animationCurveLength;
        [Tooltip("effect planes per second")]
        [SerializeField] private Vector2 effectFrequency = Vector2.one;
        [SerializeField] private float averageLifetime = 1f;
        [SerializeField] private float maxLifetimeDeviation = 0.1f;
        private readonly float changeAlphaStep = 0.05f;
        private Color color = Color.white;
        /// <summary>
        /// Scratch buffer for four vertices, shared by SwapUV and SetUV2.
        /// </summary>
        private Vector2[] tempUV2 = new Vector2[requiredVertexCount];

        public Renderer _renderer { get; private set; }
        public Mesh[] meshes { get; private set; }

        private void OnEnable()
        {
            // Deactivating the object stops its coroutines, so each enable starts the spawn loop
            // again.
            if (effectPlanes.Length > 0)
                StartCoroutine(EnableEffectPlanesRoutine());
            RandomizePlaneAlpha();
        }

        private void Awake()
        {
            if (corePlane)
                _renderer = corePlane.GetComponent<Renderer>();

            var count = effectPlanes.Length;
            meshes = new Mesh[count];
            colorComponents = new EffectColorComponent[count];
            effectPlaneStartTimes = new float[count];
            effectPlaneLifetimes = new float[count];

            if (effectAlphaByTime.length > 0)
                animationCurveLength = effectAlphaByTime.keys[effectAlphaByTime.length - 1].time - effectAlphaByTime.keys[0].time;
            else
                Debug.LogError("not set effect alpha curve for " + name);

            for (var i = 0; i < count; i++)
            {
                if (!effectPlanes[i])
                    continue;

                // Reading MeshFilter.mesh gives this object its own mesh instance, so UV edits do
                // not touch the shared asset.
                meshes[i] = effectPlanes[i].GetComponent<MeshFilter>().mesh;
                if (meshes[i].vertexCount != requiredVertexCount)
                    Debug.LogError("requred " + requiredVertexCount + " vertices in effect planes, found " + meshes[i].vertexCount + ", Obj: " + effectPlanes[i].name);

                if (swapUV1)
                    SwapUV(meshes[i]);

                colorComponents[i] = new EffectColorComponent(effectPlanes[i], changeAlphaStep, 0f, true, false);
                // Planes start inactive so that DisabledEffectPlane can hand them out.
                effectPlanes[i].SetActive(false);
            }
        }

        private void Start()
        {
            for (var i = 0; i < colorComponents.Length; i++)
            {
                if (colorComponents[i] != null)
                    colorComponents[i].Start();
            }
        }

        private void Update()
        {
            UpdateEffectPlanes(Time.deltaTime);
        }

        private void LateUpdate()
        {
            for (var i = 0; i < colorComponents.Length; i++)
            {
                if (colorComponents[i] != null)
                    colorComponents[i].LateUpdate(Time.deltaTime);
            }
        }

        private void OnDestroy()
        {
            for (var i = 0; i < colorComponents.Length; i++)
            {
                if (colorComponents[i] != null)
                    colorComponents[i].OnDestroy();
            }

            if (_renderer != null)
                Destroy(_renderer.material);
        }

        /// <summary>
        /// Exchanges u and v for each vertex through the scratch buffer.
        /// </summary>
        private void SwapUV(Mesh mesh)
        {
            for (var i = 0; i < mesh.vertexCount; i++)
                tempUV2[i] = new Vector2(mesh.uv[i].y, mesh.uv[i].x);
            mesh.uv = tempUV2;
        }

        /// <summary>
        /// Returns the first existing inactive plane together with its index, or null and -1 when
        /// every plane is busy.
        /// </summary>
        private GameObject DisabledEffectPlane(out int id)
        {
            for (var i = 0; i < effectPlanes.Length; i++)
            {
                if (effectPlanes[i] && !effectPlanes[i].activeSelf)
                {
                    id = i;
                    return effectPlanes[i];
                }
            }

            if (DevelopManager.TestBuild)
                Debug.LogError("not found free plane, try to add new planes or reduce effect frequence, Obj: " + name);

            id = -1;
            return null;
        }

        private IEnumerator EnableEffectPlanesRoutine()
        {
            // The first spawn happens one frame after enable.
            yield return null;
            while (true)
            {
                int id;
                var effectPlane = DisabledEffectPlane(out id);
                if (effectPlane)
                {
                    effectPlane.SetActive(true);
                    effectPlaneStartTimes[id] = Time.time;
                    // With an average of 1 and a deviation of 0.1, the lifetime falls between 0.9
                    // and 1.1 s.
                    effectPlaneLifetimes[id] = Random.Range(averageLifetime - maxLifetimeDeviation, averageLifetime + maxLifetimeDeviation);
                    if (colorComponents[id] != null)
                    {
                        colorComponents[id].SetColor(color, false);
                        // The plane starts at zero intensity; UpdateEffectPlanes then raises it
                        // along the curve.
                        colorComponents[id].SetIntensity(0f);
                    }
                }

                // A range of (2, 4) gives a wait between 0.25 and 0.5 s; a frequency of exactly 0
                // waits 1 s instead of dividing by zero. When no plane is free, that tick spawns
                // nothing.
                var freq = Random.Range(effectFrequency.x, effectFrequency.y);
                yield return new WaitForSeconds(freq == 0f ? 1f : 1f / freq);
            }
        }

        /// <summary>
        /// Copies the first UV set into the second with u multiplied by the local z scale: at a z
        /// scale of 2 (Laser4 sets distance / 3.31), a u of 1 becomes 2 and the texture repeats
        /// along the stretched beam.
        /// </summary>
        private void SetUV2(GameObject plane, Mesh mesh)
        {
            try
            {
                for (var i = 0; i < requiredVertexCount; i++)
                    tempUV2[i] = new Vector2(mesh.uv[i].x * transform.localScale.z, mesh.uv[i].y);
                mesh.uv2 = tempUV2;
            }
            catch (IndexOutOfRangeException ex)
            {
                Debug.LogErrorFormat("exception while set uv2 set for plane {0}, required vertex count: {1}, found: {2}, stack: {3}",
                    plane.name, requiredVertexCount, mesh.uv.Length, ex.StackTrace);
            }
            catch (Exception ex)
            {
                Debug.LogError("unexpected error while set uv2 set in LaserMeshController: " + ex);
            }
        }

        private void UpdateEffectPlanes(float dt)
        {
            for (var i = 0; i < effectPlanes.Length; i++)
            {
                if (effectPlanes[i] && effectPlanes[i].activeSelf)
                {
                    var elapsed = Time.time - effectPlaneStartTimes[i];
                    if (elapsed > effectPlaneLifetimes[i])
                    {
                        effectPlaneStartTimes[i] = 0f;
                        effectPlanes[i].SetActive(false);
                    }
                    else
                    {
                        SetUV2(effectPlanes[i], meshes[i]);
                        // Maps elapsed time onto the curve's key span: with keys from 0 to 2 and a
                        // lifetime of 1 s, an elapsed 0.5 s reads the curve at 1.
                        var curveTime = effectAlphaByTime.keys[0].time + animationCurveLength * elapsed / effectPlaneLifetimes[i];
                        var alpha = effectAlphaByTime.Evaluate(curveTime);
                        if (colorComponents[i] != null)
                        {
                            colorComponents[i].SetIntensity(alpha);
                            colorComponents[i].Update(dt);
                        }
                    }
                }
            }
        }

        private Mesh CorePlaneMesh()
        {
            if (!corePlane)
                return null;

            var filter = corePlane.GetComponent<MeshFilter>();
            return filter ? filter.mesh : null;
        }

        /// <summary>
        /// Gives every core vertex the same black color with a random alpha between 0 and 1, so
        /// each enable shows a different alpha.
        /// </summary>
        private void RandomizePlaneAlpha()
        {
            try
            {
                var mesh = CorePlaneMesh();
                if (mesh)
                {
                    var colors = new Color[mesh.vertexCount];
                    var vertexColor = new Color(0f, 0f, 0f, Random.value);
                    for (var i = 0; i < mesh.vertexCount; i++)
                        colors[i] = vertexColor;
                    mesh.colors = colors;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("error while randomize core plane alpha: " + ex);
            }
        }

        /// <summary>
        /// Rewrites both UV sets of the four-vertex core plane; with a scale of 5, the y values of
        /// the first set become 0, 5, 5, 0.
        /// </summary>
        private void SetPlaneUVs(float scale)
        {
            try
            {
                var mesh = CorePlaneMesh();
                if (mesh)
                {
                    if (mesh.vertexCount != requiredCorePlaneVertexCount)
                    {
                        Debug.LogError("wrong number of core plane vertex count: " + mesh.vertexCount + ", required: " + requiredCorePlaneVertexCount);
                        return;
                    }

                    var uv1 = new Vector2[requiredCorePlaneVertexCount];
                    var uv2 = new Vector2[requiredCorePlaneVertexCount];
                    for (var i = 0; i < requiredCorePlaneVertexCount; i++)
                    {
                        uv1[i] = new Vector2(corePlaneUV1Coefs[i].x, corePlaneUV1Coefs[i].y * scale);
                        uv2[i] = new Vector2(corePlaneUV2Coefs[i].x, corePlaneUV2Coefs[i].y * scale);
                    }
                    mesh.uv = uv1;
                    mesh.uv2 = uv2;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("error while set plane uv sets, exc Type: " + ex.GetType() + ", msg: " + ex.Message);
            }
        }

        /// <summary>
        /// Looks along the direction to the target with the up vector pointing at the camera, so
        /// the flat plane faces the camera; dt is not used.
        /// </summary>
        public void RotateToTarget(Vector3 targetPos, float dt)
        {
            transform.rotation = Quaternion.LookRotation(targetPos - transform.position, Camera.main.transform.position - transform.position);
        }

        /// <summary>
        /// The stored color is only applied to effect planes spawned after this call.
        /// </summary>
        public void SetColor(Color color)
        {
            this.color = color;
        }

        /// <summary>
        /// Only rewrites the core UVs when modifyCorePlane is set; Laser4Controller passes the beam
        /// length as the scale.
        /// </summary>
        public void UpdateScale(float scale)
        {
            if (modifyCorePlane)
                SetPlaneUVs(scale);
        }
    }
}
