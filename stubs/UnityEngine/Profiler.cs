// Stand-in for UnityEngine.Profiler (memory figures come from the .NET runtime) and UnityEngine.Terrain (no terrain is ever active).
using System;

namespace UnityEngine
{
    public static class Profiler
    {
        public static bool enabled { get; set; }
        public static uint GetTotalAllocatedMemory() => (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false));
        public static uint GetTotalReservedMemory() => (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes);
        public static uint GetMonoUsedSize() => GetTotalAllocatedMemory();
        public static uint GetMonoHeapSize() => GetTotalReservedMemory();
    }

    public sealed class Terrain : Behaviour
    {
        public static Terrain activeTerrain => null;
        public float SampleHeight(Vector3 worldPosition) => transform.position.y;
    }
}
