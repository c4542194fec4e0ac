// Stand-in for UnityEngine.GameObject (the Unity engine is not available here): a node of the scene tree with its
// components, name, tag, layer and active state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool m_dontDestroyOnLoad;
        internal bool m_isPrefabAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every object here starts with a RectTransform, unlike Unity, where a new GameObject
            // gets a plain Transform.
            var t = new RectTransform();
            t.m_gameObject = this;
            m_components.Add(t);
            Engine.Register(this);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var c in components) AddComponent(c);
        }

        public Transform transform => (Transform)m_components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is taken as a tag here, unlike Unity, which throws when the tag is not
        /// defined.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy => m_activeSelf && !m_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool isStatic { get; set; }
        /// <summary>
        /// Always the active scene in this stub, unlike Unity, where it is the scene the object
        /// belongs to.
        /// </summary>
        public UnityEngine.SceneManagement.Scene scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene();
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.OnActiveChanged(this, now);
        }
        [Obsolete] public bool active { get => activeSelf; set => SetActive(value); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.AddComponent(this, type, true);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            // A missing built-in component type is added and returned here, unlike Unity, where
            // GetComponent gives null for a component the object lacks.
            var c = m_components.FirstOrDefault(x => type.IsInstanceOfType(x) && !x.m_destroyed);
            // One Selectable to an object, as in Unity: a widget of another kind is absent and comes back null.
            if (c == null && Engine.IsBuiltIn(type) && !(typeof(UI.Selectable).IsAssignableFrom(type) && GetComponents<UI.Selectable>().Length > 0)) c = AddComponent(type);
            return c;
        }
        public Component GetComponent(string type) => m_components.FirstOrDefault(x => x.GetType().Name == type && !x.m_destroyed);
        public T[] GetComponents<T>() => m_components.Where(x => x is T && !x.m_destroyed).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public Component[] GetComponents(Type type) => m_components.Where(x => type.IsInstanceOfType(x) && !x.m_destroyed).ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(transform, includeInactive, list);
            return list.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        static void Collect<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            list.AddRange(t.gameObject.GetComponents<T>());
            foreach (var c in t.m_children.ToList()) Collect(c, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponents<T>().FirstOrDefault();
                if (c != null) return c;
            }
            return default;
        }
        /// <summary>
        /// includeInactive is ignored here, so inactive parents are always searched, unlike Unity,
        /// which skips them unless it is true.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string method) => SendMessage(method, null);
        public void SendMessage(string method, object value) { foreach (var c in m_components.OfType<MonoBehaviour>().ToList()) Engine.Invoke(c, method, value); }
        public void SendMessage(string method, object value, SendMessageOptions options) => SendMessage(method, value);
        public void BroadcastMessage(string method, object value = null)
        {
            foreach (var c in GetComponentsInChildren<MonoBehaviour>(false)) Engine.Invoke(c, method, value);
        }

        /// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split('/');
                foreach (var root in Engine.Roots().Where(r => r.name == parts[0] && r.activeInHierarchy))
                {
                    var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Engine.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.AllObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>(); go.AddComponent<MeshRenderer>();
            // Only Sphere gets a SphereCollider and every other shape a BoxCollider, unlike Unity,
            // which gives Capsule and Cylinder a CapsuleCollider and Plane and Quad a
            // MeshCollider.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>(); else go.AddComponent<BoxCollider>();
            return go;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
