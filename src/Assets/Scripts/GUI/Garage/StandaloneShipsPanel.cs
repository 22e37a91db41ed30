/*
 * Empty behaviour with no fields or logic of its own.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    internal class StandaloneShipsPanel : MonoBehaviour
    {
    }
}
