// Stand-in for Unity's Profiler memory counters, read from the .NET runtime.
using System;

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static uint usedHeapSize
        {
            get { return (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes); }
        }

        public static long GetTotalReservedMemoryLong()
        {
            return GC.GetGCMemoryInfo().TotalCommittedBytes;
        }
    }
}
