namespace Assets.Script.Utilities
{
    /// <summary>Pooled prefab kinds of SimpleObjectPool; the disaster effects stay contiguous from CloudDisasterEffect to WindDisasterEffect3.</summary>
    public enum EPoolObjectType
    {
        COIN_COLLECT_NORMAL,
        COIN_COLLECT_COMBO,
        CO2_BUBBLE,
        DISASTER_BG,
        DISASTER_HIT,
        DISASTER_SPREAD_PESTILENCE,
        DISASTER_SPREAD_SANDSTORM,
        DISASTER_SPREAD_WILDFIRE,
        VFX_CITY_DESTROY,
        CloudDisasterEffect,
        WindDisasterEffect1,
        WindDisasterEffect2,
        WindDisasterEffect3,
        MONEY_PACK_RING,
    }
}
