namespace Assets.Script.Data
{
    /// <summary>Ability kinds; the int value is the SkillType column of AbilityCollection.</summary>
    public enum SkillType
    {
        NONE = 0,
        PRODUCT = 1,
        IMPORT_EXPORT = 2,
        RUMOR_AWARENESS = 3,
        RUMOR_PROFIT = 4,
        RUMOR_LEO = 5,
        RUMOR_SLOWDOWN_LEO = 6,
        AWARENESS_PREVENT_RISE = 7,
        AWARENESS_PREVENT_DISASTER = 8,
        AWARENESS_REDUCE = 9,
        SHELTER_MODIFY = 10,
        COMMON_DISASTER = 11,
        SECONDARY_DISASTER = 12,
        UNLOCK_KEYBLOCK = 13,
        WAR = 14,
    }
}
