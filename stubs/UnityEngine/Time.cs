// Stand-in for UnityEngine.Time: the clock moves on by a fixed step every frame.
namespace UnityEngine
{
	public static class Time
	{
		public const float Step = 1f / 60f;

		public static float time { get; private set; }
		public static float deltaTime
		{
			get { return Step * timeScale; }
		}
		/// <summary>The frame step is fixed, so the smoothed delta is the delta itself.</summary>
		public static float smoothDeltaTime
		{
			get { return deltaTime; }
		}
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void NextFrame()
		{
			frameCount++;
			time += deltaTime;
			realtimeSinceStartup += Step;
		}

		internal static void Reset()
		{
			time = 0f;
			realtimeSinceStartup = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
