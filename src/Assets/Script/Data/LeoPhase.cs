namespace Assets.Script.Data
{
    /// <summary>Leo's activity level by world temperature; phase0 means not active.</summary>
    public enum LeoPhase
    {
        phase0,
        phase1,
        phase2,
        phase3,
    }
}
