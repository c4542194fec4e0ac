/*
 * Saved by member name in news and sequence data and parsed back with Enum.Parse, so renaming a
 * member breaks loading older saves while reordering does not. NONE marks news without a tutorial
 * flow.
 */
namespace Assets.Script.Manager
{
    /// <summary>Tutorial flow a news popup starts (Panel_NewsHint variants).</summary>
    public enum TutorialType
    {
        NONE,
        CCS_FIRST_APPEAR,
        SHOW_DISASTER_BUTTON,
        ICEMELT_GREENLAND,
        ICELMELT_SOUTHPOLE,
        AUTO_DISASTER,
        LEO_APPEAR,
        LEO_RUMOR,
        LEO_BUILD_LAB,
        COP_APPEAR,
        GOVERNMENT_ACTION_APPEAR,
        REGION_REQUIREMENT_APPEAR,
        LEO_FOLLOWER_CREATE,
        LEARN_ABILITY,
        REDUCE_CCS,
        COIN_FIRST_APPEAR,
        BUBBLE_FIRST_APPEAR,
        MONEY_RETURN,
        BUBBLE_PHASE_CHANGE,
        DISASTER_OPERATION_TUTORIAL,
        FOG_FIRST_APPEAR,
    }
}
