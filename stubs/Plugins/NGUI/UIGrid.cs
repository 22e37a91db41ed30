// Stand-in for NGUI's layout helpers: UIGrid (lays out its active children in a row of cells), UIAnchor (a
// component and its Side enum), UIFollowTarget (keeps a HUD element over a world object and tells whether it is on
// screen).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;

    // Places the active children in order, one cell each, from the grid's origin rightwards.
    public void Reposition()
    {
        int x = 0;
        var t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            var child = t.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(cellWidth * x++, 0f, child.localPosition.z);
        }
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }
}

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public bool mIsVisible;

    void LateUpdate()
    {
        var gameCamera = Camera.main;
        var uiCamera = UICamera.mainCamera;
        if (target == null || gameCamera == null || uiCamera == null) return;
        var pos = gameCamera.WorldToScreenPoint(target.position);
        mIsVisible = pos.z > 0f && pos.x >= 0f && pos.x <= Screen.width && pos.y >= 0f && pos.y <= Screen.height;
        if (mIsVisible)
            transform.position = uiCamera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0f));
    }
}
