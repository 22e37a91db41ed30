/*
 * Component whose only action is logging an error from Awake when loaded.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    class SinglePlayerExitScript : MonoBehaviour
    {
        void Awake()
        {
            Debug.LogError("broken script!");
        }
    }
}
