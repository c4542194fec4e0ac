/*
 * Carries a newly learnt ability's id, its skill kind and a comboSkill value to event listeners;
 * the constructor fills all three public fields.
 */
using System;
using Assets.Script.Data;

namespace Assets.Script.Manager
{
    /// <summary>An ability was learnt.</summary>
    public class AbilityGenerateEventArgs : EventArgs
    {
        public int abilityId;
        public SkillType skillType;
        public int comboSkill;

        public AbilityGenerateEventArgs(int abilityId, SkillType skillType, int comboSkill)
        {
            this.abilityId = abilityId;
            this.skillType = skillType;
            this.comboSkill = comboSkill;
        }
    }
}
