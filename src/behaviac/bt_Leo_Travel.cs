/*
 * Builds Leo_Travel for AI_Leo agents as a sequence that first passes up the status of
 * IsLeoNeedTravel and then the status of LeoTravel. A sequence stops at a failing child, so
 * LeoTravel runs only once the check succeeds. When the check succeeds, the tree's result comes
 * from LeoTravel.
 */
using System;
namespace behaviac
{
/// <summary>
/// Reports to the sequence whether Leo needs to travel.
/// </summary>
[GeneratedTypeMetaInfoAttribute()]
class Action_bt_Leo_Travel_node1 : behaviac.Action
{
    public Action_bt_Leo_Travel_node1()
    {
        this.m_resultOption = behaviac.EBTStatus.BT_FAILURE;
    }
    
    protected override behaviac.EBTStatus update_impl(behaviac.Agent pAgent, behaviac.EBTStatus childStatus)
    {
        return ((AI_Leo)pAgent).IsLeoNeedTravel();
    }

}
[GeneratedTypeMetaInfoAttribute()]
class Action_bt_Leo_Travel_node2 : behaviac.Action
{
    /// <summary>
    /// As in node1, the status passed up is whatever the agent method returns, not the result
    /// option set here.
    /// </summary>
    public Action_bt_Leo_Travel_node2()
    {
        this.m_resultOption = behaviac.EBTStatus.BT_FAILURE;
    }
    
    protected override behaviac.EBTStatus update_impl(behaviac.Agent pAgent, behaviac.EBTStatus childStatus)
    {
        // Example: if the check returns BT_SUCCESS and LeoTravel returns BT_FAILURE, this tree
        // fails, and in Leo_Main that failure fails the parallel.
        return ((AI_Leo)pAgent).LeoTravel();
    }

}
public static class bt_Leo_Travel
{
    public static bool build_behavior_tree(behaviac.BehaviorTree bt)
    {
        bt.SetClassNameString("BehaviorTree");
        bt.SetId(-1);
        bt.SetName("Leo_Travel");
    
        bt.IsFSM = false;
    
        //the agent type is a class which derived from behaviac::Agent
        bt.SetAgentType("AI_Leo");
    
    
        //node begin
        Sequence node0 = new Sequence();
        node0.SetClassNameString("Sequence");
        node0.SetId(0);
        node0.SetAgentType("AI_Leo");
        bt.AddChild(node0);
    
        
        Action_bt_Leo_Travel_node1 node1 = new Action_bt_Leo_Travel_node1();
        node1.SetClassNameString("Action");
        node1.SetId(1);
        node1.SetAgentType("AI_Leo");
        node0.AddChild(node1);
        node0.SetHasEvents(node0.HasEvents() | node1.HasEvents());
        
        
        Action_bt_Leo_Travel_node2 node2 = new Action_bt_Leo_Travel_node2();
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
