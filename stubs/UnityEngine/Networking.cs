// Stand-in for UNET's low-level transport (UnityEngine.Networking.NetworkTransport): no UNET server exists here,
// so a connection attempt is answered, on the next Receive, by a disconnect; sending fails.
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public enum QosType { Unreliable, UnreliableFragmented, UnreliableSequenced, Reliable, ReliableFragmented, ReliableSequenced, StateUpdate, ReliableStateUpdate, AllCostDelivery }
    public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing, BroadcastEvent }
    public enum NetworkError { Ok, WrongHost, WrongConnection, WrongChannel, NoResources, BadMessage, Timeout, MessageToLong, WrongOperation, VersionMismatch, CRCMismatch, DNSFailure }

    public class GlobalConfig
    {
        public ushort MaxPacketSize { get; set; } = 2000;
    }

    public class ConnectionConfig
    {
        readonly List<QosType> channels = new List<QosType>();
        public byte AddChannel(QosType value) { channels.Add(value); return (byte)(channels.Count - 1); }
    }

    public class HostTopology
    {
        public HostTopology(ConnectionConfig defaultConfig, int maxDefaultConnections) { }
    }

    public static class NetworkTransport
    {
        static int hosts, connections;
        static readonly Queue<(int host, int connection)> failed = new Queue<(int, int)>();

        public static void Init() { }
        public static void Init(GlobalConfig config) { }
        public static int AddHost(HostTopology topology, int port) => ++hosts;
        public static int AddHost(HostTopology topology) => ++hosts;
        public static int Connect(int hostId, string address, int port, int exceptionConnectionId, out byte error)
        {
            error = (byte)NetworkError.Ok;
            int id = ++connections;
            failed.Enqueue((hostId, id));
            return id;
        }
        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            error = (byte)NetworkError.WrongConnection;
            return false;
        }
        public static bool Disconnect(int hostId, int connectionId, out byte error)
        {
            error = (byte)NetworkError.Ok;
            return true;
        }
        public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            channelId = 0; receivedSize = 0;
            if (failed.Count > 0)
            {
                var f = failed.Dequeue();
                hostId = f.host; connectionId = f.connection; error = (byte)NetworkError.Timeout;
                return NetworkEventType.DisconnectEvent;
            }
            hostId = -1; connectionId = -1; error = (byte)NetworkError.Ok;
            return NetworkEventType.Nothing;
        }
    }
}
