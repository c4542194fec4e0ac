namespace Assets.Script.Data
{
    /// <summary>Disaster point stage of a city (saved by name).</summary>
    public enum ESourceDisasterPointStage
    {
        Stage0,
        Stage1,
        Stage2,
    }
}
