namespace Assets.Script.UI
{
    /// <summary>
    /// Panel kinds. The in-game panels hold the values 2 to 32, which a new game clears (GameManager);
    /// the title and front-end panels lie outside that range.
    /// </summary>
    public enum UIPanelType
    {
        Start_Menu = 0,
        Loading_Page = 1,

        InGame_HUD = 2,
        InGame_SourceBillboard,
        InGame_ResultPopup,
        InGame_Settings,
        InGame_Ability,
        InGame_DisasterInfo,
        InGame_Info,
        InGame_Leo,
        InGame_NewsHint,
        InGame_NewsSmall,
        InGame_Overview,
        InGame_Rating,
        InGame_ShowTime,
        InGame_TutorialHint,
        InGame_TutorialObject,
        Ingame_loading,
        Start_News,
        Start_Region,
        PopUp_Description,
        Disaster_Precast,
        SocialShare,
        User_Manual,

        AskQuit = 33,
        Dynamic_Update,
        PopUp_MessageBox,
        PopUp_Scenario_Select,
        PopUp_Difficulty,
        RedPlanetShop,
    }
}
