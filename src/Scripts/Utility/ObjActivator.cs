/*
 * Exposes parameterless methods that show, hide or toggle its own game object, where toggling
 * flips the object's local active flag.
 */
using UnityEngine;

namespace UnityClient.Utility {
  class ObjActivator : MonoBehaviour {
    public void Enable() {
      gameObject.SetActive(true);
    }

    public void Disable() {
      gameObject.SetActive(false);
    }

    public void ChangeState() {
      gameObject.SetActive(!gameObject.activeSelf);
    }
  }
}
