namespace Assets.Script.UI
{
    /// <summary>What a panel does to game time while shown (StopGame pauses it).</summary>
    public enum UITimeType
    {
        Normal,
        Keep,
        StopGame,
        StartGame,
        EndGame,
    }
}
