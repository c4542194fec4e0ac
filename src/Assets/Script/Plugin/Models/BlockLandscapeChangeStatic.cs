namespace Assets.Script.Plugin.Models
{
    /// <summary>Landscape weight offsets a disaster (DisasterId) applies to a block in a game phase (GameStage).</summary>
    public class BlockLandscapeChangeStatic : FEBaseStaticModel, IConfigItem
    {
        public int DisasterId { get; set; }
        public int GameStage { get; set; }
        public float Sea { get; set; }
        public float Crops { get; set; }
        public float Forest { get; set; }
        public float Ice { get; set; }
        public float Altitude { get; set; }
    }
}
