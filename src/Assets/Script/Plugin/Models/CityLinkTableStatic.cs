namespace Assets.Script.Plugin.Models
{
    /// <summary>A link from one city to another (disasters spread along it).</summary>
    public class CityLinkTableStatic : FEBaseStaticModel, IConfigItem
    {
        public int CityId { get; set; }
        public int LinkCityId { get; set; }
    }
}
