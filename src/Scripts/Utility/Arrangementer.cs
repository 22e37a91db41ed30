/*
 * Lays out an ordered list of transforms on a line every frame, in edit mode too, spacing them by
 * a fixed offset from a starting offset.
 */
using UnityEngine;

namespace UnityClient.Utility {
  [ExecuteInEditMode]
  class Arrangementer : MonoBehaviour {
    [SerializeField]
    Transform[] _transforms;
    [SerializeField]
    Side _origin;
    [SerializeField]
    Vector3 _origOffset;
    [SerializeField]
    Vector3 _offset;

    [SerializeField]
    bool _enable = true;

    protected void Update() {
      if(_enable) {
        if(_transforms.Length == 0)
          return;

        // In Left mode, item 0 sits at the origin offset and item i sits at the origin plus i
        // offsets.
        if(_origin == Side.Left) {
          _transforms[0].localPosition = _origOffset;
          for(int i = 1; i < _transforms.Length; i++)
            if(_transforms[i])
              _transforms[i].localPosition = _origOffset + _offset * i;
        }
        else if(_origin == Side.Center) {
          for(int i = 0; i < _transforms.Length; i++) {
            // Uses a centered index: with 4 items the multipliers are -1.5, -0.5, 0.5 and 1.5, so
            // the row straddles the origin offset.
            float indexToMoveMultiplier = i - (_transforms.Length - 1) / 2f;
            if(_transforms[i])
              _transforms[i].localPosition = _origOffset + _offset * indexToMoveMultiplier;
          }
        }
      }
    }

    enum Side {
      Left,
      Center
    }
  }
}
