// Stands in for the Unity engine's Time: the clock that EngineHost.Frame moves by FrameStep * timeScale each frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time;
        internal static int s_frameCount;

        public static float time => (float)s_time;
        public static float deltaTime => EngineHost.FrameStep * timeScale;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => s_frameCount;
    }
}
