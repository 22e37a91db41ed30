/*
 * Declares an empty MonoBehaviour component with no fields or methods.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    class WeaponPanel : MonoBehaviour
    {
    }
}
