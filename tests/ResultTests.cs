using System.Linq;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using Xunit;
using Xunit.Abstractions;
using Assets.Script.Data;

public class ResultTests
{
    readonly ITestOutputHelper output;
    public ResultTests(ITestOutputHelper output) { this.output = output; }

    /// <summary>From the title through scenario select and difficulty to a Scenario 1 game with its start region chosen.</summary>
    static void StartScenario1()
    {
        Harness.Boot();
        Harness.Call("ScenarioManager.set_IsTutorialFinished", "true");
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Frames(10);
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", "1");
        Harness.Frames(10);
        Harness.Call("Panel_DifficultySelect.OnClickEasy");
        Harness.Frames(120);
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Frames(10);
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Frames(10);
    }

    [Fact]
    public void Explore()
    {
        StartScenario1();
        LandscapeManager.Instance.m_block_grayscale_list.Add(new UnityEngine.Material());
        foreach (var city in WorldManager.Instance.GetRegionDictionary().Values.SelectMany(r => r.sourceNodeDictionary.Values).ToList())
            city.ApplyDisasterDamage(city.CityHealthPoint, Assets.Script.Skill.EDisasterType.WAR);
        foreach (var city in WorldManager.Instance.GetRegionDictionary().Values.SelectMany(r => r.sourceNodeDictionary.Values).ToList())
            { city.OnUpdate(); output.WriteLine(city.m_sourceId + " hp " + city.CityHealthPoint + " d " + city.GetIsDestroyed()); }
        output.WriteLine(string.Join(",", WorldManager.Instance.GetRegionDictionary().Values.Select(r => r.regionId + ":" + r.GetRegionDestroyed() + ":" + r.sourceNodeDictionary.Count)) + " alive " + WorldManager.Instance.GetAliveCityCount() + " " + WinLoseManager.Instance);
        WinLoseManager.Instance.CheckGameResult();
        Harness.Frames(400);
        output.WriteLine(Harness.Show());
        var popup = Harness.Active<Panel_ResultPopup>();
        output.WriteLine("panel " + popup.panel.activeSelf + " win " + popup.winLayout.activeSelf + " state " + TimeManager.Instance.GetGameState());
        output.WriteLine("prev " + string.Join(",", ScenarioManager.Instance.PrevPassedScenario.Select(kv => kv.Key + ":" + string.Join("/", kv.Value))));
        output.WriteLine(string.Join(";", UnityEngine.SocialPlatforms.Local.Reports));
        Harness.Call("Panel_ResultPopup.OnClickStatistics");
        Harness.Frames(5);
        output.WriteLine(Harness.Show());
        Harness.Call("Panel_Info.OnClickClose");
        Harness.Call("Panel_ResultPopup.OnClickShare");
        Harness.Frames(5);
        output.WriteLine(Harness.Show());
        Harness.Call("Panel_ResultPopup.OnClickClose");
        Harness.Frames(200);
        output.WriteLine(Harness.Show());
        output.WriteLine("save " + Assets.Script.SaveLoad.SaveLoadManager.Instance.IsSaveExist() + " red " + ScenarioManager.Instance.CurrentRedPlanetsNum);
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Frames(10);
        output.WriteLine(Harness.Show());
        output.WriteLine("red " + ScenarioManager.Instance.CurrentRedPlanetsNum + " pass " + string.Join(",", ScenarioManager.Instance.ScenarioPassRecord.Select(kv => kv.Key + ":" + string.Join("/", kv.Value))));
    }
}
public class ResultExplore2
{
    readonly Xunit.Abstractions.ITestOutputHelper output;
    public ResultExplore2(Xunit.Abstractions.ITestOutputHelper output) { this.output = output; }
    [Xunit.Fact]
    public void ExploreLose()
    {
        Harness.Boot();
        Harness.Call("ScenarioManager.set_IsTutorialFinished", "true");
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Frames(10);
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", "1");
        Harness.Frames(10);
        Harness.Call("Panel_DifficultySelect.OnClickEasy");
        Harness.Frames(120);
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Frames(10);
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Frames(10);
        output.WriteLine("state " + TimeManager.Instance.GetGameState() + " " + Assets.Script.UI.UIManager.Instance.NeedStopTime());
        TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
        foreach (var r in WorldManager.Instance.GetRegionDictionary().Values) r.UpdateDisasterAwarenessPoints(1000);
        for (int i = 0; i < 30; i++)
        {
            Harness.Frames(60);
            if (Harness.Active<Assets.Script.UI.Panel_NewsHint>() != null) { Harness.Call("Panel_NewsHint.OnClickOk"); if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_PAUSE) TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON); }
            output.WriteLine(TimeManager.Instance.PassTurns + " " + WorldManager.Instance.BioCCSResearchPoints + " " + TimeManager.Instance.GetGameState());
        }
        Harness.Frames(300);
        output.WriteLine("panel " + Harness.Active<Assets.Script.UI.Panel_ResultPopup>().panel.activeSelf);
    }
}
public class ResultExplore3
{
    readonly Xunit.Abstractions.ITestOutputHelper output;
    public ResultExplore3(Xunit.Abstractions.ITestOutputHelper output) { this.output = output; }
    [Xunit.Fact]
    public void ExploreRating()
    {
        Harness.Boot();
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Frames(120);
        output.WriteLine(Harness.Show());
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Frames(10);
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Frames(10);
        output.WriteLine("state " + TimeManager.Instance.GetGameState() + " " + ScenarioManager.Instance.CurrentScenarioType + " " + WorldManager.Instance.maxTutorialLayout);
        foreach (var r in WorldManager.Instance.GetRegionDictionary().Values) r.UpdateDisasterAwarenessPoints(1000);
        for (int i = 0; i < 40 && WinLoseManager.Instance.IsWin == false && TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_END; i++)
        {
            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_PAUSE) TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            Harness.Frames(60);
            output.WriteLine(TimeManager.Instance.PassTurns + " " + WorldManager.Instance.BioCCSResearchPoints + " " + TimeManager.Instance.GetGameState());
        }
        Harness.Frames(400);
        output.WriteLine(Harness.Show());
        Harness.Call("Panel_ResultPopup.OnClickClose");
        Harness.Frames(5);
        output.WriteLine(Harness.Show());
        Harness.Call("Panel_RatingPanel.OnClickStars", "5");
        Harness.Frames(40);
        output.WriteLine(Harness.Show());
        Harness.Call("Panel_RatingPanel.OnClickLater");
        Harness.Frames(40);
        output.WriteLine(Harness.Show());
        output.WriteLine("rating " + ScenarioManager.Instance.lastRatingResult + " " + ScenarioManager.Instance.lastRatingTime + " tutfin " + ScenarioManager.Instance.IsTutorialFinished);
        Harness.Call("Panel_NewsHint.OnClickOk");
        Harness.Frames(200);
        output.WriteLine(Harness.Show());
        output.WriteLine("save " + Assets.Script.SaveLoad.SaveLoadManager.Instance.IsSaveExist());
    }
}
