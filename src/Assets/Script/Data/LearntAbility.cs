using System.Collections.Generic;

namespace Assets.Script.Data
{
    /// <summary>
    /// One ability at runtime (a row of AbilityCollection and AbilityUI), also used as the per-region
    /// sum of the learnt abilities of a kind. The modifiers below the table values are set by world
    /// reactions and cleared by Initialize.
    /// </summary>
    public class LearntAbility : BaseAbility
    {
        public int cost;
        public SkillType skillType;
        public int belongRegionId;
        public int ImportRegionId;
        public float pollutionIncrease;
        public float pollutionPopulationModifier;
        public float pollutionExport;
        public float pollutionExportBonus;
        public float awarenessOneTurn;
        public float awarenessTotal;
        public float profitOneTurn;
        public float profitTotal;
        public float leoReduce;
        public float affectLink;
        public float UICarbonShow;
        public float UIProfitShow;
        public float UIAwarenessShow;
        public int comboSkill;
        public float comboProfit;
        public float comboCarbon;
        public int stopAwarenessTurn;
        public float disasterAwarenessReduce;
        public float researchAwarenessReduce;
        public float shelterModify;
        public float slowdownLeo;
        public float slowdownFollower;
        public int enableAwarenessFollower;
        public int enableCarbonFollower;
        public int enableCCSFollower;
        public int enableSpecialFollower;
        public List<int> UnlockConditions = new List<int>();
        public List<int> ExportRelatedAbilityIds = new List<int>();
        public string icon;

        public float costPercent;
        public int costModify;
        public float carbonModify;
        public bool IsBan;

        public void Initialize()
        {
            costPercent = 0f;
            costModify = 0;
            carbonModify = 0f;
            IsBan = false;
        }
    }
}
