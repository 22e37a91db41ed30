/*
 * Valid() is false for a null info; otherwise it returns the id's own Valid flag.
 */
namespace Model.Types
{
    public interface IObjectInfo
    {
        Common.Nexus.ObjectId Id { get; }
    }

    public static class ObjectInfoUtils
    {
        public static bool Valid(this IObjectInfo info)
        {
            return info != null && info.Id.Valid;
        }
    }
}
