// Stand-in for NGUI's layout helpers: UIGrid (lays out its children in cells), UIAnchor (a side of the screen
// to keep to), UIFollowTarget (keeps a HUD element over a world object and tells whether it is on screen).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    // Places the (active) children in order, cell by cell, from the grid's origin rightwards and downwards.
    public void Reposition()
    {
        int x = 0, y = 0;
        var t = transform;
        for (int i = 0; i < t.childCount; ++i)
        {
            var child = t.GetChild(i);
            if (hideInactive && !child.gameObject.activeSelf) continue;
            float z = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Side side = Side.Center;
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
