/*
 * Scenes the game can be in; unlike EScenarioType, values start with NONE at 0.
 */
namespace Assets.Script.Manager.General
{
    public enum ESceneType
    {
        NONE,
        TITLE_SCREEN,
        TUTORIAL,
        SCENARIO1,
        SCENARIO2,
        SCENARIO3,
        SCENARIO4,
        SCENARIO5,
        SCENARIO6,
        SCENARIO7,
        LOADING,
    }
}
