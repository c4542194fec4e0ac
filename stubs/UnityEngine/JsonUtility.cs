// Stand-in for UnityEngine.JsonUtility (the Unity engine is not available here): like Unity, it writes and reads the
// serialized fields of an object (public or [SerializeField], not [NonSerialized]), not its properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => obj == null ? "" : ToNode(obj).ToJsonString();
        public static object FromJson(string json, Type type) => FromNode(JsonNode.Parse(json), type);

        /// <summary>
        /// GetFields does not return private fields declared in a base class, so inherited
        /// [SerializeField] private fields are skipped here, unlike Unity, which serializes them.
        /// </summary>
        static IEnumerable<FieldInfo> Fields(Type t) => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly);

        static JsonNode ToNode(object v)
        {
            switch (v)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case IConvertible c when v.GetType().IsPrimitive: return JsonValue.Create(c.ToInt64(null));
                case IList list: return new JsonArray(list.Cast<object>().Select(ToNode).ToArray());
            }
            var o = new JsonObject();
            foreach (var f in Fields(v.GetType())) o[f.Name] = ToNode(f.GetValue(v));
            return o;
        }

        static object FromNode(JsonNode n, Type t)
        {
            if (n == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return n.GetValue<string>();
            if (t == typeof(bool)) return n.GetValue<bool>();
            if (t.IsEnum) return Enum.ToObject(t, n.GetValue<long>());
            if (t.IsPrimitive) return Convert.ChangeType(n.GetValue<double>(), t);
            if (t.IsArray || typeof(IList).IsAssignableFrom(t))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = n.AsArray().Select(x => FromNode(x, et)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < a.Length; i++) a.SetValue(items[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in items) l.Add(x);
                return l;
            }
            var obj = Activator.CreateInstance(t, true);
            var jo = n.AsObject();
            foreach (var f in Fields(t)) if (jo.TryGetPropertyValue(f.Name, out var fv)) f.SetValue(obj, FromNode(fv, f.FieldType));
            return obj;
        }
    }
}
