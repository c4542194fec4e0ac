namespace Assets.Script.UI
{
    /// <summary>Where the region or city name goes in a news line.</summary>
    public enum ENamePosition
    {
        NONE,
        FRONT,
        BEHIND,
        MIDDLE,
    }
}
