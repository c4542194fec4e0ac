// Stand-in for UnityEngine.TextAsset (the Unity engine is not available here): the bytes of a text file and their text.
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { m_bytes = bytes; this.name = name; }

        public byte[] bytes => m_bytes;
        public string text => Decode(m_bytes);
        public override string ToString() => text;

        /// <summary>UTF-8 text, or UTF-16/32 when a byte order mark says so; the mark is dropped.</summary>
        internal static string Decode(byte[] data)
        {
            using (var r = new StreamReader(new MemoryStream(data), Encoding.UTF8, true)) return r.ReadToEnd();
        }
    }
}
