// Stand-in for the Unity engine's player loop (the Unity engine is not available here). It keeps every live object,
// sends the MonoBehaviour messages in Unity's order, runs coroutines and Invoke timers, destroys objects at the end of
// the frame, loads scenes, clones object trees for Instantiate, and plays the part of scene and prefab data: a
// component's empty inspector fields of object type are filled with new child objects, asset fields with blanks,
// and, as Unity's serialization does, null strings, lists, arrays and serializable classes with empty ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, whose player loop runs by itself, nothing moves here until Step is called:
    /// Time, messages, coroutines, Invoke timers, delayed destroys and scene loads all wait for it.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> s_destroyQueue = new List<(Object, float)>();
        static readonly List<Invocation> s_invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<Action> s_endOfFrame = new List<Action>();
        static readonly HashSet<MonoBehaviour> s_coroutineOwners = new HashSet<MonoBehaviour>();

        class Invocation { public MonoBehaviour mb; public string method; public float at; public float repeat; }

        /// <summary>Raised once a frame after LateUpdate; stand-ins that animate (tweens) hook in here.</summary>
        public static event Action OnFrame;

        // ---- registry ----
        internal static void Register(GameObject go) => s_objects.Add(go);
        public static IEnumerable<GameObject> AllObjects() => s_objects.Where(g => !g.m_destroyed && !g.m_isPrefabAsset).ToList();
        public static IEnumerable<GameObject> Roots() => AllObjects().Where(g => g.transform.parent == null);
        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject)) return AllObjects().Where(g => g.activeInHierarchy);
            return AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components)
                .Where(c => type.IsInstanceOfType(c) && !c.m_destroyed && (!(c is Behaviour b) || b.enabled));
        }
        /// <summary>The active instance of a type, as a button wired in the editor would reach it.</summary>
        public static Object FindActive(Type type) => FindObjects(type).FirstOrDefault();

        internal static bool IsBuiltIn(Type t) => t.Assembly == typeof(Engine).Assembly && t.Namespace?.StartsWith("UnityEngine") == true && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract
            && t != typeof(Transform) && t != typeof(RectTransform);

        // ---- messages ----
        static MethodInfo Method(Type t, string name)
        {
            if (s_methods.TryGetValue((t, name), out var m)) return m;
            for (var tt = t; tt != null && tt != typeof(MonoBehaviour) && m == null; tt = tt.BaseType)
                m = tt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsAbstract);
            return s_methods[(t, name)] = m;
        }
        internal static object Invoke(MonoBehaviour mb, string name, object arg = null)
        {
            var m = Method(mb.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
        static void Send(MonoBehaviour mb, string name, object arg = null) { if (!mb.m_destroyed) Invoke(mb, name, arg); }

        // ---- components ----
        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return go.transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            go.m_components.Add(c);
            if (fill) FillInspectorFields(c, new HashSet<Type>());
            if (c is MonoBehaviour mb && go.activeInHierarchy) { mb.m_awoken = true; Send(mb, "Awake"); if (mb.enabled && !mb.m_destroyed) Send(mb, "OnEnable"); }
            return c;
        }

        static readonly Stack<Type> s_filling = new Stack<Type>();
        internal static void FillInspectorFields(Component c, HashSet<Type> _)
        {
            var type = c.GetType();
            if (type.Assembly == typeof(Engine).Assembly) return;
            s_filling.Push(type);
            try
            {
                foreach (var f in InspectorFields(type))
                {
                    if (f.GetValue(c) is Object existing && existing) continue;
                    var ft = f.FieldType;
                    if (ft == typeof(GameObject))
                    {
                        var go = Child(c, f.Name);
                        f.SetValue(c, go);
                    }
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
                    {
                        if (s_filling.Contains(ft)) continue;
                        var go = Child(c, f.Name);
                        f.SetValue(c, ft == typeof(Transform) || ft == typeof(RectTransform) ? go.transform : go.GetComponent(ft) ?? AddComponent(go, ft, true));
                    }
                    else if (f.GetValue(c) != null) continue;
                    else if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        var asset = (Object)Activator.CreateInstance(ft);
                        asset.name = f.Name;
                        f.SetValue(c, asset);
                    }
                }
            }
            finally { s_filling.Pop(); }
        }
        static GameObject Child(Component c, string fieldName)
        {
            bool prefab = fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            var go = new GameObject(fieldName);
            // Unity leaves an unassigned prefab field null; here a field whose name contains
            // "prefab", in any letter case, gets a new inactive object outside every hierarchy. It
            // is marked as a prefab asset, so AllObjects and Live skip it while Instantiate can
            // still clone it.
            if (prefab) { go.m_isPrefabAsset = true; go.m_activeSelf = false; }
            else go.transform.SetParent(c.transform, false);
            return go;
        }
        internal static IEnumerable<FieldInfo> InspectorFields(Type type)
        {
            for (var t = type; t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Unity still serializes HideInInspector fields and only hides them from the
                    // inspector, so a null string or list in one would become empty there; here
                    // such fields are skipped and stay null.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(HideInInspector))) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    yield return f;
                }
        }

        // ---- active state ----
        internal static void OnActiveChanged(GameObject go, bool active)
        {
            foreach (var c in go.m_components.ToList())
            {
                if (c is MonoBehaviour mb && !mb.m_destroyed)
                {
                    if (active)
                    {
                        if (!mb.m_awoken) { mb.m_awoken = true; Send(mb, "Awake"); }
                        if (mb.enabled) Send(mb, "OnEnable");
                    }
                    else
                    {
                        if (mb.enabled) Send(mb, "OnDisable");
                        foreach (var co in mb.m_coroutines) co.m_done = true;
                    }
                }
            }
            foreach (var child in go.transform.m_children.ToList())
                if (child.gameObject.m_activeSelf) OnActiveChanged(child.gameObject, active);
        }
        internal static void OnEnabledChanged(Behaviour b, bool enabled)
        {
            if (b is MonoBehaviour mb) Send(mb, enabled ? "OnEnable" : "OnDisable");
        }

        // ---- destroy ----
        internal static void ScheduleDestroy(Object obj, float t) => s_destroyQueue.Add((obj, Time.time + t));
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_children.ToList()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (var c in go.m_components.ToList()) DestroyComponent(c, active);
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.transform.m_parent = null;
                go.m_destroyed = true;
                s_objects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c) { DestroyComponent(c, c.gameObject.activeInHierarchy); c.gameObject.m_components.Remove(c); }
            else obj.m_destroyed = true;
        }
        static void DestroyComponent(Component c, bool active)
        {
            if (c.m_destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (active && mb.enabled) Send(mb, "OnDisable");
                if (mb.m_awoken) Send(mb, "OnDestroy");
                foreach (var co in mb.m_coroutines) co.m_done = true;
            }
            c.m_destroyed = true;
        }

        // ---- clone ----
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return original.CloneAsset();
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            clone.m_activeSelf = srcGo.m_isPrefabAsset || srcGo.m_activeSelf;
            foreach (var pair in map.ToList())
                if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
            if (parent != null) clone.transform.SetParent(parent, worldPositionStays);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            if (clone.activeInHierarchy) OnActiveChanged(clone, true);
            return original is GameObject ? clone : map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            CopyFields(src.transform, go.transform, map, typeof(Transform));
            foreach (var c in src.m_components.Skip(1).Where(c => !c.m_destroyed))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = go;
                go.m_components.Add(nc);
                map[c] = nc;
                if (c is Behaviour b) ((Behaviour)nc).m_enabled = b.m_enabled;
            }
            foreach (var child in src.transform.m_children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.m_parent = go.transform;
                go.transform.m_children.Add(cc.transform);
            }
            return go;
        }
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map, Type stopAt = null)
        {
            // Unity's Instantiate copies only serialized fields and leaves private fields without
            // SerializeField, and NonSerialized fields, at their defaults; this copies every
            // instance field of the script's own types, serialized or not, readonly ones outside
            // the engine assembly included.
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != stopAt; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && t.Assembly == typeof(Engine).Assembly) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }
        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o && map.TryGetValue(o, out var m)) return m;
            if (v is Array a && a.GetType().GetElementType() is Type et && typeof(Object).IsAssignableFrom(et))
            {
                var na = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in list) nl.Add(Remap(x, map));
                return nl;
            }
            // Arrays of non-Object elements, such as int[], and instances of serializable classes
            // come back as the same reference, so original and clone share them and a change to
            // one shows in the other; Unity's Instantiate gives the clone its own copies.
            return v;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            var co = new Coroutine(mb, routine);
            mb.m_coroutines.Add(co);
            s_coroutineOwners.Add(mb);
            Advance(co);
            return co;
        }
        static bool Waiting(Coroutine co)
        {
            switch (co.m_waitingOn)
            {
                case null: return false;
                case float until: return Time.time < until;
                case Coroutine other: return !other.m_done;
                case AsyncOperation op: return !op.isDone;
                case WaitForEndOfFrame _: return true;
                default: return false;
            }
        }
        static void Advance(Coroutine co)
        {
            co.m_waitingOn = null;
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0) { co.m_done = true; break; }
                var top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_done = true; break; }
                if (!moved) { co.m_stack.Pop(); continue; }
                var y = top.Current;
                switch (y)
                {
                    case null: co.m_waitingOn = null; return;
                    case WaitForSeconds w: co.m_waitingOn = Time.time + w.m_seconds; return;
                    case Coroutine c: co.m_waitingOn = c; return;
                    case AsyncOperation op: co.m_waitingOn = op; return;
                    case WaitForEndOfFrame eof: co.m_waitingOn = eof; return;
                    case IEnumerator nested: co.m_stack.Push(nested); continue;
                    // Any other yielded value, WaitForFixedUpdate included, leaves the coroutine
                    // to resume in the next frame's pass after Update; in Unity WaitForFixedUpdate
                    // resumes after the next FixedUpdate.
                    default: return;
                }
            }
        }
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var mb in s_coroutineOwners.ToList())
            {
                foreach (var co in mb.m_coroutines.ToList())
                {
                    if (co.m_done) continue;
                    if (endOfFrame != co.m_waitingOn is WaitForEndOfFrame) continue;
                    if (!endOfFrame && Waiting(co)) continue;
                    Advance(co);
                }
                mb.m_coroutines.RemoveAll(c => c.m_done);
                if (mb.m_coroutines.Count == 0 || mb.m_destroyed) s_coroutineOwners.Remove(mb);
            }
        }

        // ---- invoke ----
        internal static void AddInvoke(MonoBehaviour mb, string m, float t, float repeat) => s_invokes.Add(new Invocation { mb = mb, method = m, at = Time.time + t, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string m) => s_invokes.RemoveAll(i => i.mb == (object)mb && (m == null || i.method == m));
        internal static bool IsInvoking(MonoBehaviour mb, string m) => s_invokes.Any(i => i.mb == (object)mb && (m == null || i.method == m));
        static void RunInvokes()
        {
            foreach (var inv in s_invokes.Where(i => i.at <= Time.time).ToList())
            {
                if (inv.mb.m_destroyed) { s_invokes.Remove(inv); continue; }
                if (inv.repeat < 0) s_invokes.Remove(inv); else inv.at += Math.Max(inv.repeat, 1e-4f);
                if (inv.mb.isActiveAndEnabled) Send(inv.mb, inv.method);
            }
        }

        // ---- the frame ----
        /// <summary>The enabled scripts on active objects, walking the hierarchy from the roots.</summary>
        static List<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in s_objects.ToList())
                if (go.transform.m_parent == null && !go.m_isPrefabAsset) Collect(go, list);
            return list;
        }
        static void Collect(GameObject go, List<MonoBehaviour> list)
        {
            if (!go.m_activeSelf || go.m_destroyed) return;
            foreach (var c in go.m_components)
                if (c is MonoBehaviour mb && mb.m_enabled && !mb.m_destroyed && (!mb.m_started || Ticks(mb.GetType()))) list.Add(mb);
            foreach (var child in go.transform.m_children) Collect(child.gameObject, list);
        }
        static readonly Dictionary<Type, bool> s_ticks = new Dictionary<Type, bool>();
        static bool Ticks(Type t) => s_ticks.TryGetValue(t, out var b) ? b
            : s_ticks[t] = Method(t, "Update") != null || Method(t, "FixedUpdate") != null || Method(t, "LateUpdate") != null;
        static void Each(List<MonoBehaviour> live, string message)
        {
            foreach (var mb in live) if (mb.m_started && mb.isActiveAndEnabled && Method(mb.GetType(), message) != null) Send(mb, message);
        }

        /// <summary>Runs one frame of dt seconds: Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, then the end
        /// of the frame (WaitForEndOfFrame, destroys, scene loads).</summary>
        public static void Step(float dt)
        {
            // Destroys asked for between frames (a command of the player) take effect as at the end of that input's frame.
            FlushDestroys();
            Time.Advance(dt);
            var live = Live();
            foreach (var mb in live) if (!mb.m_started && mb.isActiveAndEnabled) { mb.m_started = true; Send(mb, "Start"); }
            // FixedUpdate runs exactly once per Step, whatever dt is; Unity runs it on a fixed
            // time step, so zero or several times in one frame.
            Each(live, "FixedUpdate");
            Each(live, "Update");
            RunCoroutines(false);
            RunInvokes();
            Each(live, "LateUpdate");
            OnFrame?.Invoke();
            RunCoroutines(true);
            foreach (var a in s_endOfFrame.ToList()) { s_endOfFrame.Remove(a); a(); }
            FlushDestroys();
            UnityEngine.SceneManagement.SceneManager.ProcessPending();
        }

        static void FlushDestroys()
        {
            foreach (var d in s_destroyQueue.Where(d => d.at <= Time.time).ToList()) { s_destroyQueue.Remove(d); DestroyNow(d.obj); }
        }

        /// <summary>Sends OnApplicationPause(paused) to every live script.</summary>
        static IEnumerable<MonoBehaviour> All() => AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<MonoBehaviour>()).Where(m => m.m_enabled && !m.m_destroyed).ToList();
        public static void Pause(bool paused) { foreach (var mb in All()) Send(mb, "OnApplicationPause", paused); }
        public static void Quit() { foreach (var mb in All()) Send(mb, "OnApplicationQuit"); }

        /// <summary>Destroys every object and clears all queues (a fresh start, for tests).</summary>
        public static void Reset()
        {
            foreach (var go in s_objects.ToList()) if (!go.m_destroyed && go.transform.parent == null) DestroyNow(go);
            s_objects.Clear(); s_destroyQueue.Clear(); s_invokes.Clear(); s_endOfFrame.Clear(); s_coroutineOwners.Clear();
            Time.Reset();
        }

        /// <summary>Scene loads: every root object not kept with DontDestroyOnLoad is destroyed.</summary>
        internal static void UnloadScene()
        {
            foreach (var go in Roots().ToList()) if (!go.m_dontDestroyOnLoad) DestroyNow(go);
        }
    }
}
