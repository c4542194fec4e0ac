namespace Assets.Script.Plugin.Models
{
    /// <summary>One globe block (id = region * 1000 + n; n = 9 is the region's sea block): a weight per landscape (property named after the camel-cased ELandscapeType) and its famine source block.</summary>
    public class BlockListStatic : FEBaseStaticModel, IConfigItem
    {
        public int FamineSource { get; set; }
        public float Sea { get; set; }
        public float Crops { get; set; }
        public float Forest { get; set; }
        public float Ice { get; set; }
        public float Altitude { get; set; }
    }
}
