// Stand-in for FingerGestures' global settings: the filter that decides whether a touch at a screen position
// is for the gesture recognizers (e.g. not over the UI).
using UnityEngine;

public static class FingerGestures
{
    public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);

    public static GlobalTouchFilterDelegate GlobalTouchFilter;
}
