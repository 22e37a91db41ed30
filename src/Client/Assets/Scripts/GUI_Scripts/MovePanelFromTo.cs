/*
 * On each click, tweens three panels over one second to either their To positions or their From
 * positions, alternating between the two sets.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
public class MovePanelFromTo : MonoBehaviour
{
#region Fields
public GameObject Panel;
public GameObject RightPanel;
public GameObject PersPanel;
public Vector3 From;
public Vector3 To;
public Vector3 FromRight;
public Vector3 ToRight;
public Vector3 FromPers;
public Vector3 ToPers;
private bool Opened = true;
#endregion

#region Unity lifecycle
void Start()
{
    // Start resets Opened to false, so the first click moves the panels to To, ToPers and ToRight.
    Opened = false;
}

void OnClick()
{
    if (!Opened)
    {
        Debug.Log("Close");
        TweenPosition.Begin(Panel, 1f, To);
        TweenPosition.Begin(PersPanel, 1f, ToPers);
        TweenPosition.Begin(RightPanel, 1f, ToRight);
        Opened = true;
    }
    else
    {
        Debug.Log("Open");
        TweenPosition.Begin(Panel, 1f, From);
        TweenPosition.Begin(PersPanel, 1f, FromPers);
        TweenPosition.Begin(RightPanel, 1f, FromRight);
        Opened = false;
    }
}
#endregion
}
}
