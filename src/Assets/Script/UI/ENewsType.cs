namespace Assets.Script.UI
{
    /// <summary>Kind of a top news item (A good, D bad).</summary>
    public enum ENewsType
    {
        A,
        B,
        C,
        D,
    }
}
