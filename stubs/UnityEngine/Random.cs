// Stand-in for UnityEngine.Random (the Unity engine is not available here): backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random s_rng = new System.Random();

        public static void InitState(int seed) { s_rng = new System.Random(seed); }
        /// <summary>An int in [min, max); max when max &lt;= min.</summary>
        public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
        /// <summary>A float in [min, max].</summary>
        public static float Range(float min, float max) => min + (max - min) * value;
        public static float value => (float)(s_rng.Next(0, 0x1000001) / (double)0x1000000);
        public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
        public static Vector2 insideUnitCircle { get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
        public static Vector3 onUnitSphere { get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-6f); return v.normalized; } }
    }
}
