/*
 * Holds one city row; Read sets each property from its same-named column, parsing int or float by
 * the declared type.
 */
namespace Assets.Script.Plugin.Models
{
    /// <summary>One city: region, block, population and pollution.</summary>
    public class RegionCityStatic : FEBaseStaticModel, IConfigItem
    {
        /// <summary>
        /// BelongRegion and BelongBlock hold the ids of the region and globe block that contain the
        /// city.
        /// </summary>
        public int BelongRegion { get; set; }
        public int BelongBlock { get; set; }
        public int HealthPoint { get; set; }
        public float GrowingPrecentage { get; set; }
        public float InitialPollution { get; set; }
        public float FinalPollution { get; set; }
        public int VulnerableHealthPoint { get; set; }
        public int DestroyCurrency { get; set; }
        public int DestroyToken { get; set; }
        public float Awareness { get; set; }
    }
}
