using Common.Nexus;

namespace Common.Net
{
    /// <summary>Public info about an object (kind 1: user), serialized by the kind's writer.</summary>
    public interface IInformerEventsBase
    {
        void Info(int kind, ObjectId id, byte[] data);
    }
}
