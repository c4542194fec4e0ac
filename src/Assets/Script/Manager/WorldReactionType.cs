namespace Assets.Script.Manager
{
    /// <summary>Kinds of world reaction; WorldReactionData maps the table's type ranges (100s, 200s...) onto them.</summary>
    public enum WorldReactionType
    {
        NONE,
        COP_VOTE,
        GOVERNMENT_ACTION,
        REGION_REQUIREMENT,
        MODIFIED_SECRETLY,
        MODIFIED_ABOVE_BOARD,
        BUILD_SHELTER,
        COP_SCENARIO3,
    }
}
