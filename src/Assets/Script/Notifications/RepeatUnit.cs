namespace Assets.Script.Notifications
{
    /// <summary>How a notification repeats; saved as a 16-bit number.</summary>
    public enum RepeatUnit : short
    {
        None = 0,
    }
}
