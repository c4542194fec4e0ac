// Stand-in for UnityEngine.Screen (the Unity engine is not available here): a fixed window size the player may set.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }
}
