/*
 * Extension overloads that forward a byte view, or a whole array, to SendData as data, offset and
 * count.
 */
namespace Common.Net
{
    public static class DataSenderUtils
    {
        public static void SendData(this IDataSender sender, Nexus.IByteView view)
        {
            sender.SendData(view.Data, view.Offset, view.Count);
        }

        public static void SendData(this IDataSender sender, byte[] data)
        {
            sender.SendData(data, 0, data.Length);
        }
    }
}
