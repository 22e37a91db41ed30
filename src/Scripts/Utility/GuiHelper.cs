/*
 * Editor helper for tidying an NGUI hierarchy under this object, with fields tagged by
 * InspectorButton that name the methods below. ResetLabelOrders puts each TextMeshPro label,
 * hidden ones included, one sorting order above its nearest UIPanel. FindAnchors fills _objs with
 * widgets that are anchored and updated every frame. TransferObjsTo2 stores that list in _objs2 so
 * later selections can exclude it. TempButton refills _objs with objects that carry
 * RenderQueueModifier.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityClient.GUI_Scripts;
using UnityEngine;

namespace UnityClient.Utility {
  [ExecuteInEditMode]
  class GuiHelper : MonoBehaviour {
    [InspectorButton("ResetLabelOrders")]
    [SerializeField]
    bool _resetLabelOrders;
    [SerializeField]
    bool _findHiddenAnchors;
    [SerializeField]
    bool _selectOnlySprites;
    [InspectorButton("SelectAnchors")]
    [SerializeField]
    bool _select;
    [SerializeField]
    [InspectorButton("TransferObjsTo2")]
    bool _objsTransfer;
    [SerializeField]
    [InspectorButton("TempButton")]
    bool _tempButton;

    [SerializeField]
    GameObject[] _objs;
    [SerializeField]
    GameObject[] _objs2;
    TextMeshPro[] _labels;

    /// <summary>
    /// Starts at t itself and walks up to the nearest ancestor that has a UIPanel, and ends without
    /// a panel when none exists.
    /// </summary>
    UIPanel GetParentPanel(Transform t) {
      UIPanel panel = t.GetComponent<UIPanel>();
      while(!panel && t.parent) {
        t = t.parent;
        panel = t.GetComponent<UIPanel>();
      }
      return panel;
    }

    void ResetLabelOrders() {
      _labels = GetComponentsInChildren<TextMeshPro>(true);
      Debug.LogFormat("found {0} labels", _labels.Length);
      foreach(var label in _labels) {
        // For example, a label under a panel with sorting order 5 gets order 6, so it draws above
        // that panel.
        label.sortingOrder = GetParentPanel(label.transform).sortingOrder + 1;
      }
      Debug.Log("reset label orders done");
    }

    void FindAnchors() {
      UIWidget[] objs = GetComponentsInChildren<UIWidget>(_findHiddenAnchors);
      var filtered = objs.Where(w => w.isAnchored && w.updateAnchors == UIRect.AnchorUpdate.OnUpdate).Select(w => w.gameObject);
      _objs = filtered.ToArray();
    }

    void SelectAnchors() {
      FindAnchors();

      var newsels = new List<GameObject>();
      foreach(var obj in _objs) {
        if(obj == null)
          continue;

        if(_objs2 != null && _objs2.Contains(obj))
          continue;

        if(_selectOnlySprites && obj.GetComponent<UISprite>() == null)
          continue;

        newsels.Add(obj);
      }
    }

    void TransferObjsTo2() {
      // Shares the array reference rather than copying its elements.
      _objs2 = _objs;
    }

    void TempButton() {
      _objs = GetComponentsInChildren<RenderQueueModifier>(true).Select(o => o.gameObject).ToArray();
    }
  }
}
