// Stands in for the Unity engine: frame time, advanced by Engine.Step.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		static readonly Stopwatch sClock = Stopwatch.StartNew();
		static float sTimeScale = 1f;

		public static float time { get; internal set; }

		public static float deltaTime { get; internal set; }

		public static float timeSinceLevelLoad
		{
			get { return time - Engine.sLevelLoadTime; }
		}

		public static int frameCount { get; internal set; }

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return sTimeScale; }
			set { sTimeScale = value < 0f ? 0f : value; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)sClock.Elapsed.TotalSeconds; }
		}
	}
}
