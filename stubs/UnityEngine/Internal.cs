// Stand-in for the engine's UnityEngine.Internal namespace, which the game imports but uses nothing from.
namespace UnityEngine.Internal { }
