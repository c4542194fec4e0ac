namespace Assets.Script.Skill
{
    /// <summary>
    /// Disaster kinds; the int value is the DisasterId of the disaster tables (1..14).
    /// DisasterPlaceHolder is the DisasterSequence row giving the disaster of each landscape.
    /// </summary>
    public enum EDisasterType
    {
        NONE = 0,
        DEBRISFLOW = 1,
        DROUGHT = 2,
        EXTREMEHOT = 3,
        FAMINE = 4,
        FLOOD = 5,
        HOTAIR = 6,
        HURRICANE = 7,
        PESTILENCE = 8,
        RIOT = 9,
        SANDSTORM = 10,
        WAR = 11,
        WILDFIRE = 12,
        TSUNAMI = 13,
        SEALEVELRISING = 14,
        DisasterPlaceHolder = 100,
    }
}
