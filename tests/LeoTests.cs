using System;
using System.Linq;
using Assets.Script.AI;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.UI;
using UnityEngine;
using Xunit;

public class LeoTests
{
    static CharacterLeo Leo => CharacterManager.Instance.Leo;
    static WorldManager World => WorldManager.Instance;
    static int Month => TimeManager.Instance.gameTime;

    /// <summary>A Scenario 1 game from the start menu: the start news, its region, then the clock runs.</summary>
    static string StartGame()
    {
        string data = Harness.Boot();
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Frames(60);
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Frames(5);
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Frames(30);
        Harness.Call("TimeManager.TimePlay");
        return data;
    }

    /// <summary>Lets months pass, closing the news hints that stop the clock, until done (at most 150 months).</summary>
    static void PlayUntil(Func<bool> done)
    {
        int end = Month + 150;
        while (!done() && Month < end)
        {
            Harness.Frames(30);
            if (Harness.Show().Contains("[Panel_NewsHint_Tutorial]")) Harness.Call("Panel_NewsHint_Tutorial.OnClickOk");
        }
        Assert.True(done(), "month " + Month + " " + TimeManager.Instance.GetGameState() + " leo " + Leo.ActiveState + "\n" + Harness.Show());
    }

    [Fact]
    public void LeoAppearsWhenTheWorldWarmsAndIsRebornAfterItsCityDies()
    {
        StartGame();
        PlayUntil(() => Leo.ActiveState != CharacterState.Hide);
        Assert.True(World.WorldTemperature > CharacterManager.Instance.LeoPhase1Temp);
        Assert.Equal(LeoPhase.phase1, CharacterManager.Instance.LeoCurrentPhase);
        SourceNode city = World.GetSourceNode(Leo.StaySourceId);
        Assert.Contains(CityEventType.LEO, city.CityEventTypeList);
        var news = World.topNewsList.Where(n => n.locParams != null && n.locParams.Contains("LOC_City_" + city.m_sourceId)).Select(n => n.locType).ToList();
        Assert.Equal(new[] { ELocType.FOUNDATION_APPEAR, ELocType.LEO_CLEANING_CARBON }, news);
        Assert.True(NewsList.Instance.GetComponentInChildren<NewsListItem>().icons.transform.Find("LEO").gameObject.activeSelf);

        // The AI takes Leo away from a ruined city while it has moves left; without, Leo is removed.
        var ruined = new System.Collections.Generic.List<int>();
        PlayUntil(() =>
        {
            if (Leo.ActiveState == CharacterState.Hide) return true;
            if (!ruined.Contains(Leo.StaySourceId)) { ruined.Add(Leo.StaySourceId); World.GetSourceNode(Leo.StaySourceId).SetIsDestroyed(true); }
            return false;
        });
        Assert.Equal(CharacterManager.Instance.LeoMovingLimit, ruined.Count);
        Assert.Equal(1, CharacterManager.Instance.LeoKillTime);
        int hidden = Month;
        PlayUntil(() => Leo.ActiveState != CharacterState.Hide);
        Assert.True(Month - hidden >= Leo.ReBirthTime);
        Assert.DoesNotContain(Leo.StaySourceId, ruined);
    }
}
