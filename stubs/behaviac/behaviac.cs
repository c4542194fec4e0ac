// Stand-in for the behaviac behaviour tree runtime (not available here): it ticks the trees that the game exports as
// generated C# classes (behaviac.bt_<name>.build_behavior_tree). Nodes are shared; each agent's run state of a node
// (status, running child, loop count) is kept on the agent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace behaviac
{
    public enum EBTStatus { BT_INVALID, BT_SUCCESS, BT_FAILURE, BT_RUNNING }
    public enum FAILURE_POLICY { FAIL_ON_ONE, FAIL_ON_ALL }
    public enum SUCCESS_POLICY { SUCCEED_ON_ONE, SUCCEED_ON_ALL }
    public enum EXIT_POLICY { EXIT_NONE, EXIT_ABORT_RUNNINGSIBLINGS }
    public enum CHILDFINISH_POLICY { CHILDFINISH_ONCE, CHILDFINISH_LOOP }

    [AttributeUsage(AttributeTargets.Class)]
    public class TypeMetaInfoAttribute : Attribute { public TypeMetaInfoAttribute(string displayName, string description) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class MemberMetaInfoAttribute : Attribute { public MemberMetaInfoAttribute(string displayName, string description) { } }
    [AttributeUsage(AttributeTargets.Method)]
    public class MethodMetaInfoAttribute : Attribute { public MethodMetaInfoAttribute(string displayName, string description) { } }
    [AttributeUsage(AttributeTargets.Class)]
    public class GeneratedTypeMetaInfoAttribute : Attribute { }

    public static class Config { public static bool IsLogging { get; set; } }

    public static class Debug
    {
        public static void Check(bool result) => UnityEngine.Debug.Assert(result);
        public static void Log(string message) => UnityEngine.Debug.Log(message);
    }

    /// <summary>Reads the exported tree files; the stand-in builds its trees from the generated classes instead.</summary>
    public class FileManager
    {
        public virtual byte[] FileOpen(string filePath, string ext) => System.IO.File.ReadAllBytes(filePath + ext);
        public virtual void FileClose(string filePath, string ext, byte[] pBuffer) { }
    }

    public class Workspace
    {
        public enum EFileFormat { EFF_xml }
        public static Workspace Instance { get; } = new Workspace();
        readonly Dictionary<string, BehaviorTree> m_trees = new Dictionary<string, BehaviorTree>();

        /// <summary>
        /// FilePath and FileFormat are only stored and nothing here reads them, since trees are
        /// found by generated class name; behaviac loads the exported tree files from FilePath in
        /// that format.
        /// </summary>
        public string FilePath { get; set; }
        public EFileFormat FileFormat { get; set; }
        /// <summary>The editor's meta file describes the agent types; the stand-in has no editor to write it for.</summary>
        public void ExportMetas(string exportPathRelativeToWorkspace) { }

        /// <summary>Builds the tree once from its generated class behaviac.bt_&lt;name&gt;; null when there is none.</summary>
        public BehaviorTree LoadBehaviorTree(string relativePath)
        {
            if (m_trees.TryGetValue(relativePath, out var bt)) return bt;
            string typeName = "behaviac.bt_" + relativePath.Replace('/', '_').Replace('\\', '_');
            var build = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null)
                ?.GetMethod("build_behavior_tree", BindingFlags.Public | BindingFlags.Static);
            if (build == null) { UnityEngine.Debug.LogWarning("behaviac: no behavior tree " + relativePath); return null; }
            bt = new BehaviorTree();
            if (!(bool)build.Invoke(null, new object[] { bt })) return null;
            return m_trees[relativePath] = bt;
        }
    }

    /// <summary>An agent's run state of one node.</summary>
    public class NodeState { public EBTStatus status; public int index, count; }

    public class Agent : UnityEngine.MonoBehaviour
    {
        static uint s_idMask = 0xffffffff;
        readonly Dictionary<string, BehaviorTree> m_loaded = new Dictionary<string, BehaviorTree>();
        readonly Dictionary<BehaviorNode, NodeState> m_states = new Dictionary<BehaviorNode, NodeState>();
        BehaviorTree m_current;

        public static void SetIdMask(uint idMask) => s_idMask = idMask;
        public void Init() { m_loaded.Clear(); m_states.Clear(); m_current = null; }
        /// <summary>
        /// bForce is ignored: a tree once built stays cached in Workspace and is handed back again,
        /// where behaviac reloads the tree when bForce is true.
        /// </summary>
        public bool btload(string relativePath, bool bForce = false)
        {
            var bt = Workspace.Instance.LoadBehaviorTree(relativePath);
            if (bt != null) m_loaded[relativePath] = bt;
            return bt != null;
        }
        public void btsetcurrent(string relativePath)
        {
            if (!m_loaded.ContainsKey(relativePath)) btload(relativePath);
            m_loaded.TryGetValue(relativePath, out m_current);
            m_states.Clear();
        }
        /// <summary>Ticks the current tree once from its root; a finished tree starts over on the next tick.</summary>
        public EBTStatus btexec() => m_current == null ? EBTStatus.BT_INVALID : m_current.Exec(this);

        internal NodeState State(BehaviorNode node)
        {
            if (!m_states.TryGetValue(node, out var s)) m_states[node] = s = new NodeState();
            return s;
        }
    }

    public abstract class BehaviorNode
    {
        protected readonly List<BehaviorNode> m_children = new List<BehaviorNode>();
        protected bool m_bHasEvents;
        string m_className, m_agentType;
        int m_id;

        public void SetClassNameString(string className) => m_className = className;
        public void SetId(int id) => m_id = id;
        public void SetAgentType(string agentType) => m_agentType = agentType;
        public virtual void AddChild(BehaviorNode child) => m_children.Add(child);
        public bool HasEvents() => m_bHasEvents;
        public void SetHasEvents(bool hasEvents) => m_bHasEvents = hasEvents;

        /// <summary>One tick: enters the node if it is not running, updates it, and keeps the resulting status.</summary>
        public EBTStatus Exec(Agent agent)
        {
            var s = agent.State(this);
            if (s.status != EBTStatus.BT_RUNNING) OnEnter(agent, s);
            return s.status = Update(agent, s);
        }
        /// <summary>Stops a running node and everything running under it.</summary>
        public virtual void Abort(Agent agent)
        {
            var s = agent.State(this);
            if (s.status != EBTStatus.BT_RUNNING) return;
            foreach (var c in m_children) c.Abort(agent);
            s.status = EBTStatus.BT_FAILURE;
        }
        protected virtual void OnEnter(Agent agent, NodeState s) { s.index = 0; }
        protected abstract EBTStatus Update(Agent agent, NodeState s);
    }

    public class BehaviorTree : BehaviorNode
    {
        /// <summary>
        /// Only the initial value text is kept, keyed by parameter name; the agent type and type
        /// name passed to AddPar are dropped, and nothing here ever sets these parameters on an
        /// agent, as behaviac does when it gives a tree its parameters.
        /// </summary>
        readonly Dictionary<string, string> m_pars = new Dictionary<string, string>();
        public string Name { get; private set; }
        public bool IsFSM { get; set; }
        public void SetName(string name) => Name = name;
        /// <summary>Declares a tree parameter of the agent with its initial value text.</summary>
        public void AddPar(string agentType, string typeName, string name, string valueStr) => m_pars[name] = valueStr;
        protected override EBTStatus Update(Agent agent, NodeState s) => m_children.Count == 0 ? EBTStatus.BT_SUCCESS : m_children[0].Exec(agent);
    }

    public class Sequence : BehaviorNode
    {
        protected override EBTStatus Update(Agent agent, NodeState s)
        {
            for (; s.index < m_children.Count; s.index++)
            {
                var status = m_children[s.index].Exec(agent);
                if (status != EBTStatus.BT_SUCCESS) return status;
            }
            return EBTStatus.BT_SUCCESS;
        }
    }

    public class Parallel : BehaviorNode
    {
        protected FAILURE_POLICY m_failPolicy = FAILURE_POLICY.FAIL_ON_ONE;
        protected SUCCESS_POLICY m_succeedPolicy = SUCCESS_POLICY.SUCCEED_ON_ALL;
        protected EXIT_POLICY m_exitPolicy = EXIT_POLICY.EXIT_NONE;
        protected CHILDFINISH_POLICY m_childFinishPolicy = CHILDFINISH_POLICY.CHILDFINISH_LOOP;

        protected override void OnEnter(Agent agent, NodeState s)
        {
            foreach (var c in m_children) agent.State(c).status = EBTStatus.BT_INVALID;
        }
        protected override EBTStatus Update(Agent agent, NodeState s)
        {
            bool anySuccess = false, anyFail = false, anyRunning = false, allFail = true, allSuccess = true;
            foreach (var c in m_children)
            {
                var status = agent.State(c).status;
                if (m_childFinishPolicy == CHILDFINISH_POLICY.CHILDFINISH_LOOP || status == EBTStatus.BT_RUNNING || status == EBTStatus.BT_INVALID)
                    status = c.Exec(agent);
                if (status == EBTStatus.BT_FAILURE) { anyFail = true; allSuccess = false; }
                else if (status == EBTStatus.BT_SUCCESS) { anySuccess = true; allFail = false; }
                else { anyRunning = true; allFail = false; allSuccess = false; }
            }
            var result = anyRunning ? EBTStatus.BT_RUNNING : EBTStatus.BT_FAILURE;
            if (m_failPolicy == FAILURE_POLICY.FAIL_ON_ALL ? allFail : anyFail) result = EBTStatus.BT_FAILURE;
            else if (m_succeedPolicy == SUCCESS_POLICY.SUCCEED_ON_ALL ? allSuccess : anySuccess) result = EBTStatus.BT_SUCCESS;
            if (m_exitPolicy == EXIT_POLICY.EXIT_ABORT_RUNNINGSIBLINGS && result != EBTStatus.BT_RUNNING)
                foreach (var c in m_children) c.Abort(agent);
            return result;
        }
    }

    public class DecoratorLoop : BehaviorNode
    {
        protected bool m_bDecorateWhenChildEnds;
        /// <summary>How many times the child runs; -1 repeats it without end.</summary>
        protected virtual int GetCount(Agent pAgent) => -1;

        protected override void OnEnter(Agent agent, NodeState s) { s.count = GetCount(agent); }
        protected override EBTStatus Update(Agent agent, NodeState s)
        {
            var status = m_children[0].Exec(agent);
            if (m_bDecorateWhenChildEnds && status == EBTStatus.BT_RUNNING) return EBTStatus.BT_RUNNING;
            if (s.count > 0) return --s.count == 0 ? EBTStatus.BT_SUCCESS : EBTStatus.BT_RUNNING;
            return s.count == -1 ? EBTStatus.BT_RUNNING : EBTStatus.BT_SUCCESS;
        }
    }

    public class ReferencedBehavior : BehaviorNode
    {
        protected string m_referencedBehaviorPath;

        BehaviorTree Tree => Workspace.Instance.LoadBehaviorTree(m_referencedBehaviorPath);
        protected override EBTStatus Update(Agent agent, NodeState s) => Tree?.Exec(agent) ?? EBTStatus.BT_FAILURE;
        public override void Abort(Agent agent) { if (agent.State(this).status == EBTStatus.BT_RUNNING) Tree?.Abort(agent); base.Abort(agent); }
    }

    public class Action : BehaviorNode
    {
        protected EBTStatus m_resultOption = EBTStatus.BT_INVALID;
        /// <summary>The generated node's call on the agent.</summary>
        protected virtual EBTStatus update_impl(Agent pAgent, EBTStatus childStatus) => m_resultOption;
        protected override EBTStatus Update(Agent agent, NodeState s) => update_impl(agent, EBTStatus.BT_RUNNING);
    }
}
