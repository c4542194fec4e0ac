namespace Assets.Script.Plugin.Models
{
    /// <summary>Per disaster (Id = EDisasterType): landscapes it spreads into (>0); the DisasterPlaceHolder row gives the disaster started on each landscape.</summary>
    public class DisasterSequenceStatic : FEBaseStaticModel, IConfigItem
    {
        public int None { get; set; }
        public int Sea { get; set; }
        public int Crops { get; set; }
        public int Forest { get; set; }
        public int Ice { get; set; }
        public int Altitude { get; set; }
    }
}
