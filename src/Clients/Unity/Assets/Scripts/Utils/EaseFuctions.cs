/*
 * Back-out easing from b toward b+c over duration d: it overshoots the end and then settles on it.
 */
namespace Unity.Utils
{
    public class EaseFuctions
    {
        public static float BackEaseOut(float t, float b, float c, float d)
        {
            const float s = 1.70158f;
            return c*((t = t/d - 1)*t*((s + 1)*t + s) + 1) + b;
        }
    }
}
