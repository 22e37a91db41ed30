/*
 * Destroys its game object once its particle system's duration has elapsed, or right away when no
 * particle system is attached.
 */
using System.Collections;
using UnityEngine;

namespace UnityClient.Utility {
  public class ParticlesAutodestroy : MonoBehaviour {
    void Awake() {
      StartCoroutine(Autodestroy());
    }

    IEnumerator Autodestroy() {
      var ps = GetComponent<ParticleSystem>();
      if(ps) {
        yield return new WaitForSeconds(ps.duration);
      }
      Destroy(gameObject);
    }
  }
}
