/*
 * Resolves the game server host from DevelopManager settings. The selected ServerIp picks a fixed
 * address, Custom returns DevelopManager.CustomServerAdress, and any unlisted value falls back to
 * the local machine. Only Test depends on the platform, using a host name for WebGL over Https.
 */
using UnityClient.Managers;

namespace UnityClient.Network
{
    public static class NetworkSettings
    {
        /// <summary>
        /// Recomputed on every read, so a changed ServerIp or protocol takes effect on the next
        /// access.
        /// </summary>
        public static string Server
        {
            get {
                var wwwProtocol = DevelopManager.CurrentPlatform == Configs.TargetPlatform.WebGL && DevelopManager.Protocol == DevelopManager.ProtocolType.Https;
                switch (DevelopManager.Instance.ServerIp)
                {
                    case ServerIp.Test:
                        return wwwProtocol ? "debug.gameservice.example":"203.0.113.10";
                    case ServerIp.TestObsolete:
                        return "203.0.113.11";
                    case ServerIp.Release:
                        return "release.gameservice.example";
                    case ServerIp.MahtanWin:
                        return "127.0.0.1";
                    case ServerIp.Gustos:
                        return "192.168.1.62";
                    case ServerIp.Gangrad:
                        return "192.168.43.228";
                    case ServerIp.Custom:
                        return DevelopManager.CustomServerAdress;
                    default:
                        return "127.0.0.1";
                }
            }
        }
    }
}
