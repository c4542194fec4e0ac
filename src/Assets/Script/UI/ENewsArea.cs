namespace Assets.Script.UI
{
    /// <summary>Scope of a news item.</summary>
    public enum ENewsArea
    {
        WORLD,
        REGION,
        BOTH,
    }
}
