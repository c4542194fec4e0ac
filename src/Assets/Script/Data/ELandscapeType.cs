namespace Assets.Script.Data
{
    /// <summary>Terrain of a block. Each name but NONE, camel-cased ("Crops"), is a column of the block and disaster sequence tables.</summary>
    public enum ELandscapeType
    {
        NONE,
        ALTITUDE,
        ICE,
        CROPS,
        FOREST,
        SEA,
    }
}
