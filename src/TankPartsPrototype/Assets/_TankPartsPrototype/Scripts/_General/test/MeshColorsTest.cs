/*
 * Logs the shared mesh's vertex count and vertex colour count once at start. The colour count is 0
 * for a mesh without vertex colours.
 */
using UnityEngine;

namespace UnityClient.test
{
    class MeshColorsTest : MonoBehaviour
    {
        void Start()
        {
            var mesh = GetComponent<MeshFilter>().sharedMesh;
            Debug.Log("mesh: " + mesh.vertexCount + " " + mesh.colors.Length);
        }
    }
}
