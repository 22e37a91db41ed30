/*
 * Extension that returns a copy of a Color with only its alpha replaced.
 */
using UnityEngine;

namespace Unity.Utils
{
    public static class ColorUtils
    {
        public static Color ChangeAlpha(this Color c, float alpha)
        {
            return new Color(c.r, c.g, c.b, alpha);
        }
    }
}
