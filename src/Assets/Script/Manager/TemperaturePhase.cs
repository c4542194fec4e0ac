namespace Assets.Script.Manager
{
    /// <summary>Atmosphere halo stage shown for the world temperature.</summary>
    public enum TemperaturePhase
    {
        Phase1 = 1,
        Phase2,
        Phase3,
    }
}
