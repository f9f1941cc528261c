// Stand-in for Unity's Time: real time since the start, and the last frame's length.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static float frameStart;

		public static float deltaTime;

		public static float realtimeSinceStartup
		{
			get { return (float)clock.Elapsed.TotalSeconds; }
		}

		internal static void NextFrame()
		{
			deltaTime = realtimeSinceStartup - frameStart;
			frameStart += deltaTime;
		}
	}
}
