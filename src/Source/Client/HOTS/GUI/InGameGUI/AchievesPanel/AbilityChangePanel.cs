/*
 * MonoBehaviour whose only behaviour is to log an error message once, on Start.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    /// <summary>
    /// панель смены способностей
    /// </summary>
    public class AbilityChangePanel : MonoBehaviour
    {
        void Start()
        {
            Debug.LogError("code of Alex: AbilityChangePanel");
        }
    }
}
