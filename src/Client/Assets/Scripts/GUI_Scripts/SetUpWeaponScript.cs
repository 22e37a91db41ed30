/*
 * Logs a fixed error message when the component starts.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts {
    public class SetUpWeaponScript : MonoBehaviour {
        private void Start() {
            Debug.LogError("code of Sam SetUpWeaponScript");
        }
    }
}
