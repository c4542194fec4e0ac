namespace Assets.Script.Manager
{
    /// <summary>Game stage; its int value is the tables' DisasterStage / GameStage.</summary>
    public enum GamePhase
    {
        Phase1 = 1,
        Phase2,
        Phase3,
        Phase4,
    }
}
