/*
 * Adds disaster-side values to a learnt ability: the disaster type it affects, a block group it
 * unlocks, modifiers for trigger chance, spread, damage, duration, carbon, awareness and war, and
 * the values shown in the UI.
 */
using Assets.Script.Skill;

namespace Assets.Script.Data
{
    /// <summary>Scenario 2 ability that strengthens one disaster type (or unlocks a key block group).</summary>
    public class LearntAbilityDisaster : LearntAbility
    {
        public EDisasterType AffectDisasterType;
        public int UnlockBlockGroup;
        public float TriggerChanceUp;
        public float SpreadInRegion;
        public float IncreaseDamage;
        public int IncreaseDuration;
        public int IncreaseSpreadRange;
        public float IncreaseCarbon;
        public float ReduceAwareness;
        public float UnlockReturnToken;
        public float ReduceCcsProgression;
        public float ReduceWarThreshold;
        public float UnlockAutoWar;
        public float DamageShow;
        public float SpreadShow;
        public float AwarenessShow;
    }
}
