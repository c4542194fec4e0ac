// Stand-in for UnityEngine.Gizmos (the Unity engine is not available here): editor drawing, kept as settings only.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
