// Stand-in for Unity's Time: game time advances 1/60 s per engine frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time;
        internal static int s_frame;

        public static float time
        {
            get { return (float)s_time; }
        }

        public static float deltaTime
        {
            get { return EngineHost.FrameTime; }
        }

        // Nothing runs in real time here: the time since start is the game time.
        public static float realtimeSinceStartup
        {
            get { return (float)s_time; }
        }
    }
}
