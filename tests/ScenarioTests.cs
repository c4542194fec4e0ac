using System.Linq;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Skill;
using Assets.Script.UI;
using UnityEngine;
using Xunit;

public class ScenarioTests
{
    /// <summary>Scenario select (unlocked with red planets as the player does), the difficulty, then the scene; the
    /// opening news' two clicks choose the start region and the play button starts the clock.</summary>
    static void Enter(int scenario, string difficulty = "Easy", bool play = true)
    {
        Harness.Boot();
        ScenarioManager.Instance.IsTutorialFinished = true;
        Harness.Call("Panel_StartMenu.OnClickStart");
        ScenarioManager.Instance.CurrentRedPlanetsNum = 20;
        Harness.Call("Panel_ScenarioSelect.OnClickUnLockBtn", "SCENARIO" + scenario);
        Harness.Call("Panel_ScenarioSelect.OnClickPopupUnLockBtn");
        Harness.Frames(110);
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", scenario.ToString());
        Harness.Frames(10);
        Harness.Call("Panel_DifficultySelect.OnClick" + difficulty);
        Harness.Frames(200);
        if (!play) return;
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Frames(2);
        Harness.Tap("playButton");
    }

    [Fact]
    public void Scenario2DisasterSkillsChangeTheDisasterRulesAndTheHeatPays()
    {
        Enter(2);
        Assert.Equal("Scenario2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        var disasters = Assert.IsType<DisasterManager_Scenario2>(DisasterManager.Instance);
        Assert.IsType<DarkForceManager_Scenario2>(DarkForceManager.Instance);
        int life = disasters.GetDisasterLifeTime(EDisasterType.HOTAIR, 1), spread = disasters.GetDisasterSpreadRange(EDisasterType.HOTAIR);
        Assert.False(disasters.IsTokenRetrieveEnable(EDisasterType.HOTAIR));
        Assert.False(disasters.IsAutoTriggerWar());

        int points = DarkForceManager.Instance.DarkForcePoints;
        AbilityManager.Instance.GenerateAbility(1101);
        AbilityManager.Instance.GenerateAbility(1301);
        Assert.Equal(points - 45, DarkForceManager.Instance.DarkForcePoints);
        Assert.Equal(life + 2, disasters.GetDisasterLifeTime(EDisasterType.HOTAIR, 1));
        Assert.Equal(spread + 1, disasters.GetDisasterSpreadRange(EDisasterType.HOTAIR));
        Assert.Equal(5f, disasters.IncreaseCarbonBySkills(EDisasterType.HOTAIR));
        Assert.True(disasters.IsTokenRetrieveEnable(EDisasterType.HOTAIR));
        Assert.True(disasters.IsAutoTriggerWar());
        Assert.Equal(5f, ((AbilityManager_Scenario2)AbilityManager.Instance).GetAwarenessShow(EDisasterType.HOTAIR));
    }
}
