/*
 * Builds the Leo_LearnAbility tree for AI_Leo agents as a sequence of two actions. The first
 * action passes up the status of IsLeoNeedAbility and the second passes up the status of
 * LeoLearnAbility. A sequence stops at a failing child, so LeoLearnAbility runs only after the
 * check succeeds.
 */
using System;
namespace behaviac
{
/// <summary>
/// Action node that reports whether Leo needs to learn an ability.
/// </summary>
[GeneratedTypeMetaInfoAttribute()]
class Action_bt_Leo_LearnAbility_node1 : behaviac.Action
{
    /// <summary>
    /// The result option is set to failure, but update_impl below returns the agent method's status
    /// directly.
    /// </summary>
    public Action_bt_Leo_LearnAbility_node1()
    {
        this.m_resultOption = behaviac.EBTStatus.BT_FAILURE;
    }
    
    protected override behaviac.EBTStatus update_impl(behaviac.Agent pAgent, behaviac.EBTStatus childStatus)
    {
        return ((AI_Leo)pAgent).IsLeoNeedAbility();
    }

}
[GeneratedTypeMetaInfoAttribute()]
class Action_bt_Leo_LearnAbility_node2 : behaviac.Action
{
    public Action_bt_Leo_LearnAbility_node2()
    {
        this.m_resultOption = behaviac.EBTStatus.BT_FAILURE;
    }
    
    /// <summary>
    /// Example: if IsLeoNeedAbility returned BT_FAILURE, this node is never reached and the tree
    /// reports failure.
    /// </summary>
    protected override behaviac.EBTStatus update_impl(behaviac.Agent pAgent, behaviac.EBTStatus childStatus)
    {
        return ((AI_Leo)pAgent).LeoLearnAbility();
    }

}
public static class bt_Leo_LearnAbility
{
    /// <summary>
    /// The sequence is the tree's one child, and every node casts its agent to AI_Leo.
    /// </summary>
    public static bool build_behavior_tree(behaviac.BehaviorTree bt)
    {
        bt.SetClassNameString("BehaviorTree");
        bt.SetId(-1);
        bt.SetName("Leo_LearnAbility");
    
        bt.IsFSM = false;
    
        //the agent type is a class which derived from behaviac::Agent
        bt.SetAgentType("AI_Leo");
    
    
        //node begin
        Sequence node0 = new Sequence();
        node0.SetClassNameString("Sequence");
        node0.SetId(0);
        node0.SetAgentType("AI_Leo");
        bt.AddChild(node0);
    
        
        Action_bt_Leo_LearnAbility_node1 node1 = new Action_bt_Leo_LearnAbility_node1();
        node1.SetClassNameString("Action");
        node1.SetId(1);
        node1.SetAgentType("AI_Leo");
        node0.AddChild(node1);
        // Each parent ORs in a child's event flag right after adding it, so the tree reports
        // events if any of its nodes does.
        node0.SetHasEvents(node0.HasEvents() | node1.HasEvents());
        
        
        Action_bt_Leo_LearnAbility_node2 node2 = new Action_bt_Leo_LearnAbility_node2();
        node2.SetClassNameString("Action");
        node2.SetId(2);
        node2.SetAgentType("AI_Leo");
        node0.AddChild(node2);
        node0.SetHasEvents(node0.HasEvents() | node2.HasEvents());
        
        //node end
    
        bt.SetHasEvents(bt.HasEvents() | node0.HasEvents());
    
        return true;
    }
}
}
