/*
 * Shared static tint colours: white, cyan, and cyan at quarter alpha.
 */
using UnityEngine;

namespace Unity.Utils
{
    public static class ClientUtils
    {
        public static Color ColorNormal = Color.white;
        public static Color ColorInactive = Color.cyan;
        public static Color ColorAnavilable = new Color(0f, 1f, 1f, 0.25f);
    }
}
