/*
 * Paints every vertex of the MeshFilter's mesh one colour: VertexColor with its RGB scaled by
 * Intensity and its alpha kept. It runs on Awake and OnEnable, and every frame while
 * UpdateInRuntime is set.
 */
using UnityEngine;

namespace UnityClient.Effects.Simple
{
    public class ColorSetter : MonoBehaviour
    {
        public bool UpdateInRuntime = false;
        public Color32 VertexColor = new Color32(255, 255, 255, 255);
        public float Intensity = 1.0f;

        void SetColor()
        {
            // Clamping before the byte cast stops overflow from wrapping: Intensity 1.5 turns 200
            // into 300, clamped to 255, and turns 100 into 150.
            Color32 color = new Color32(
                (byte)Mathf.Clamp(Intensity * VertexColor.r, 0, 255),
                (byte)Mathf.Clamp(Intensity * VertexColor.g, 0, 255),
                (byte)Mathf.Clamp(Intensity * VertexColor.b, 0, 255),
                VertexColor.a
                );
            Mesh mesh = gameObject.GetComponent<MeshFilter>().mesh;
            int vertexCount = mesh.vertexCount;
            var colors = new Color32[vertexCount];
            for (int i = 0; i < vertexCount; i++)
            {
                colors[i] = color;
            }

            mesh.colors32 = colors;
        }

        void Update()
        {
            if (UpdateInRuntime)
            {
                SetColor();
            }
        }

        void Awake()
        {
            SetColor();
        }

        void OnEnable()
        {
            SetColor();
        }
    }
}
