/*
 * Component that does nothing except log an error message from Start, once for each instance Unity
 * starts.
 */
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    /// <summary>
    /// одна способность-вариант (слот)
    /// </summary>
    public class AbilityChangePanel_Element : MonoBehaviour
    {
        void Start()
        {
            Debug.LogError("code of Alex: AbilityChangePanel_Element");
        }
    }
}
