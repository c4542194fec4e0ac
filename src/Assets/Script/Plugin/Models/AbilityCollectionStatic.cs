/*
 * Holds one balance row of the ability sheet; FEBaseStaticModel.Read sets every property declared
 * here from the CSV column with the same name, using GetInt for int properties and GetFloat for
 * float ones, so renaming a property changes which column it reads.
 */
namespace Assets.Script.Plugin.Models
{
    /// <summary>Balance row of an ability (investment); the Scenario2 disaster columns stay 0 elsewhere.</summary>
    public class AbilityCollectionStatic : FEBaseStaticModel, IConfigItem
    {
        public int Cost { get; set; }
        public int SkillType { get; set; }
        public int BelongRegion { get; set; }
        public int ImportRegion { get; set; }
        public float PollutionIncrease { get; set; }
        public float PopulationPollutionModifier { get; set; }
        public float PollutionExport { get; set; }
        public float PollutionExportBonus { get; set; }
        public float AwarenessOneTurn { get; set; }
        public float AwarenessTotal { get; set; }
        public float ProfitOneTurn { get; set; }
        public float ProfitTotal { get; set; }
        public float LeoReduce { get; set; }
        public float AffectLink { get; set; }
        public float CarbonShow { get; set; }
        public float ProfitShow { get; set; }
        public float AwarenessShow { get; set; }
        public int ComboSkill { get; set; }
        public float ComboProfit { get; set; }
        public float ComboCarbon { get; set; }
        public int StopAwarenessTurn { get; set; }
        public float ReduceDisasterAwareness { get; set; }
        public float ResearchReduce { get; set; }
        public float ShelterModify { get; set; }
        /// <summary>
        /// The four Enable*Follower columns share their names with the per-kind enable fields of a
        /// learnt rumor in the Scenario 4 monthly update, where only the flag of a follower's
        /// normal kind multiplies slowdownFollower and corrupted kinds get 0.
        /// </summary>
        public int EnableAwarenessFollower { get; set; }
        public int EnableCarbonFollower { get; set; }
        public int EnableCCSFollower { get; set; }
        public int EnableSpecialFollower { get; set; }
        public float SlowdownLeo { get; set; }
        /// <summary>
        /// With a rumor in that update, a follower ticks off 1 - enable * slowdown months per
        /// month: with enable 1 and slowdown 0.25, a strength of 3 falls to 2.25, 1.5, 0.75 and 0,
        /// and the follower acts in the fourth month.
        /// </summary>
        public float SlowdownFollower { get; set; }
        public float DisasterModify { get; set; }
        public int AffectDisasterType { get; set; }
        public int UnlockBlockGroup { get; set; }
        public float TriggerChanceUp { get; set; }
        public float SpreadInRegion { get; set; }
        public float IncreaseDamage { get; set; }
        public int IncreaseDuration { get; set; }
        public int IncreaseSpreadRange { get; set; }
        public float IncreaseCarbon { get; set; }
        public float ReduceAwareness { get; set; }
        public float UnlockReturnToken { get; set; }
        public float ReduceCcsProgression { get; set; }
        public float ReduceWarThreshold { get; set; }
        public float UnlockAutoWar { get; set; }
        public float DamageShow { get; set; }
        public float SpreadShow { get; set; }
    }
}
