/*
 * Holds one disaster balance row; each property is read from its same-named CSV column, with ints
 * and floats parsed by their declared type.
 */
namespace Assets.Script.Plugin.Models
{
    /// <summary>Disaster balance per disaster type (DisasterId) and game phase (DisasterStage).</summary>
    public class DisasterTableStatic : FEBaseStaticModel, IConfigItem
    {
        public int DisasterId { get; set; }
        public int DisasterStage { get; set; }
        /// <summary>
        /// LocName is read as raw text with GetString, unlike the numeric columns, which go through
        /// GetInt or GetFloat.
        /// </summary>
        public string LocName { get; set; }
        public int InteractCost { get; set; }
        public int LaunchCost { get; set; }
        public int LifeTime { get; set; }
        public float LifeTimeIncrease { get; set; }
        public int SpreadRange { get; set; }
        public float SpreadThreshold { get; set; }
        public float DisasterDamage { get; set; }
        public float DisasterScale { get; set; }
        public float IncreaseAwareness { get; set; }
        public float IncreaseAwarenessGlobal { get; set; }
        public int IncreaseToken { get; set; }
        public float IncreaseCarbon { get; set; }
    }
}
