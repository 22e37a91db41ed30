// Stand-in for NGUI's UIInput: a text field. While selected it takes the typed characters (Input.inputString,
// backspace deletes) at the cursor; its value is shown by its label.
using UnityEngine;

/// <summary>
/// Takes typed text while selected. Unlike NGUI's UIInput, it has no validation, character limit or
/// onChange/onSubmit delegates, so a change notifies nobody.
/// </summary>
public class UIInput : MonoBehaviour
{
    public static UIInput selection;

    [SerializeField] UILabel mLabel;
    public bool selectAllTextOnFocus = true;
    public int cursorPosition;
    string mValue = "";

    public UILabel label { get { return mLabel; } set { mLabel = value; } }

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value ?? "";
            cursorPosition = mValue.Length;
            if (mLabel != null) mLabel.text = mValue;
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (value) selection = this;
            else if (selection == this) selection = null;
        }
    }

    void Update()
    {
        if (!isSelected) return;
        var typed = Input.inputString;
        if (string.IsNullOrEmpty(typed)) return;
        var text = mValue;
        int cursor = Mathf.Clamp(cursorPosition, 0, text.Length);
        foreach (char c in typed)
        {
            if (c == '\b')
            {
                if (cursor > 0) text = text.Remove(--cursor, 1);
            }
            else if (c >= ' ')
                text = text.Insert(cursor++, c.ToString());
        }
        value = text;
        cursorPosition = cursor;
    }

    void OnDisable()
    {
        isSelected = false;
    }
}
