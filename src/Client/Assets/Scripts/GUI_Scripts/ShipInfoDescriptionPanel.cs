/*
 * Has no behaviour except logging an error from Awake whenever it is loaded.
 */
using Unity.Localization;
using UnityClient.GUI_Scripts.Garage;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    class ShipInfoDescriptionPanel : MonoBehaviour
    {
        private void Awake()
        {
            Debug.LogError("uses obsolete script ShipInfoDescriptionPanel");
        }
    }
}
