// Stand-in for NGUI's controls: UIButtonColor/UIButton (state, enabled state, onClick delegates run on a click),
// UIImageButton, UIToggle (checked state), UIProgressBar/UISlider (value 0..1, onChange delegates run on a change; a
// press on a slider sets its value at the pressed point).
// A click reaches them as Unity's "OnClick" message (see UICamera.Click), or by calling OnClick() directly.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public Color hover = Color.white;
    public Color pressed = Color.grey;

    public State state { get; set; }

    public virtual bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            var col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            var col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
            else enabled = value;
            state = value ? State.Normal : State.Disabled;
        }
    }

    protected virtual void OnHover(bool isOver)
    {
        if (isEnabled) state = isOver ? State.Hover : State.Normal;
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (isEnabled) state = isPressed ? State.Pressed : State.Normal;
    }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UIImageButton : MonoBehaviour
{
    public bool isEnabled
    {
        get
        {
            var col = GetComponent<Collider>();
            return enabled && (col == null || col.enabled);
        }
        set
        {
            var col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
            else enabled = value;
        }
    }
}

public class UIToggle : MonoBehaviour
{
    public bool value;

    public void OnClick()
    {
        if (enabled) value = !value;
    }
}

public class UIProgressBar : MonoBehaviour
{
    float mValue = 1f;
    [SerializeField] UISprite mFG;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public UIWidget foregroundWidget { get { return mFG; } }

    // The foreground shows the value as its fill; a change of an active bar's value runs its onChange.
    public float value
    {
        get { return mValue; }
        set
        {
            var before = mValue;
            mValue = Mathf.Clamp01(value);
            if (mFG != null) mFG.fillAmount = mValue;
            if (mValue != before && isActiveAndEnabled) EventDelegate.Execute(onChange);
        }
    }
}

public class UISlider : UIProgressBar
{
    // A press (a finger put down on it) sets the value at the pressed point (the UI camera's last hit): 0 at the
    // foreground's left edge, 1 at its right edge.
    void OnPress(bool pressed)
    {
        var fg = foregroundWidget;
        if (pressed && fg != null) value = fg.transform.InverseTransformPoint(UICamera.lastHit.point).x / fg.width + 0.5f;
    }
}
