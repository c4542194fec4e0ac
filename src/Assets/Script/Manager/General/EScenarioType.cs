namespace Assets.Script.Manager.General
{
    /// <summary>The value is the scenario button index and the config row ID.</summary>
    public enum EScenarioType
    {
        NONE = -1,
        TUTORIAL = 0,
        SCENARIO1 = 1,
        SCENARIO2 = 2,
        SCENARIO3 = 3,
        SCENARIO4 = 4,
        SCENARIO5 = 5,
        SCENARIO6 = 6,
        SCENARIO7 = 7,
    }
}
