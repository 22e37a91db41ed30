/*
 * Disables every Camera on this object after each render, so each re-enabling yields one rendered
 * frame.
 */
using UnityEngine;

namespace UnityClient.Utility {
  [RequireComponent(typeof(Camera))]
  class CameraDisabler : MonoBehaviour {
    protected void OnPostRender() {
      var cameras = GetComponents<Camera>();
      for(int i = 0; i < cameras.Length; i++)
        cameras[i].enabled = false;
    }
  }
}
