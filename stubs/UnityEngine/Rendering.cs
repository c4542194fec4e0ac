// Stand-in for Unity's renderers (the Unity engine is not available here): plain state holders.
namespace UnityEngine
{
    public partial class Renderer : Component { }
    public partial class MeshRenderer : Renderer { }
    public partial class MeshFilter : Component { }
}
