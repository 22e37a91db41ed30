namespace Model.Types
{
    public static class ObjectInfoUtils
    {
        public static bool Valid(this IObjectInfo info)
        {
            return info != null && info.Id.Valid;
        }
    }
}
