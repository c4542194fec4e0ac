namespace Assets.Script.Manager
{
    /// <summary>Modifier keys of a world reaction; the names are the table text (parsed by name).</summary>
    public enum WorldReactionModifiedType
    {
        TOTAL_PROFIT,
        ABILITY_CARBON,
        ABILITY_PRICE,
        ABILITY_PROFIT,
        ABILITY_AWARENESS,
        ABILITY_PRICE_PRECENT,
        ABILITY_PROFIT_PRECENT,
        GLOBAL_RESEARCH_BUDGET,
        BUILD_SHELTER_NUMBER,
        REDUCE_REGION_INCREASE,
        REDUCE_GLOBAL_CARBON,
    }
}
