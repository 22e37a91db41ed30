// Stand-in for NGUI's scrolling: UIScrollView (moves its content and keeps it within the panel's view),
// UIDragScrollView (the collider that drags a scroll view; no drags happen here) and SpringPanel (eases a panel to a position).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    Vector3 mStart;

    void Awake()
    {
        mStart = transform.localPosition;
    }

    public void Press(bool pressed)
    {
        if (!pressed) RestrictWithinBounds(false);
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
    }

    public void MoveAbsolute(Vector3 absolute)
    {
        MoveRelative(transform.InverseTransformPoint(absolute) - transform.InverseTransformPoint(Vector3.zero));
    }

    public void ResetPosition()
    {
        transform.localPosition = mStart;
    }

    // Content starts at the view's top-left and may scroll right/down by as much as it overflows the view.
    public bool RestrictWithinBounds(bool instant)
    {
        var panel = GetComponent<UIPanel>();
        var view = panel != null ? panel.GetViewSize() : new Vector2(Screen.width, Screen.height);
        float minX = 0f, maxX = 0f, minY = 0f, maxY = 0f;
        foreach (var w in GetComponentsInChildren<UIWidget>())
        {
            var p = transform.InverseTransformPoint(w.transform.position);
            minX = Mathf.Min(minX, p.x - w.width * 0.5f);
            maxX = Mathf.Max(maxX, p.x + w.width * 0.5f);
            minY = Mathf.Min(minY, p.y - w.height * 0.5f);
            maxY = Mathf.Max(maxY, p.y + w.height * 0.5f);
        }
        var pos = transform.localPosition;
        var clamped = new Vector3(
            Mathf.Clamp(pos.x, mStart.x - Mathf.Max(0f, maxX - minX - view.x), mStart.x),
            Mathf.Clamp(pos.y, mStart.y, mStart.y + Mathf.Max(0f, maxY - minY - view.y)),
            pos.z);
        if (clamped == pos) return false;
        if (instant) transform.localPosition = clamped;
        else SpringPanel.Begin(gameObject, clamped, 13f);
        return true;
    }
}

public class UIDragScrollView : MonoBehaviour
{
}

public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        var sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    void Update()
    {
        var t = transform;
        t.localPosition = Vector3.Lerp(t.localPosition, target, Mathf.Clamp01(strength * Time.deltaTime));
        if ((t.localPosition - target).sqrMagnitude < 0.0001f)
        {
            t.localPosition = target;
            enabled = false;
        }
    }
}
