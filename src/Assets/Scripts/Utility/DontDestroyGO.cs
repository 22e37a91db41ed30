/*
 * Marks its game object to survive scene loads as soon as the component wakes.
 */
using UnityEngine;

namespace UnityClient.Utility {
  public class DontDestroyGO : MonoBehaviour {
    void Awake() { DontDestroyOnLoad(gameObject); }
  }
}
