// Stand-in for Photon's client library (namespace ExitGames.Client.Photon): the transport protocol choice.
namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1 }
}
