/*
 * Reports the current platform, which is always Platform.VK.
 */
using TorriRex.Common.Net;

namespace UnityClient.Network.PlatformHandlers
{
    public static class PlatformManager
    {
        public static Platform GetCurrentPlatform()
        {
            return Platform.VK;
        }
    }
}
