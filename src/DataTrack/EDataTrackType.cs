/*
 * Names the event categories and their parameter keys; DataTrackBase counts and logs each category
 * under its ToString name and turns parameter keys into their names as well.
 */
namespace DataTrack
{
    /// <summary>
    /// Analytics event categories and parameter names. ScenarioA..ScenarioH are 1900 + EScenarioType value
    /// (TUTORIAL..SCENARIO7): the code computes them as ScenarioA + scenario and as 1900 + scenario.
    /// </summary>
    public enum EDataTrackType
    {
        /// <summary>
        /// Zero, the value of any unset field of this type.
        /// </summary>
        NONE = 0,

        // events
        Session,
        /// <summary>
        /// Values from here on are implicit. Inserting a member shifts the number of every later
        /// one up to the explicit block, and renaming a member changes both its log name and its
        /// summary count key.
        /// </summary>
        LoadingScene,
        HardCurrency,
        ScenarioCurrency,
        StartNewScenario,
        Rating,
        Achievement,
        FacebookAction,
        /// <summary>
        /// ToString keeps this lowercase spelling, so the event is logged and counted as
        /// "tutorial"; the same holds for "action".
        /// </summary>
        tutorial,
        action,
        TUT_Event_S0_Buy3ndSkill,
        TUT_Event_S0_Buy4thSkill,
        TUT_Event_S0_Buy5thSkill,
        TUT_Event_S0_Buy6thSkill,
        TUT_Event_S0_Buy7thSkill,
        TUT_Event_S0_Buy8thSkill,
        TUT_Event_S0_Buy9thSkill,
        TUT_Event_S0_Buy10thSkill,
        TUT_Event_S0_DestroyCity101,
        TUT_Event_S0_DestroyCity102,
        TUT_Event_S0_DestroyCity103,
        TUT_Event_S0_DestroyCity104,
        TUT_Event_S0_DestroyCity105,

        // parameters
        StartSession,
        EndSession,
        hardCurrencies,
        scenarioCurrencyGain,
        scenarioCurrencySpent,
        scenarioId,
        startNewScenario_1,
        startNewScenario_2,
        startNewScenario_3,
        startNewScenario_4,
        startNewScenario_5,
        startNewScenario_6,
        startNewScenario_7,
        ratingStars,
        ratingAppStoreReview,
        ratingEmailReview,
        achievements,
        FacebookLogin,
        FacebookLogout,
        FacebookShare,
        Tutorial_Step_ID,
        gameTurnNumber,
        ScenarioDifficulty,
        ScenarioEvent,
        LeoAppear,
        LeoDisappear,
        LeoStartMove,
        castDisaster,
        disasterType,
        triggerRiot,
        unlockSkill,

        // scenario events: 1900 + EScenarioType
        ScenarioA = 1900,
        ScenarioB,
        ScenarioC,
        ScenarioD,
        ScenarioE,
        ScenarioF,
        ScenarioG,
        /// <summary>
        /// ScenarioH is 1907, the eighth. A scenario value above 7 gives a number with no name
        /// here, and ToString of such a value is just its digits.
        /// </summary>
        ScenarioH,
    }
}
