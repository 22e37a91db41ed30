/*
 * Empty component with no fields or methods; attaching it adds no behaviour.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class ShipRotationLimits_Script : MonoBehaviour
    {

    }
}
