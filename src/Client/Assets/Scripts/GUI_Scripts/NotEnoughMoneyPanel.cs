/*
 * Shows a localised not-enough-money message, set once in Awake when the label is assigned, and
 * exposes Open and Hide to toggle its active state.
 */
using TMPro;
using UnityEngine;
using Unity.Localization;

namespace UnityClient.GUI_Scripts
{
public class NotEnoughMoneyPanel : MonoBehaviour
{
[SerializeField]
private TextMeshPro _label;

void Awake()
{
    if (_label)
        _label.text = LangUtils.Lang("Entries.NotEnoughMoney");
}

public void Open()
{
    GUIUtils.SetActive(true, this);
}

public void Hide()
{
    GUIUtils.SetActive(false, this);
}
}
}
