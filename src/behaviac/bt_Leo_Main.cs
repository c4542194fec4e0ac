/*
 * Builds Leo_Main, the top-level AI_Leo tree that ties the other three trees together by name. A
 * sequence first runs Leo_SelectStartRegion. If that succeeds, a loop decorator repeats a parallel
 * node that runs Leo_Travel and Leo_LearnAbility side by side. Each ReferencedBehavior node loads
 * its target tree in its own constructor, so building this tree makes the workspace load all three
 * subtrees.
 */
namespace behaviac
{
[GeneratedTypeMetaInfoAttribute()]
class ReferencedBehavior_bt_Leo_Main_node1 : behaviac.ReferencedBehavior
{
    public ReferencedBehavior_bt_Leo_Main_node1()
    {
        // The path is a tree name that the workspace resolves. Debug.Check flags a failed load,
        // and the subtree's event flag is merged only when a tree was returned.
        this.m_referencedBehaviorPath = "Leo_SelectStartRegion";
        behaviac.BehaviorTree behaviorTree = behaviac.Workspace.Instance.LoadBehaviorTree(this.m_referencedBehaviorPath);
        behaviac.Debug.Check(behaviorTree != null);
        if (behaviorTree != null)
        {
            this.m_bHasEvents |= behaviorTree.HasEvents();
        }
    }
 
}
[GeneratedTypeMetaInfoAttribute()]
class DecoratorLoop_bt_Leo_Main_node2 : behaviac.DecoratorLoop
{
    public DecoratorLoop_bt_Leo_Main_node2()
    {
        // Decoration is applied when the child ends.
        this.m_bDecorateWhenChildEnds = true;
    }
    
    /// <summary>
    /// A count of -1 makes the loop repeat without a limit, so the sequence never moves past this
    /// node by counting out.
    /// </summary>
    protected override int GetCount(behaviac.Agent pAgent)
    {
        return -1;
    }

}
[GeneratedTypeMetaInfoAttribute()]
class Parallel_bt_Leo_Main_node3 : behaviac.Parallel
{
    public Parallel_bt_Leo_Main_node3()
    {
        // The parallel fails as soon as one child fails and succeeds only when all succeed. On
        // exit it aborts children still running, and a child that finishes is started again.
        this.m_failPolicy = behaviac.FAILURE_POLICY.FAIL_ON_ONE;
        this.m_succeedPolicy = behaviac.SUCCESS_POLICY.SUCCEED_ON_ALL;
        this.m_exitPolicy = behaviac.EXIT_POLICY.EXIT_ABORT_RUNNINGSIBLINGS;
        this.m_childFinishPolicy = behaviac.CHILDFINISH_POLICY.CHILDFINISH_LOOP;
    }

}
[GeneratedTypeMetaInfoAttribute()]
class ReferencedBehavior_bt_Leo_Main_node4 : behaviac.ReferencedBehavior
{
    public ReferencedBehavior_bt_Leo_Main_node4()
    {
        this.m_referencedBehaviorPath = "Leo_Travel";
        behaviac.BehaviorTree behaviorTree = behaviac.Workspace.Instance.LoadBehaviorTree(this.m_referencedBehaviorPath);
        behaviac.Debug.Check(behaviorTree != null);
        if (behaviorTree != null)
        {
            this.m_bHasEvents |= behaviorTree.HasEvents();
        }
    }
 
}
[GeneratedTypeMetaInfoAttribute()]
class ReferencedBehavior_bt_Leo_Main_node5 : behaviac.ReferencedBehavior
{
    public ReferencedBehavior_bt_Leo_Main_node5()
    {
        this.m_referencedBehaviorPath = "Leo_LearnAbility";
        behaviac.BehaviorTree behaviorTree = behaviac.Workspace.Instance.LoadBehaviorTree(this.m_referencedBehaviorPath);
        behaviac.Debug.Check(behaviorTree != null);
        if (behaviorTree != null)
        {
            this.m_bHasEvents |= behaviorTree.HasEvents();
        }
    }
 
}
public static class bt_Leo_Main
{
    public static bool build_behavior_tree(behaviac.BehaviorTree bt)
    {
        bt.SetClassNameString("BehaviorTree");
        bt.SetId(-1);
        bt.SetName("Leo_Main");
    
        bt.IsFSM = false;
    
        //the agent type is a class which derived from behaviac::Agent
        bt.SetAgentType("AI_Leo");
    
    
        //node begin
        Sequence node0 = new Sequence();
        node0.SetClassNameString("Sequence");
        node0.SetId(0);
        node0.SetAgentType("AI_Leo");
        bt.AddChild(node0);
    
        
        ReferencedBehavior_bt_Leo_Main_node1 node1 = new ReferencedBehavior_bt_Leo_Main_node1();
        node1.SetClassNameString("ReferencedBehavior");
        node1.SetId(1);
        node1.SetAgentType("AI_Leo");
        node0.AddChild(node1);
        node0.SetHasEvents(node0.HasEvents() | node1.HasEvents());
        
        
        DecoratorLoop_bt_Leo_Main_node2 node2 = new DecoratorLoop_bt_Leo_Main_node2();
        node2.SetClassNameString("DecoratorLoop");
        node2.SetId(2);
        node2.SetAgentType("AI_Leo");
        // The loop's event flag is not merged into node0 yet, because its own child is attached
        // further down.
        node0.AddChild(node2);
        
        
        Parallel_bt_Leo_Main_node3 node3 = new Parallel_bt_Leo_Main_node3();
        node3.SetClassNameString("Parallel");
        node3.SetId(3);
        node3.SetAgentType("AI_Leo");
        node2.AddChild(node3);
        
        
        ReferencedBehavior_bt_Leo_Main_node4 node4 = new ReferencedBehavior_bt_Leo_Main_node4();
        node4.SetClassNameString("ReferencedBehavior");
        node4.SetId(4);
        node4.SetAgentType("AI_Leo");
        // Example: if IsLeoNeedTravel returns failure, Leo_Travel fails, FAIL_ON_ONE makes the
        // whole parallel fail, and Leo_LearnAbility is aborted if it is still running.
        node3.AddChild(node4);
        node3.SetHasEvents(node3.HasEvents() | node4.HasEvents());
        
        
        ReferencedBehavior_bt_Leo_Main_node5 node5 = new ReferencedBehavior_bt_Leo_Main_node5();
        node5.SetClassNameString("ReferencedBehavior");
        node5.SetId(5);
        node5.SetAgentType("AI_Leo");
        node3.AddChild(node5);
        node3.SetHasEvents(node3.HasEvents() | node5.HasEvents());
        // These ORs run bottom-up, after node3 holds both children, because each one reads the
        // child's current flag. Moving them earlier would miss flags from node4 and node5.
        node2.SetHasEvents(node2.HasEvents() | node3.HasEvents());
        node0.SetHasEvents(node0.HasEvents() | node2.HasEvents());
        
        //node end
    
        bt.SetHasEvents(bt.HasEvents() | node0.HasEvents());
    
        return true;
    }
}
}
