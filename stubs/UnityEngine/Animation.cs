// Stand-in for Unity's Animator and Animation (the Unity engine is not available here): they keep their parameters,
// states and play requests. No clip data exists here, so clips have zero length and end as soon as they start.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal int m_hash;
        public int shortNameHash => m_hash;
        public float length { get; internal set; }
        public bool IsName(string name) => Animator.StringToHash(name) == m_hash;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        int m_state;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isPlayback { get; private set; }

        public static int StringToHash(string name)
        {
            unchecked { int h = (int)2166136261; foreach (char c in name ?? "") h = (h ^ c) * 16777619; return h; }
        }
        public void SetTrigger(string name) => m_params[name] = true;
        public void SetBool(string name, bool value) => m_params[name] = value;
        public bool GetBool(string name) => m_params.TryGetValue(name, out var v) && v is bool b && b;
        /// <summary>
        /// Only the hash is kept; layer and normalizedTime are ignored, unlike Unity, which starts
        /// the state at normalizedTime.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) => m_state = stateNameHash;
        public void StopPlayback() => isPlayback = false;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { m_hash = m_state };
    }

    public sealed class AnimationState
    {
        public string name { get; internal set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get; internal set; }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_states = new List<AnimationState>();

        public AnimationState this[string name] => m_states.Find(s => s.name == name);
        AnimationState State(string name)
        {
            var s = this[name];
            if (s == null) m_states.Add(s = new AnimationState { name = name });
            return s;
        }
        public bool isPlaying => m_states.Exists(s => s.enabled && (s.speed >= 0 ? s.time < s.length : s.time > 0));
        public bool Play() => Play("");
        /// <summary>
        /// Always returns true and creates a state for any name, unlike Unity, which returns false
        /// when there is no clip to play.
        /// </summary>
        public bool Play(string animation)
        {
            foreach (var s in m_states) s.enabled = false;
            var st = State(animation); st.enabled = true; st.time = 0;
            return true;
        }
        public AnimationState PlayQueued(string animation) { var s = State(animation); s.enabled = true; return s; }
        public IEnumerator GetEnumerator() => m_states.ToArray().GetEnumerator();
    }
}
