namespace Assets.Script.Manager
{
    /// <summary>How a queued news popup is shown.</summary>
    public enum SequencePriorityType
    {
        NORMAL,
        MUST_SHOW,
    }
}
