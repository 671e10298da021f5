// Stand-in for Unity's Debug and Time (engine not on these machines): logs go to stdout; time is
// simulated, a fixed step per frame.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly object gate = new object();

        public static void Log(object message)
        {
            lock (gate) Console.Out.WriteLine(message);
        }

        public static void LogError(object message) { Log("Error: " + message); }

        public static void LogException(Exception e)
        {
            EngineHost.exceptions++;
            Log("Exception: " + e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Time
    {
        public const float step = 1f / 30f;
        public static float timeScale = 1f;
        public static float time;
        public static float unscaledTime;
        public static int frameCount;
        public static float deltaTime { get { return step * timeScale; } }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
    }
}
