// Stand-in for the Unity engine (UnityEngine): simulated time, which moves only when the host runs a frame.
namespace UnityEngine
{
	public static class Time
	{
		static float s_TimeScale = 1f;

		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value; }
		}

		internal static void Advance(float realDelta)
		{
			frameCount++;
			unscaledDeltaTime = realDelta;
			realtimeSinceStartup += realDelta;
			// Not capped: Unity limits deltaTime to Time.maximumDeltaTime, but here a whole long
			// frame counts.
			deltaTime = realDelta * s_TimeScale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			s_TimeScale = 1f;
			fixedDeltaTime = 0.02f;
			deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}
}
