/*
 * Values run from 0 in declaration order with no explicit numbers, so inserting or reordering
 * members shifts every later value wherever the numbers are stored or compared.
 */
namespace Assets.Script.UI
{
    /// <summary>Kind of news text (picks the localization key of a top news item).</summary>
    public enum ELocType
    {
        CCS_START,
        CITY_DESTROYED,
        SHELTER,
        SLR_P3,
        SLR_P4,
        FOUNDATION_APPEAR,
        FOUNDATION_DISAPPEAR,
        LEO_CLEANING_CARBON,
        LEO_RISING_AWARENESS,
        LEO_BUILDING_LAB,
        HELP_FOLLOWER,
        BLOCK_FOLLOWER,
        COP_RESULT_CITY_DIE,
        COP_RESULT_NOT_PASS,
        COP_BAN,
        COP_RESTRICT,
        COP_SCENARIO2_WORLD,
        COP_SCENARIO2_REGION,
        COP_VOTE_YES,
        COP_VOTE_NO,
        POLICY_REDUCE_CARBON,
        POLICY_ADD_TAX,
        LOCAL_NEEDS_EVENT,
    }
}
