namespace Assets.Script.Plugin.Models
{
    /// <summary>A named group of abilities of one region (world reactions modify groups).</summary>
    public class AbilityGroupStatic : FEBaseStaticModel, IConfigItem
    {
        public string ContainAbility { get; set; }
        public int BelongRegionId { get; set; }
        public string LocGroupName { get; set; }
    }
}
