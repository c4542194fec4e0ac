/*
 * Builds Leo_SelectStartRegion, a sequence of three actions on the AI_Leo agent. They call
 * GetAffectedRegions, SortRegionsByAffectedLevel and SelectStartRegionForLeo, in that order. Each
 * action returns success once its call returns, whatever the method gives back. The sequence
 * therefore runs all three and the tree reports success. The tree also declares a parameter named
 * m_affectedRegions.
 */
using System;
namespace behaviac
{
[GeneratedTypeMetaInfoAttribute()]
class Action_bt_Leo_SelectStartRegion_node1 : behaviac.Action
{
    public Action_bt_Leo_SelectStartRegion_node1()
    {
        // The result option and the returned status are both success. If update_impl returned
        // failure, the sequence would stop before the later calls.
        this.m_resultOption = behaviac.EBTStatus.BT_SUCCESS;
    }
    
    protected override behaviac.EBTStatus update_impl(behaviac.Agent pAgent, behaviac.EBTStatus childStatus)
    {
        ((AI_Leo)pAgent).GetAffectedRegions();
        
        return behaviac.EBTStatus.BT_SUCCESS;
    }

}
[GeneratedTypeMetaInfoAttribute()]
class Action_bt_Leo_SelectStartRegion_node2 : behaviac.Action
{
    public Action_bt_Leo_SelectStartRegion_node2()
    {
        this.m_resultOption = behaviac.EBTStatus.BT_SUCCESS;
    }
    
    protected override behaviac.EBTStatus update_impl(behaviac.Agent pAgent, behaviac.EBTStatus childStatus)
    {
        ((AI_Leo)pAgent).SortRegionsByAffectedLevel();
        
        return behaviac.EBTStatus.BT_SUCCESS;
    }

}
[GeneratedTypeMetaInfoAttribute()]
class Action_bt_Leo_SelectStartRegion_node3 : behaviac.Action
{
    public Action_bt_Leo_SelectStartRegion_node3()
    {
        this.m_resultOption = behaviac.EBTStatus.BT_SUCCESS;
    }
    
    protected override behaviac.EBTStatus update_impl(behaviac.Agent pAgent, behaviac.EBTStatus childStatus)
    {
        ((AI_Leo)pAgent).SelectStartRegionForLeo();
        
        return behaviac.EBTStatus.BT_SUCCESS;
    }

}
public static class bt_Leo_SelectStartRegion
{
    /// <summary>
    /// Like the other builders, this one gives the tree id -1, numbers its nodes from 0 in creation
    /// order, and returns true.
    /// </summary>
    public static bool build_behavior_tree(behaviac.BehaviorTree bt)
    {
        bt.SetClassNameString("BehaviorTree");
        bt.SetId(-1);
        bt.SetName("Leo_SelectStartRegion");
    
        bt.IsFSM = false;
    
        //the agent type is a class which derived from behaviac::Agent
        bt.SetAgentType("AI_Leo");
    
    
        // Registers m_affectedRegions as a vector<int> parameter of the AI_Leo agent type for this
        // tree, with "0:" as its initial value string.
        bt.AddPar("AI_Leo", "vector<int>", "m_affectedRegions", "0:");
    
        //node begin
        Sequence node0 = new Sequence();
        node0.SetClassNameString("Sequence");
        node0.SetId(0);
        node0.SetAgentType("AI_Leo");
        bt.AddChild(node0);
    
        
        Action_bt_Leo_SelectStartRegion_node1 node1 = new Action_bt_Leo_SelectStartRegion_node1();
        node1.SetClassNameString("Action");
        node1.SetId(1);
        node1.SetAgentType("AI_Leo");
        node0.AddChild(node1);
        node0.SetHasEvents(node0.HasEvents() | node1.HasEvents());
        
        
        Action_bt_Leo_SelectStartRegion_node2 node2 = new Action_bt_Leo_SelectStartRegion_node2();
        node2.SetClassNameString("Action");
        node2.SetId(2);
        node2.SetAgentType("AI_Leo");
        node0.AddChild(node2);
        node0.SetHasEvents(node0.HasEvents() | node2.HasEvents());
        
        
        Action_bt_Leo_SelectStartRegion_node3 node3 = new Action_bt_Leo_SelectStartRegion_node3();
        node3.SetClassNameString("Action");
        node3.SetId(3);
        node3.SetAgentType("AI_Leo");
        // Children run in AddChild order, so gathering, sorting and selecting happen in exactly
        // this order each time the tree runs.
        node0.AddChild(node3);
        node0.SetHasEvents(node0.HasEvents() | node3.HasEvents());
        
        //node end
    
        bt.SetHasEvents(bt.HasEvents() | node0.HasEvents());
    
        return true;
    }
}
}
