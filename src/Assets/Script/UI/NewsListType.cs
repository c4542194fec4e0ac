namespace Assets.Script.UI
{
    /// <summary>Kind of an entry of the HUD news list.</summary>
    public enum NewsListType
    {
        LEO,
        BUILD_SHELTER,
    }
}
