// Stand-in for Unity's asset types (the Unity engine is not available here): blank assets that keep what is set on
// them. No image, shader or font data exists here.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        /// <summary>
        /// Both do nothing here, so the texture stays blank; in Unity ReadPixels copies pixels from
        /// the active render target and Apply uploads them.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>No pixels exist here, so the encoded image is empty.</summary>
        public byte[] EncodeToJPG() => new byte[0];
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => new RenderTexture { width = width, height = height };
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public class Sprite : Object
    {
        public Rect rect { get; set; }
    }

    public class Font : Object { }

    public class Shader : Object
    {
        static readonly List<string> s_ids = new List<string>();
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        /// <summary>
        /// Any name gives a new shader here; Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name)
        {
            int i = s_ids.IndexOf(name);
            if (i < 0) { i = s_ids.Count; s_ids.Add(name); }
            return i;
        }
    }

    public class Material : Object
    {
        Dictionary<int, object> m_props = new Dictionary<int, object>();
        public Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; m_props = new Dictionary<int, object>(source.m_props); }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => m_props[nameID] = value;
        public float GetFloat(string name) => m_props.TryGetValue(Shader.PropertyToID(name), out var v) ? System.Convert.ToSingle(v) : 0f;
        public void SetInt(string name, int value) => m_props[Shader.PropertyToID(name)] = value;
        public void SetTexture(string name, Texture value) => m_props[Shader.PropertyToID(name)] = value;
        internal override Object CloneAsset() { var c = (Material)base.CloneAsset(); c.m_props = new Dictionary<int, object>(m_props); return c; }
    }
}
