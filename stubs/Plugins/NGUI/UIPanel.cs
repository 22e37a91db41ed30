// Stand-in for NGUI's UIPanel: the widgets' container with depth, sorting order and alpha. Draws nothing.
using UnityEngine;

public class UIPanel : UIRect
{
    public int depth;
    public int sortingOrder;
    float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    // The panel clips nothing, so its view is the screen.
    public Vector2 GetViewSize()
    {
        return new Vector2(Screen.width, Screen.height);
    }

    // Centre (x, y) and size (z, w) of the region the panel shows.
    public Vector4 finalClipRegion
    {
        get { var size = GetViewSize(); return new Vector4(0f, 0f, size.x, size.y); }
    }

    public void Refresh() { }
}
