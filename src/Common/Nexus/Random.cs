namespace Common.Nexus
{
    /// <summary>The shared random source of the model (drops, crits, spawn points).</summary>
    public static class Random
    {
        private static readonly System.Random Source = new System.Random();

        public static double NextDouble()
        {
            lock (Source) return Source.NextDouble();
        }

        public static int Next(int max)
        {
            lock (Source) return Source.Next(max);
        }
    }
}
