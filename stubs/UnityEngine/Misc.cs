// Stand-in for the Unity engine: UnityEngine.Profiling.Profiler (figures from the .NET runtime) and UnityEngine.Assertions.Assert.
using System;

namespace UnityEngine.Profiling
{
	public static class Profiler
	{
		static uint U(long v) { return (uint)Math.Clamp(v, 0, uint.MaxValue); }
		public static uint usedHeapSize { get { return U(Environment.WorkingSet); } }
		public static uint GetMonoUsedSize() { return U(GC.GetTotalMemory(false)); }
		public static uint GetMonoHeapSize() { return U(Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false))); }
		public static uint GetTotalAllocatedMemory() { return U(Environment.WorkingSet); }
		public static uint GetTotalReservedMemory() { using (var p = System.Diagnostics.Process.GetCurrentProcess()) return U(Math.Max(p.PrivateMemorySize64, Environment.WorkingSet)); }
	}
}

namespace UnityEngine.Assertions
{
	// As in Unity 5 (raiseExceptions off): a failed assertion logs an error.
	public static class Assert
	{
		public static void IsNotNull(object value)
		{
			if (value is Object o ? o == null : value == null) Debug.LogError("Assertion failed. Value was Null.");
		}
	}
}
