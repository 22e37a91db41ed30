namespace Common.Utils
{
    /// <summary> Date and time helpers; the effect scripts (BackSideTrail, BulletController) import it under this name and call none of its members yet. </summary>
    public static class DateTimeUtils
    {
    }
}
