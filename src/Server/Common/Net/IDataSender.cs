/*
 * Sends count bytes of data, starting at offset, to the other side.
 */
namespace Common.Net
{
    public interface IDataSender
    {
        void SendData(byte[] data, int offset, int count);
    }
}
