namespace Assets.Script.Data
{
    /// <summary>Pages of the Leo ability panel.</summary>
    public enum AbilityType
    {
        BEHAVIOUR,
    }
}
