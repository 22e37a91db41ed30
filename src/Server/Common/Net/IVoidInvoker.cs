namespace Common.Net
{
    /// <summary>Sends a call without reply: method id, interface id, target object, arguments.</summary>
    public interface IVoidInvoker
    {
        void Invoke(int command, int kind, Nexus.ObjectId id, Nexus.IByteView data);
    }
}
