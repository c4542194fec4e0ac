namespace Assets.Script.Data
{
    /// <summary>What Leo is doing in its city; DISABLE when the region's rumors took all its influence.</summary>
    public enum LeoState
    {
        NOT_WORK,
        WORK,
        DISABLE,
    }
}
