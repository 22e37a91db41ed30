/*
 * Sets localized text on whichever text components sit on the same object. Set checks a Text, a
 * UILabel and a TextMeshPro separately and writes the string to each one it finds; if none exists,
 * it does nothing.
 */
using TMPro;
using Unity.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace UnityClient.Other_Scripts
{
    public class UiLangNGUI : UiLang
    {
        protected override void Set(string v)
        {
            
            Text textBlock = GetComponent<Text>();
            if (textBlock != null)
                textBlock.text = v;
            
            UILabel myLabel = GetComponent<UILabel>();
            if (myLabel != null)
                myLabel.text = v;

            TextMeshPro myNewLabel = GetComponent<TextMeshPro>();
            if (myNewLabel != null)
                myNewLabel.text = v;
        }
    }
}
