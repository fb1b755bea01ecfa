// Stand-in for the Unity engine: Time. Game time advances one fixed step (EngineHost.FrameTime) per frame.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static int s_FrameCount;
		internal static Stopwatch s_Clock = Stopwatch.StartNew();
		static float s_LastRealtime;
		static float s_TimeScale = 1f;

		public static float time { get { return (float)s_Time; } }
		public static float deltaTime { get { return EngineHost.FrameTime * s_TimeScale; } }
		public static int frameCount { get { return s_FrameCount; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		// The larger of real time and unscaled game time since the start (or the last EngineHost.Reset), never going back.
		public static float realtimeSinceStartup
		{
			get
			{
				float t = (float)System.Math.Max(s_Clock.Elapsed.TotalSeconds, s_UnscaledTime);
				if (t > s_LastRealtime) s_LastRealtime = t;
				return s_LastRealtime;
			}
		}

		internal static void Advance()
		{
			s_Time += EngineHost.FrameTime * s_TimeScale;
			s_UnscaledTime += EngineHost.FrameTime;
			s_FrameCount++;
		}

		internal static void Reset()
		{
			s_Time = 0;
			s_UnscaledTime = 0;
			s_FrameCount = 0;
			s_TimeScale = 1f;
			s_LastRealtime = 0f;
			s_Clock = Stopwatch.StartNew();
		}
	}
}
