namespace Assets.Script.Data
{
    /// <summary>Events shown on a city; 1 to 8 equal the Leo_Follower_Type values.</summary>
    public enum CityEventType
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
        SHELTER,
        COP,
        LAB,
        LEO,
    }
}
