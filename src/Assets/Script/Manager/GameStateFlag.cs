/*
 * Three plain enum values, START, GAME and END, numbered 0, 1 and 2.
 */
namespace Assets.Script.Manager
{
    public enum GameStateFlag
    {
        START,
        GAME,
        END,
    }
}
