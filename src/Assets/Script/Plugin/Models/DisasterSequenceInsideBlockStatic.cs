namespace Assets.Script.Plugin.Models
{
    /// <summary>Per disaster (Id = EDisasterType): the EDisasterType it triggers on each landscape inside a hit block (0 = none).</summary>
    public class DisasterSequenceInsideBlockStatic : FEBaseStaticModel, IConfigItem
    {
        public int None { get; set; }
        public int Sea { get; set; }
        public int Crops { get; set; }
        public int Forest { get; set; }
        public int Ice { get; set; }
        public int Altitude { get; set; }
    }
}
