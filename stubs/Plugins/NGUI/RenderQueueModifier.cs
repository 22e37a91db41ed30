// Stand-in for the NGUI add-on RenderQueueModifier: puts a renderer's render queue next to a widget's.
// Nothing is rendered here, so it only marks the objects that carry it.
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour
{
}
