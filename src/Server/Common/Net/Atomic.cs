using System.Threading;

namespace Common.Nexus
{
    /// <summary>Reads and writes of flags shared between the network threads and the main loop.</summary>
    public static class Atomic
    {
        public static int Read(ref int location)
        {
            return Volatile.Read(ref location);
        }

        public static void Write(ref int location, int value)
        {
            Volatile.Write(ref location, value);
        }
    }
}
