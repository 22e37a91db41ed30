// Stand-in for NGUI's rectangle and widget classes (UIRect, UIWidget): colour, alpha, size, depth, anchors.
// Nothing is drawn: the values are held, and anchors size a widget from the widget they are anchored to.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public enum AnchorUpdate { OnEnable, OnUpdate, OnStart }

    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint() { }
        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    public abstract float alpha { get; set; }

    public bool isAnchored
    {
        get { return leftAnchor.target || rightAnchor.target || bottomAnchor.target || topAnchor.target; }
    }

    public void UpdateAnchors()
    {
        if (isAnchored) OnAnchor();
    }

    public void ResetAndUpdateAnchors()
    {
        // This only updates the anchors, whereas NGUI first resets its cached anchor state and
        // then updates.
        UpdateAnchors();
    }

    protected virtual void OnAnchor() { }
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;

    public override float alpha
    {
        get { return color.a; }
        set { var c = color; c.a = value; color = c; }
    }

    public UIPanel panel
    {
        get { return GetComponentInParent<UIPanel>(); }
    }

    public bool isVisible
    {
        get { return enabled && gameObject.activeInHierarchy && color.a > 0.001f; }
    }

    /// <summary>
    /// The base version is empty here, whereas NGUI's widget rounds its local position to whole
    /// units and resets its scale.
    /// </summary>
    public virtual void MakePixelPerfect() { }

    /// <summary>
    /// This does nothing here, whereas in NGUI it flags the widget so that its panel rebuilds the
    /// geometry.
    /// </summary>
    public void MarkAsChanged() { }

    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        var t = go != null ? go.transform : null;
        leftAnchor.target = rightAnchor.target = bottomAnchor.target = topAnchor.target = t;
        leftAnchor.Set(0f, left);
        rightAnchor.Set(1f, right);
        bottomAnchor.Set(0f, bottom);
        topAnchor.Set(1f, top);
        ResetAndUpdateAnchors();
    }

    // Sizes the widget from the size of the widget (or panel view) that its side anchors point at.
    protected override void OnAnchor()
    {
        // Only width and height follow the anchors here, and only when both sides of an axis share
        // one target; NGUI's widgets also move to the anchored position and handle sides anchored
        // to different targets.
        float w, h;
        if (leftAnchor.target && leftAnchor.target == rightAnchor.target && TargetSize(leftAnchor.target, out w, out h))
            width = Mathf.RoundToInt((rightAnchor.relative - leftAnchor.relative) * w + rightAnchor.absolute - leftAnchor.absolute);
        if (bottomAnchor.target && bottomAnchor.target == topAnchor.target && TargetSize(bottomAnchor.target, out w, out h))
            height = Mathf.RoundToInt((topAnchor.relative - bottomAnchor.relative) * h + topAnchor.absolute - bottomAnchor.absolute);
    }

    static bool TargetSize(Transform target, out float w, out float h)
    {
        var widget = target.GetComponent<UIWidget>();
        if (widget != null)
        {
            w = widget.width;
            h = widget.height;
            return true;
        }
        var p = target.GetComponent<UIPanel>();
        var size = p != null ? p.GetViewSize() : Vector2.zero;
        w = size.x;
        h = size.y;
        return p != null;
    }
}

public class UIBasicSprite : UIWidget
{
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

    float mFillAmount = 1f;
    public FillDirection fillDirection = FillDirection.Radial360;
    public bool invert;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

// A sprite of an atlas: its name and pixel size.
[System.Serializable]
public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    public string spriteName;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

    public float pixelSize
    {
        get { return mAtlas != null ? mAtlas.pixelSize : 1f; }
    }

    public UISpriteData GetAtlasSprite()
    {
        return mAtlas != null ? mAtlas.GetSprite(spriteName) : null;
    }

    public override void MakePixelPerfect()
    {
        var sp = GetAtlasSprite();
        if (sp == null) return;
        width = Mathf.RoundToInt(sp.width * pixelSize);
        height = Mathf.RoundToInt(sp.height * pixelSize);
    }
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
    public Material material;

    public override void MakePixelPerfect()
    {
        if (mainTexture == null) return;
        width = mainTexture.width;
        height = mainTexture.height;
    }
}

public class UILabel : UIWidget
{
    public string text = "";
}
