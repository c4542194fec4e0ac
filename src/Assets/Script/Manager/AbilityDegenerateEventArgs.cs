/*
 * Carries the id and skill kind of an unlearnt ability to event listeners; both are public fields
 * filled by the constructor.
 */
using System;
using Assets.Script.Data;

namespace Assets.Script.Manager
{
    /// <summary>An ability was unlearnt.</summary>
    public class AbilityDegenerateEventArgs : EventArgs
    {
        public int abilityId;
        public SkillType skillType;

        public AbilityDegenerateEventArgs(int abilityId, SkillType skillType)
        {
            this.abilityId = abilityId;
            this.skillType = skillType;
        }
    }
}
