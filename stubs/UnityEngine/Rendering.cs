// Stand-in for Unity's renderers, meshes, particle systems and Graphics (the Unity engine is not available here):
// plain state holders; nothing is drawn.
using System;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        Material m_shared, m_instance;
        Material[] m_materials;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get => m_shared; set { m_shared = value; m_instance = null; } }
        /// <summary>This renderer's own copy of its material, made on first use as in Unity.</summary>
        public Material material
        {
            get { if (m_instance == null) m_instance = m_shared == null ? new Material() : new Material(m_shared); m_shared = m_instance; return m_instance; }
            set => m_shared = m_instance = value;
        }
        public Material[] materials
        {
            get => m_materials ?? new[] { material };
            set { m_materials = value; m_shared = m_instance = value != null && value.Length > 0 ? value[0] : null; }
        }
    }

    public partial class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[0];
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public int positionCount { get => m_positions.Length; set => Array.Resize(ref m_positions, value); }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
        public Vector3 GetPosition(int index) => m_positions[index];
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// Gives the stored array itself, so edits to it change the mesh; Unity returns a copy.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
    }

    public partial class MeshFilter : Component
    {
        Mesh m_mesh;
        public Mesh mesh { get => m_mesh ?? (m_mesh = new Mesh()); set => m_mesh = value; }
    }

    public class ParticleSystem : Component
    {
        public float startSize { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public float startLifetime { get; set; } = 5f;
        public float emissionRate { get; set; } = 10f;
    }

    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }
    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
    }

    public static class Graphics
    {
        /// <summary>
        /// Both overloads copy nothing; Unity renders the source into the destination.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
