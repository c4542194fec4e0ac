// Stand-in for UnityEngine.AndroidJavaClass (the Unity engine and Android's Java side are not available here): every
// static call is recorded and logged, and nothing runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaClass : System.IDisposable
    {
        /// <summary>Every call made, in order: the Java class, the method and its arguments.</summary>
        public static readonly List<(string className, string method, object[] args)> Calls = new List<(string, string, object[])>();
        readonly string m_className;
        public AndroidJavaClass(string className) { m_className = className; }
        public void CallStatic(string methodName, params object[] args)
        {
            Calls.Add((m_className, methodName, args));
            Debug.Log("AndroidJavaClass " + m_className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }
        public void Dispose() { }
    }
}
