using System.Linq;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using Xunit;
using Xunit.Abstractions;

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
