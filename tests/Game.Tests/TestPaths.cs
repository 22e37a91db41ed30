using System.IO;
using System.Runtime.CompilerServices;

namespace Game.Tests
{
    internal static class TestPaths
    {
        // the game's src/Resources, wherever the tests are built
        public static string ResourcesFolder([CallerFilePath] string here = "")
            => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "src", "Resources"));
    }
}
