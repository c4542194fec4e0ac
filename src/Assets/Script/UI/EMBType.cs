namespace Assets.Script.UI
{
    /// <summary>Message box kind; WARNING and ERROR set a localized title.</summary>
    public enum EMBType
    {
        NONE,
        MESSAGE,
        WARNING,
        ERROR,
    }
}
