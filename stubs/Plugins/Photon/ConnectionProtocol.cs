// Stand-in for Photon's client library (namespace ExitGames.Client.Photon): TutorialSceneManager imports the
// namespace and names nothing from it, so its ConnectionProtocol enum is here empty, so that the namespace exists.
namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte
    {
    }
}
