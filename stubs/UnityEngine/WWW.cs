// Stand-in for UnityEngine.WWW and WWWForm (the Unity engine is not available here): a file:// URL reads the local
// file, an http(s):// URL is fetched with HttpClient; the result is there from the frame after the request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient();
        readonly int m_frame;
        readonly Task<byte[]> m_task;
        byte[] m_bytes;
        string m_error;

        public WWW(string url)
        {
            this.url = url;
            m_frame = Time.frameCount;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                m_task = s_http.GetByteArrayAsync(url);
            else
            {
                try { m_bytes = File.ReadAllBytes(new Uri(url).LocalPath); }
                catch (Exception e) when (e is IOException || e is UriFormatException || e is UnauthorizedAccessException) { m_error = "Couldn't open file " + url; }
            }
        }

        public string url { get; }
        public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
        public bool isDone
        {
            get
            {
                if (Time.frameCount <= m_frame || m_task != null && !m_task.IsCompleted) return false;
                if (m_task != null && m_bytes == null && m_error == null)
                {
                    if (m_task.IsCompletedSuccessfully) m_bytes = m_task.Result;
                    else m_error = m_task.Exception?.GetBaseException().Message ?? "Request cancelled";
                }
                return true;
            }
        }
        /// <summary>
        /// Progress here only jumps from 0 to 1 once the result is there, where Unity's WWW reports
        /// a rising fraction during the download.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error => isDone ? m_error : null;
        public byte[] bytes => isDone && m_bytes != null ? m_bytes : new byte[0];
        public string text => TextAsset.Decode(bytes);
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Dispose does nothing here, so a started HTTP request keeps running; Unity's WWW aborts
        /// its download on Dispose.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<(string field, byte[] contents, string fileName)> m_binary = new List<(string, byte[], string)>();
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) => m_binary.Add((fieldName, contents, fileName));
    }
}
