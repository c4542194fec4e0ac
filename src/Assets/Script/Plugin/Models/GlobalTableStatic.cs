/*
 * Holds the global tuning row of a scenario; Read fills each property from the column of the same
 * name, so these names, spelled as they stand, must match the sheet headers exactly.
 */
namespace Assets.Script.Plugin.Models
{
    /// <summary>Global tuning row of a scenario (picked by WorldManager.GlobalTableReadLine).</summary>
    public class GlobalTableStatic : FEBaseStaticModel, IConfigItem
    {
        public float InitialTempature { get; set; }
        public float MaxTempature { get; set; }
        public float MaxCarbonAmount { get; set; }
        public float InitialDarkForceValue { get; set; }
        public int AbilityPointIncreaseValue { get; set; }
        public float ReliefFundPhase1 { get; set; }
        public float ReliefFundPhase2 { get; set; }
        public float ReliefFundPhase3 { get; set; }
        public float CurrencyPerDegree { get; set; }
        public float EnterP2Currency { get; set; }
        public int EnterP3Currency { get; set; }
        public int EnterP4Currency { get; set; }
        public float DisatserCooldown { get; set; }
        public float P3DisasterAuto { get; set; }
        public float P4DisasterAuto { get; set; }
        public float P1DisasterGaugeLength { get; set; }
        public float P2DisasterGaugeLength { get; set; }
        public float P3DisasterGaugeLength { get; set; }
        public int FirstDisasterInitialValue { get; set; }
        public float InitialBioccs { get; set; }
        /// <summary>
        /// Scenario 4 picks one of the three Leo carbon values by Leo's current phase clamped to
        /// 1..3, so phase 0 uses P1 and phase 5 uses P3; a finished carbon follower adds it to its
        /// city's LeoDecreasePollutionNumber, and a corrupted one subtracts it.
        /// </summary>
        public float LeoDecreaseCarbonP1 { get; set; }
        public float LeoDecreaseCarbonP2 { get; set; }
        public float LeoDecreaseCarbonP3 { get; set; }
        /// <summary>
        /// These values are chosen by phase the same way and serve both awareness followers,
        /// through region disaster awareness points, and CCS followers, through region bio research
        /// points.
        /// </summary>
        public float LeoIncreaseResearchAwarenessP1 { get; set; }
        public float LeoIncreaseResearchAwarenessP2 { get; set; }
        public float LeoIncreaseResearchAwarenessP3 { get; set; }
        public float LeoCarbonUiShow { get; set; }
        public float LeoAwarenessUiShow { get; set; }
        public int CarbonFollowerPrice { get; set; }
        public int AwarenessFollowerPrice { get; set; }
        public int CCSFollowerPrice { get; set; }
        public int SpecialFollowerPrice { get; set; }
        /// <summary>
        /// A recruited follower starts with its kind's strength as its months left; corrupted kinds
        /// share their normal kind's value, and SpecialFollowerStrength covers every other kind.
        /// </summary>
        public float CarbonFollowerStrength { get; set; }
        public float AwarenessFollowerStrength { get; set; }
        public float CCSFollowerStrength { get; set; }
        public float SpecialFollowerStrength { get; set; }
        public int PopulationIconValue { get; set; }
        public int ShelterBuildTime { get; set; }
        public float ShelterReducePercentage { get; set; }
        public float SpreadReduce { get; set; }
        public float ScaleIncrease { get; set; }
        public float DamageIncrease { get; set; }
        public int HotcycloneDelay { get; set; }
        public float Lv1PollutionBubble { get; set; }
        public float Lv3PollutionBubble { get; set; }
    }
}
