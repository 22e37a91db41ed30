// Stand-in for FingerGestures' TBOrbit: the garage camera's orbit controller, with the project's forced
// offset and Z rotation as values.
using UnityEngine;

/// <summary>
/// Only holds the values; FingerGestures' TBOrbit also orbits the camera.
/// </summary>
public class TBOrbit : MonoBehaviour
{
    public float forceRotateZ;
    public Vector3 forceOffset;
}
