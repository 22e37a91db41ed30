namespace TorriRex.Model.Net {
    /// <summary>Codes of the server's plain packets (not interface events).</summary>
    public static class PacketType {
        public const int BugReport = 1;
    }
}
