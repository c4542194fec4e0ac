namespace Assets.Script.Plugin.Models
{
    /// <summary>Region overview texts, keyed by region id.</summary>
    public class RegionTableStatic : FEBaseStaticModel, IConfigItem
    {
        public string LocCarbonoverview { get; set; }
        public string LocAwarenessoverview { get; set; }
        public string LocProfitoverview { get; set; }
    }
}
