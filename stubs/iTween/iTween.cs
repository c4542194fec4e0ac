// Stand-in for the iTween animation plug-in (not available here): a component on the target that moves or scales it
// over the frames in Update and removes itself when done.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutExpo }
    public enum LoopType { none }

    string m_type;
    Hashtable m_args;
    bool m_local, m_running;
    Vector3 m_from, m_to;
    float m_time = 1f, m_delay, m_elapsed;
    EaseType m_ease = EaseType.easeOutExpo;

    public static Hashtable Hash(params object[] args)
    {
        var h = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0) { UnityEngine.Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
        for (int i = 0; i < args.Length; i += 2) h.Add(args[i], args[i + 1]);
        return h;
    }

    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, "move", args);
    public static void ScaleTo(GameObject target, Vector3 scale, float time) => Launch(target, "scale", Hash("scale", scale, "time", time));

    static void Launch(GameObject target, string type, Hashtable args)
    {
        foreach (var old in target.GetComponents<iTween>())
            if (old.m_type == type) { old.enabled = false; Destroy(old); }
        var t = target.AddComponent<iTween>();
        t.m_type = type;
        t.m_args = new Hashtable(StringComparer.OrdinalIgnoreCase);
        // Only time, delay, easetype, islocal, speed, position and scale are ever read; other
        // keys, such as oncomplete, are stored but never acted on, where iTween sends the named
        // callback messages.
        foreach (DictionaryEntry e in args) t.m_args[e.Key.ToString()] = e.Value;
        if (t.m_args["time"] != null) t.m_time = Convert.ToSingle(t.m_args["time"]);
        if (t.m_args["delay"] != null) t.m_delay = Convert.ToSingle(t.m_args["delay"]);
        if (t.m_args["easetype"] is EaseType ease) t.m_ease = ease;
        t.m_local = t.m_args["islocal"] is bool local && local;
    }

    Vector3 Current
    {
        get => m_type == "scale" ? transform.localScale : m_local ? transform.localPosition : transform.position;
        set { if (m_type == "scale") transform.localScale = value; else if (m_local) transform.localPosition = value; else transform.position = value; }
    }

    void Begin()
    {
        m_running = true;
        m_from = Current;
        // Only a Vector3 target is accepted; iTween also takes a Transform or separate x, y and z
        // values for a move, which fail here on the cast.
        m_to = m_type == "scale" ? (Vector3)m_args["scale"] : (Vector3)m_args["position"];
        if (m_args["speed"] != null) m_time = Vector3.Distance(m_from, m_to) / Convert.ToSingle(m_args["speed"]);
    }

    void Update()
    {
        if (m_type == null) return;
        if (!m_running)
        {
            m_delay -= Time.deltaTime;
            if (m_delay > 0) return;
            Begin();
        }
        m_elapsed += Time.deltaTime;
        if (m_elapsed >= m_time) { Current = m_to; m_type = null; Destroy(this); return; }
        float p = m_elapsed / m_time;
        if (m_ease == EaseType.easeOutExpo) p = 1f - (float)Math.Pow(2, -10 * p);
        Current = m_from + (m_to - m_from) * p;
    }
}
