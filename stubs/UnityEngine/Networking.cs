// Stand-in for UNET's low-level transport (UnityEngine.Networking.NetworkTransport), which UnityConnector calls:
// no UNET server exists here, so a connection is never answered and sending fails.
namespace UnityEngine.Networking
{
    public enum QosType { Reliable }
    public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing }
    public enum NetworkError { Ok }

    public class GlobalConfig
    {
        public ushort MaxPacketSize { get; set; } = 2000;
    }

    public class ConnectionConfig
    {
        byte channels;
        public byte AddChannel(QosType value) => channels++;
    }

    public class HostTopology
    {
        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections) { }
    }

    public static class NetworkTransport
    {
        static int hosts, connections;

        public static void Init(GlobalConfig config) { }
        public static int AddHost(HostTopology topology, int port) => ++hosts;
        public static int Connect(int hostId, string address, int port, int exceptionConnectionId, out byte error)
        {
            error = 0;
            return ++connections;
        }
        /// <summary>
        /// Send always returns false here while leaving error at 0, the value the real
        /// NetworkTransport uses for Ok, so callers see failure with no error code.
        /// </summary>
        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            error = 0;
            return false;
        }
        public static bool Disconnect(int hostId, int connectionId, out byte error)
        {
            error = 0;
            return true;
        }
        public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            hostId = -1; connectionId = -1; channelId = 0; receivedSize = 0; error = 0;
            return NetworkEventType.Nothing;
        }
    }
}
