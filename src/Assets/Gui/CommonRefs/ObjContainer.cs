/*
 * Keeps a serialized array of game objects, assigned in the inspector, on a scene component.
 */
using UnityEngine;

namespace UnityClient.Utility {
  class ObjContainer : MonoBehaviour {
    [SerializeField]
    GameObject[] _objs;
  }
}
