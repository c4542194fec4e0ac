namespace Assets.Script.Manager.General
{
    /// <summary>Contiguous from 1: value - 1 indexes the buttons and the reward list.</summary>
    public enum GameDifficulty
    {
        EASY = 1,
        NORMAL = 2,
        HARD = 3,
    }
}
