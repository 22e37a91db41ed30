/*
 * Places a label horizontally by the length of its text: x equals the base plus the per-letter
 * offset times the length. For example, base 10, offset -2 and 5 letters give 0.
 */
using System;
using TMPro;
using UnityClient.GUI_Scripts;
using UnityEngine;

namespace UnityClient.Utility {
  [Serializable]
  class LabelCenterer {
    [SerializeField]
    TextMeshPro _label;
    [SerializeField]
    float _baseXPos;
    [SerializeField]
    float _xOffsetForLetter;

    protected void Start() {
      UpdatePos();
    }

    public void UpdatePos() {
      GUIUtils.MoveToLocalX(_label.transform, _baseXPos + _xOffsetForLetter * _label.text.Length);
    }
  }
}
