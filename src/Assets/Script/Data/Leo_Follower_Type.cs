namespace Assets.Script.Data
{
    /// <summary>
    /// Scenario 4 followers of Leo. Values 0..8; each corrupted type directly follows its normal
    /// type, and CityEventType uses the same numbers for the follower city events.
    /// </summary>
    public enum Leo_Follower_Type
    {
        NONE = 0,
        AWARENESS_FOLLOWER = 1,
        AWARENESS_FOLLOWER_CORRUPTED = 2,
        CARBON_FOLLOWER = 3,
        CARBON_FOLLOWER_CORRUPTED = 4,
        CCS_FOLLOWER = 5,
        CCS_FOLLOWER_CORRUPTED = 6,
        SPECIAL_FOLLOWER = 7,
        SPECIAL_FOLLOWER_CORRUPTED = 8,
    }
}
