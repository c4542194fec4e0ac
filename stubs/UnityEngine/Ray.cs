// Stand-in for UnityEngine.Ray and RaycastHit (the Unity engine is not available here).
namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_direction;
        public Vector3 origin;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_direction = direction.normalized; }
        public Vector3 direction { get => m_direction; set => m_direction = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + m_direction * distance;
        public override string ToString() => $"Origin: {origin}, Dir: {m_direction}";
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        /// <summary>
        /// The collider's transform; Unity gives an attached Rigidbody's transform first.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
    }
}
