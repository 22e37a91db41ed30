// Stand-in for NGUI's HUD Text add-on: floating text over a unit (damage numbers). Each shown entry is a label
// child of the HUD element that is removed when its time is up.
using UnityEngine;

public class HUDText : MonoBehaviour
{
    public void Add(object obj, Color c, float stayDuration, bool show)
    {
        if (!show) return;
        var go = new GameObject("HUDText " + obj);
        go.transform.SetParent(transform, false);
        var label = go.AddComponent<UILabel>();
        label.text = obj.ToString();
        label.color = c;
        Destroy(go, stayDuration);
    }
}
