namespace Assets.Script.UI
{
    /// <summary>Message box buttons as flags; a click reports the single button pressed.</summary>
    [System.Flags]
    public enum EMBButton
    {
        OK = 1,
        CANCEL = 2,
        CLOSE = 4,
        NOW = 8,
        NOTNOW = 16,
        OK_CANCEL = OK | CANCEL,
        DEFAULT = OK_CANCEL,
    }
}
