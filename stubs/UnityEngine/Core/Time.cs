// Stands in for the Unity engine: frame time, advanced by Engine.Step.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch sClock = Stopwatch.StartNew();

		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }

		// There is one scene, loaded at the start.
		public static float timeSinceLevelLoad
		{
			get { return time; }
		}

		public static int frameCount { get; internal set; }

		public static float realtimeSinceStartup
		{
			get { return (float)sClock.Elapsed.TotalSeconds; }
		}
	}
}
