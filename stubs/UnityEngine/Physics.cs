// Stand-in for Unity's physics (the Unity engine is not available here).
namespace UnityEngine
{
    public partial class Collider : Component { }
    public partial class SphereCollider : Collider { }
    public partial class BoxCollider : Collider { }
}
