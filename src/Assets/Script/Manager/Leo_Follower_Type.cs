namespace Assets.Script.Manager
{
    /// <summary>Scenario 4 followers of Leo; each corrupted kind is its kind + 1, and the values match CityEventType's follower events.</summary>
    public enum Leo_Follower_Type
    {
        NONE,
        AWARENESS_FOLLOWER,
        AWARENESS_FOLLOWER_CORRUPTED,
        CARBON_FOLLOWER,
        CARBON_FOLLOWER_CORRUPTED,
        CCS_FOLLOWER,
        CCS_FOLLOWER_CORRUPTED,
        SPECIAL_FOLLOWER,
        SPECIAL_FOLLOWER_CORRUPTED,
    }
}
