// Stand-in for NGUI's tweens: UITweener runs a 0..1 factor over its duration each frame (once, looped or
// ping-pong) and TweenScale/TweenPosition apply it to the local scale or local position. TweenAlpha's range is set
// in scenes, which are not written, so it changes nothing.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float duration = 1f;
    float mFactor;
    float mDirection = 1f;

    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); }
    }

    void Update()
    {
        // Uses scaled Time.deltaTime and a plain linear factor, unlike NGUI, whose tweens by
        // default ignore time scale and shape the factor with an animation curve.
        mFactor += (duration > 0f ? Time.deltaTime / duration : 1f) * mDirection;
        if (style == Style.Loop && mFactor > 1f)
            mFactor -= Mathf.Floor(mFactor);
        else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
            mDirection = -mDirection;
        }
        mFactor = Mathf.Clamp01(mFactor);
        OnUpdate(mFactor);
        if (style == Style.Once && mFactor >= 1f) enabled = false;
    }

    public void ResetToBeginning()
    {
        mFactor = 0f;
        mDirection = 1f;
        OnUpdate(0f);
    }

    protected abstract void OnUpdate(float factor);

    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        var comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.style = Style.Once;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.enabled = true;
        return comp;
    }

    protected void Finish()
    {
        if (duration > 0f) return;
        mFactor = 1f;
        OnUpdate(1f);
        enabled = false;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        var comp = Begin<TweenScale>(go, duration);
        comp.from = go.transform.localScale;
        comp.to = scale;
        comp.Finish();
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var comp = Begin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        comp.Finish();
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    /// <summary>
    /// The body is empty in this stub, whereas NGUI's TweenAlpha sets the alpha of its widget or
    /// panel here.
    /// </summary>
    protected override void OnUpdate(float factor)
    {
    }
}
