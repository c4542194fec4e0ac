/*
 * Drives whole games through the harness to their end and checks the result popup, the reports
 * recorded, and where the close, share and statistics buttons lead. Each test enters Scenario 1
 * through the menus with StartScenario1. It then forces an outcome: war damage to every city wins
 * (DestroyEveryCity), and maximum awareness in every region loses (RaiseResearchToItsMaximum).
 * Both helpers step frames until TimeManager reports GAME_END, then run extra frames so the result
 * sequence can open Panel_ResultPopup before it is read. Tests that check achievement and score
 * reports clear Local.Reports first, so their assertions see only this game's entries.
 */
using System;
using System.IO;
using System.Linq;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Skill;
using Assets.Script.UI;
using UnityEngine.SocialPlatforms;
using Xunit;

/// <summary>Winning, losing and the result screen: the monthly check, the win's rewards, the close flow, the info pages.</summary>
public class ResultTests
{
    /// <summary>
    /// Checks done before every frame, so a condition that is already true costs zero frames. It
    /// stops at the budget without failing, which leaves the caller to assert the outcome; with the
    /// default 2000, a condition met after 10 frames stops the loop after 10 steps.
    /// </summary>
    static void RunUntil(Func<bool> done, int frames = 2000)
    {
        for (int i = 0; i < frames && !done(); i++) Harness.Frames(1);
    }

    /// <summary>
    /// True once TimeManager reports GAME_END, the state that the helpers and the left-alone test
    /// wait for.
    /// </summary>
    static bool Ended() => TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END;

    /// <summary>Scenario select (the tutorial done) → Scenario 1 on EASY → the opening news and its start region; the clock runs.</summary>
    static string StartScenario1(string dir = null)
    {
        // With no folder given, a fresh data folder is made and booted. A caller that passes one,
        // as the close test does for its second win, is already back at scenario select, so only
        // the scenario and difficulty clicks repeat.
        if (dir == null)
        {
            dir = Harness.NewDataFolder();
            // The global save is written before Boot, because the saved global state is loaded
            // when the game boots.
            File.WriteAllText(Path.Combine(dir, "save_global.json"), "{\"ScenarioManager\":{\"4\":true}}");
            Harness.Boot(dir);
            Harness.Call("Panel_StartMenu.OnClickStart");
        }
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", "1");
        Harness.Call("Panel_DifficultySelect.OnClickEasy");
        // Waits up to 400 frames for the opening news, which ChooseStartRegion then works through.
        RunUntil(() => Harness.Active<Panel_StartNews>() != null, 400);
        WorldTests.ChooseStartRegion();
        Harness.Frames(2);
        return dir;
    }

    /// <summary>Every city takes a war's damage to its whole population, as a disaster's hit does; the month's end destroys it,
    /// then the result's sequence plays.</summary>
    static Panel_ResultPopup DestroyEveryCity()
    {
        // ToList takes a fixed list of all cities first, so the loop does not enumerate the
        // dictionaries while it damages the cities.
        foreach (var city in WorldManager.Instance.GetRegionDictionary().Values.SelectMany(r => r.sourceNodeDictionary.Values).ToList())
            city.ApplyDisasterDamage(city.CityHealthPoint, EDisasterType.WAR);
        // The 250 frames after GAME_END let the result sequence play. Read any earlier,
        // Harness.Active would find no popup.
        RunUntil(Ended);
        Harness.Frames(250);
        return Harness.Active<Panel_ResultPopup>();
    }

    /// <summary>Every region's awareness at its maximum, as disasters raise it; each month adds it to the research until
    /// the maximum ends the game (the player closes the news hints on the way), then the result's sequence plays.</summary>
    static Panel_ResultPopup RaiseResearchToItsMaximum()
    {
        foreach (var region in WorldManager.Instance.GetRegionDictionary().Values)
            region.UpdateDisasterAwarenessPoints(WorldManager.Instance.MaxRegionAwareness);
        // Up to 3000 frames; a news hint that opens on the way is closed on the same frame.
        for (int i = 0; i < 3000 && !Ended(); i++)
        {
            Harness.Frames(1);
            if (Harness.Active<Panel_NewsHint>() != null) Harness.Call("Panel_NewsHint.OnClickOk");
        }
        // 300 frames, more than the win path's 250, let the loss's result sequence finish.
        Harness.Frames(300);
        return Harness.Active<Panel_ResultPopup>();
    }

    [Fact]
    public void ResearchAtItsMaximumLosesAndTheResultShowsTheLoss()
    {
        // Cleared first so the final Assert.Empty shows that a loss reports no achievement or
        // score.
        Local.Reports.Clear();
        StartScenario1();
        var popup = RaiseResearchToItsMaximum();

        Assert.False(WinLoseManager.Instance.IsWin);
        Assert.Equal(WorldManager.Instance.MaxBioCCSResearchPoints, WorldManager.Instance.BioCCSResearchPoints);
        Assert.True(popup.panel.activeSelf && popup.loseLayout.activeSelf && !popup.winLayout.activeSelf);
        Assert.Equal("The research is complete. You lose.", popup.loseDescriptionText.text);
        Assert.Equal(new[] { "Cities left", "Temperature rise", "Time played" }, popup.lose_title_box_list.Select(t => t.text));
        // Nothing damaged any city, so all 30 remain. The third box shows time played split into
        // years and months.
        Assert.Equal("30", popup.lose_content_box_list[0].text);
        Assert.Equal("Years 1\nMonths 6", popup.lose_content_box_list[2].text);
        // A loss records no scenario as passed.
        Assert.Empty(ScenarioManager.Instance.PrevPassedScenario);
        Assert.Empty(Local.Reports);
    }

    /// <summary>A Scenario 1 game left alone: the melting ice raises every region's awareness twice by 12 percent points of
    /// MaxRegionAwareness, a region's requirement starts, and the research loses the game within ten years (play shows seven
    /// years and nine months); a region wiped out on the way does no more research.</summary>
    [Fact]
    public void LeftAloneAwarenessStartsARequirementAndTheResearchLosesWithinTenYears()
    {
        StartScenario1();
        var region6 = WorldManager.Instance.GetRegionDictionary()[6];
        bool requirement = false;
        // Stops at the frame budget, at game time 120 or at the game's end, whichever comes first.
        for (int i = 0; i < 120 * 120 && TimeManager.Instance.gameTime < 120 && !Ended(); i++)
        {
            Harness.Frames(1);
            Harness.CloseNewsHint();
            // Ored across frames because the requirement may no longer be active when the loop
            // stops.
            requirement |= WorldManager.Instance.activeReactionList.Exists(r => r.type == WorldReactionType.REGION_REQUIREMENT);
            // Region 6 is wiped out at game time 60. The destroyed check keeps the damage from
            // repeating on later frames that still read 60.
            if (TimeManager.Instance.gameTime == 60 && !region6.GetRegionDestroyed())
                foreach (var city in region6.sourceNodeDictionary.Values.ToList()) city.ApplyDisasterDamage(city.CityHealthPoint, EDisasterType.WAR);
        }
        Assert.True(requirement);
        Assert.True(Ended() && !WinLoseManager.Instance.IsWin);
        Assert.Equal(WorldManager.Instance.MaxBioCCSResearchPoints, WorldManager.Instance.BioCCSResearchPoints);
        // The destroyed region keeps its awareness but contributes no research points.
        Assert.True(region6.GetRegionDestroyed() && region6.GetAwarenessPercent > 0 && region6.RegionBioResearchPoints == 0);
    }

    [Fact]
    public void DestroyingEveryRegionWinsWithItsAchievementsAndScore()
    {
        // Cleared so that the expected list below is the whole set of reports from this win.
        Local.Reports.Clear();
        StartScenario1();
        var popup = DestroyEveryCity();

        Assert.True(WinLoseManager.Instance.IsWin);
        Assert.True(popup.panel.activeSelf && popup.winLayout.activeSelf && !popup.loseLayout.activeSelf);
        Assert.Equal("The world has fallen. You win!", popup.winDescriptionText.text);
        Assert.Equal(new[] { "Research", "Temperature rise", "Time played" }, popup.win_title_box_list.Select(t => t.text));
        // The win comes a few frames after the start, before any research accrues, so the box
        // reads 0%.
        Assert.Equal("0%", popup.win_content_box_list[0].text);
        // The win records Scenario 1 as passed at EASY only.
        Assert.Equal(new[] { EScenarioType.SCENARIO1 }, ScenarioManager.Instance.PrevPassedScenario.Keys);
        Assert.Equal(new[] { GameDifficulty.EASY }, ScenarioManager.Instance.PrevPassedScenario[EScenarioType.SCENARIO1]);
        // The table's Scenario 1 rows for any difficulty; the quick win's "MORE 0" result and "LESS 24" months both hold.
        Assert.Equal(new[] { "progress ACH_SCENARIO1_WIN 100", "progress ACH_SCENARIO1_QUICK_WIN 100", "score Scenario1_Easy " + TimeManager.Instance.PassTurns },
            Local.Reports);
    }

    [Fact]
    public void ClosingAWinEndsTheGameAndScenarioSelectPaysItOncePerDifficulty()
    {
        // The folder is kept so the second run reuses the same saves.
        string dir = StartScenario1();
        DestroyEveryCity();
        Harness.Call("Panel_ResultPopup.OnClickClose");
        RunUntil(() => Harness.Active<Panel_ScenarioSelect>() != null, 400);

        // After a won game is closed, no in-progress game save is left in the folder.
        Assert.False(File.Exists(Path.Combine(dir, "save_game.json")));
        Assert.NotNull(Harness.Active<Panel_StartMenu>());
        // The first EASY win of Scenario 1 pays one red planet.
        Assert.Equal(1, ScenarioManager.Instance.CurrentRedPlanetsNum);
        Assert.Equal(new[] { GameDifficulty.EASY }, ScenarioManager.Instance.GetPassDifficulty(EScenarioType.SCENARIO1));

        // A second EASY win in the same folder leaves the count at 1, so the pay is given once per
        // difficulty.
        StartScenario1(dir);
        DestroyEveryCity();
        Harness.Call("Panel_ResultPopup.OnClickClose");
        RunUntil(() => Harness.Active<Panel_ScenarioSelect>() != null, 400);
        Assert.Equal(1, ScenarioManager.Instance.CurrentRedPlanetsNum);
    }

    [Fact]
    public void TheTutorialsResultAsksForARatingThenOpensTheStoreAndSavesTheAnswer()
    {
        // A fresh boot with no global save, so Start leads into the tutorial's opening news.
        string dir = Harness.Boot();
        Harness.Call("Panel_StartMenu.OnClickStart");
        RunUntil(() => Harness.Active<Panel_StartNews_Tutorial>() != null, 400);
        // Two OK clicks page through the tutorial's opening news. Block 1001 then picks the start
        // region, and OK confirms it.
        Harness.Call("Panel_StartNews_Tutorial.OnClickNewsButtonOk");
        Harness.Call("Panel_StartNews_Tutorial.OnClickNewsButtonOk");
        WorldTests.TapBlock(1001);
        Harness.Call("Panel_StartRegionButton.OnClickOK");
        RunUntil(() => Harness.Active<Panel_NewsHint>() != null, 100);
        Harness.Call("Panel_InGameHUD.OnClickAbility");
        RaiseResearchToItsMaximum();
        // Closing the tutorial's result opens the rating panel.
        Harness.Call("Panel_ResultPopup.OnClickClose");
        var rating = Harness.Active<Panel_RatingPanel>();

        // Four stars: after 30 frames the star panel is hidden, the fourth star is lit and the
        // second confirm panel is shown.
        Harness.Call("Panel_RatingPanel.OnClickStars", "4");
        Harness.Frames(30);
        Assert.False(rating.transform.FindExisting("ratingPanel").gameObject.activeSelf);
        Assert.True(rating.transform.FindExisting("ratingPanel/img_star_4/img_red_star").gameObject.activeSelf);
        Assert.True(rating.transform.FindExisting("confirmPanel_type2").gameObject.activeSelf);
        // Cleared so that the assertion sees only what OnClickRating opens.
        UnityEngine.Application.OpenedUrls.Clear();
        Harness.Call("Panel_RatingPanel.OnClickRating");

        Assert.Equal(new[] { "http://play.google.com/store/apps/details?id=com.example.game" }, UnityEngine.Application.OpenedUrls);
        Assert.Null(Harness.Active<Panel_RatingPanel>());
        Assert.NotNull(Harness.Active<Panel_NewsHint>());
        // The answer persists, both in the manager's flag and as a key set to true in the global
        // save file.
        Assert.True(ScenarioManager.Instance.lastRatingResult);
        Assert.Contains("\"7\":true", File.ReadAllText(Path.Combine(dir, "save_global.json")));
    }

    [Fact]
    public void ShareWhileLoggedOutOffersTheSharePanelWhoseLoginFails()
    {
        StartScenario1();
        DestroyEveryCity();
        // While logged out, Share opens the social share panel.
        Harness.Call("Panel_ResultPopup.OnClickShare");
        Assert.NotNull(Harness.Active<Panel_SocialShare>());

        // Its own Share closes the panel, and the harness display shows the Facebook error
        // message.
        Harness.Call("Panel_SocialShare.OnClickShare");
        Assert.Null(Harness.Active<Panel_SocialShare>());
        Assert.Contains("_txtMessage: Facebook error: Facebook is not available: not logged in", Harness.Show());
    }

    [Fact]
    public void StatisticsOpensTheInfoPagesOverTheEndedGame()
    {
        StartScenario1();
        DestroyEveryCity();
        // Two frames let the info panel open.
        Harness.Call("Panel_ResultPopup.OnClickStatistics");
        Harness.Frames(2);

        var info = Harness.Active<Panel_Info>();
        // The info pages show the region currently selected on the map.
        Assert.Same(WorldManager.Instance.GetRegionDictionary()[WorldManager.Instance.GetCurrentSelectRegion()], info.currentRegion);
        Assert.EndsWith("\n0\n0/5\n0 MT", info.panel1.contentText.text);
        // The game stays ended while the info pages are open. Closing them leaves the result popup
        // in place.
        Assert.True(Ended());
        Harness.Call("Panel_Info.OnClickClose");
        Assert.Null(Harness.Active<Panel_Info>());
        Assert.True(Ended());
        Assert.NotNull(Harness.Active<Panel_ResultPopup>());
    }
}
