/*
 * End-to-end xUnit tests that play Scenario 1 through the game's own managers and panels. Each
 * test starts a game, drives it with Harness calls, taps and frame steps, then checks manager
 * state and the panel text that Harness.Show returns. Waits are loops of Harness.Frames, ended by
 * a frame count, a month change or a state the test waits for. NextMonth is the shared step that
 * plays to the next month and presses OK on news hints that stop the clock. The save tests write
 * into a fresh data folder, Boot from it, clear IsStartNewGame, press Load, then read the
 * managers' Instance again.
 */
using System.Linq;
using System.Collections.Generic;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using UnityEngine;
using Xunit;

public class AbilityTests
{
    /// <summary>A new Scenario 1 game on EASY, its start region taken and the clock running.</summary>
    static void StartScenario1(string data = null) => WorldTests.PlayScenario1(data);

    /// <summary>
    /// Read afresh on every use, so each assert sees the game state left by the call just before
    /// it.
    /// </summary>
    static TimeManager.EGameState State => TimeManager.Instance.GetGameState();

    [Fact]
    public void AbilityMapShowsPricesInvestsAndUnlocksFurtherAbilities()
    {
        StartScenario1();
        // With no region selected, the first open shows tab 1 and an icon can be chosen.
        Program.Run("tap 20 700");
        Assert.Equal(-1, WorldManager.Instance.GetCurrentSelectRegion());
        // Opening the map must pause the clock; closing it at the end of the test must put it back
        // to GAME_ON.
        Harness.Call("Panel_InGameHUD.OnClickAbility");
        Assert.Equal(TimeManager.EGameState.GAME_PAUSE, State);
        Harness.Tap("AbilityIcon_1201");
        Assert.Contains("TitleText: Export 1201", Harness.Show());
        Harness.Call("Panel_AbilityMap.OnClickTab", "1");
        Harness.Frames(30);
        Harness.Tap("AbilityIcon_1101");
        Assert.Contains("CostText: 20", Harness.Show());
        var abilities = AbilityManager.Instance;
        Assert.DoesNotContain(1102, abilities.UnlockedAbilities);
        // Points are read just before learning, so the 20 shown as CostText can be checked as the
        // exact amount taken off.
        int points = DarkForceManager.Instance.DarkForcePoints;
        // One press both learns 1101 and unlocks 1102, which was checked absent beforehand; the
        // panel then shows the invested warning and no cost line.
        Harness.Call("Panel_AbilityMap.OnClickActiveButton");
        Assert.Contains(1101, abilities.LearntAbilities);
        Assert.Equal(points - 20, DarkForceManager.Instance.DarkForcePoints);
        Assert.Contains(1102, abilities.UnlockedAbilities);
        Assert.Contains("MediaWarningText: Already invested", Harness.Show());
        Assert.DoesNotContain("CostText", Harness.Show());
        // The second learn in a region costs its price plus the region's rise.
        Harness.Tap("AbilityIcon_1102");
        // The shown cost is 40 plus the current GenerateIncrease; for instance an increase of 10
        // must give the text CostText: 50.
        Assert.Contains("CostText: " + (40 + abilities.GenerateIncrease), Harness.Show());
        Assert.Contains("TitleText: Industry 1102", Harness.Show());
        // A media campaign lowers its region's awareness by its value, never below 0.
        var region1 = WorldManager.Instance.GetRegionDictionary()[1];
        // Awareness is raised to a known 50 first, so the campaign's awarenessTotal can be checked
        // as the exact drop; the final 4 is the decimal precision of the float compare.
        region1.UpdateDisasterAwarenessPoints(50f);
        Harness.Tap("AbilityIcon_1301");
        Harness.Call("Panel_AbilityMap.OnClickActiveButton");
        Assert.Equal(50f - abilities.AbilityDictionary[1301].awarenessTotal, region1.GetRegionResearchAwarenessPoints(), 4);
        Harness.Call("Panel_AbilityMap.OnClickClose");
        Assert.Equal(TimeManager.EGameState.GAME_ON, State);
    }

    [Fact]
    public void ClosingTheMapTurnsTheCameraToARegionInvestedInOutOfView()
    {
        StartScenario1();
        Harness.Call("Panel_InGameHUD.OnClickAbility");
        Harness.Frames(10);
        Harness.Call("Panel_AbilityMap.OnClickTab", "4");
        Harness.Frames(80);
        Harness.Tap("AbilityIcon_4101");
        Harness.Call("Panel_AbilityMap.OnClickActiveButton");
        Harness.Call("Panel_AbilityMap.OnClickClose");
        // The 40 frames let the camera finish turning after the close. The check takes the angle
        // between the earth-to-camera vector and the vector from the earth centre to region 4's
        // link point, so under 1 degree means the camera looks straight at region 4.
        Harness.Frames(40);
        var camera = CameraControl.Instance;
        Assert.True(Vector3.Angle(camera.vectorEarthToCamera, WorldManager.Instance[4].linkPointObject.transform.position - camera.EarthCenterPosition) < 1f);
    }

    [Fact]
    public void LearntAbilitiesPolluteAndPayTheirRegionDivestRefundsAndAreSaved()
    {
        // The fresh data folder holds this test's save, which the later Boot reads back.
        string data = Harness.NewDataFolder();
        StartScenario1(data);
        var abilities = AbilityManager.Instance;
        // Both abilities are learnt directly on the manager, without the map: 1101 in region 1 and
        // the export 1201, which must show up as an entry for region 2 in LearntImpExpAbilities.
        abilities.GenerateAbility(1101);
        abilities.GenerateAbility(1201);
        var region1 = WorldManager.Instance.GetRegionDictionary()[1];
        var region2 = WorldManager.Instance.GetRegionDictionary()[2];
        float before = region1.GetRegionPollutionPoints();
        // 120 frames of play must raise region 1's pollution, give it some awareness and start a
        // coin popup count, all from the learnt abilities.
        Harness.Frames(120);
        Assert.True(region1.GetRegionPollutionPoints() > before);
        Assert.True(region1.GetRegionResearchAwarenessPoints() > 0f);
        Assert.True(region1.CoinPopupTurns > 0);
        Assert.NotNull(abilities.LearntImpExpAbilities[2]);
        // Divesting the export takes its effect off the importing region.
        int points = DarkForceManager.Instance.DarkForcePoints;
        abilities.DegenerateAbility(1201);
        // Divesting pays back exactly DegenerateDFP points and leaves region 1's learnt list
        // holding 1101 alone.
        Assert.Equal(points + abilities.DegenerateDFP, DarkForceManager.Instance.DarkForcePoints);
        Assert.False(abilities.LearntImpExpAbilities.ContainsKey(2));
        Assert.Equal(new List<int> { 1101 }, abilities.LearntAbilityDictionary[1]);
        // A divested industry stops paying; a reaction's profit modifier changes what a learnt one pays.
        abilities.GenerateAbility(3101);
        abilities.DegenerateAbility(3101);
        WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic[1101] = 2;
        // With 1101's profit modifier at 2, region 1's popup turns must be OneCoinValue / 4
        // rounded up; for instance a OneCoinValue of 10 gives CeilToInt(2.5) = 3. The table is
        // cleared right after, so later months pay the normal rate.
        NextMonth();
        Assert.Equal(0, WorldManager.Instance.GetRegionDictionary()[3].CoinPopupTurns);
        Assert.Equal(Mathf.CeilToInt(WorldManager.Instance.OneCoinValue / 4f), region1.CoinPopupTurns);
        WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic.Clear();
        // A passed ban holds from the moment the game is loaded.
        WorldManager.Instance.currentWorldReaction.banAbilityDic[2101] = true;
        NextMonth();
        SaveLoadManager.Instance.Save();
        Harness.Boot(data);
        ScenarioManager.Instance.IsStartNewGame = false;
        Harness.Call("Panel_StartMenu.OnClickLoad");
        // Up to 300 single frames are stepped until the loaded AbilityManager exists and has its
        // learnt abilities back; Instance is read afresh each time because it can be null right
        // after Boot.
        for (int i = 0; i < 300 && (AbilityManager.Instance == null || AbilityManager.Instance.LearntAbilities.Count == 0); i++)
            Harness.Frames(1);
        // The ban is checked before any further play, so it must already hold when the load is
        // done.
        Assert.True(AbilityManager.Instance.AbilityDictionary[2101].IsBan);
        Harness.Frames(300);
        // After 300 more frames, the learnt list still holds only 1101, since 1201 was divested
        // before the save, and region 1 keeps its product entry.
        Assert.Equal(new List<int> { 1101 }, AbilityManager.Instance.LearntAbilities);
        Assert.True(AbilityManager.Instance.LearntProductAbilities.ContainsKey(1));
    }

    [Fact]
    public void CopVoteCountsDownResolvesByRegionAwarenessAndPostsItsNews()
    {
        StartScenario1();
        var world = WorldManager.Instance;
        // Awareness of 60 in regions 1 to 3 is what this test relies on to start a COP vote at the
        // next month, with region 1 as the affected region.
        foreach (int id in new[] { 1, 2, 3 })
        {
            world.GetRegionDictionary()[id].UpdateDisasterAwarenessPoints(60f);
        }
        NextMonth();
        WorldReactionData cop = world.activeReactionList.Find(r => r.type == WorldReactionType.COP_VOTE);
        Assert.NotNull(cop);
        Assert.Equal(1, cop.affectRegionId);
        Harness.Frames(2);
        Assert.Contains("TitleText: A climate summit", Harness.Show());
        int countdown = cop.countdownTurn;
        // GetPanel's result is cast to Panel_SourceBillboard to reach its icon for the vote's host
        // city; clicking that icon must open the COP panel.
        var icon = ((Panel_SourceBillboard)UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard)).GetSourceIconDic[cop.holdCityId];
        icon.OnClickCOP();
        Harness.Frames(2);
        Assert.True(icon.copContainer.GetComponent<Panel_COP>().isActiveAndEnabled);
        // At most countdown + 1 months are played, stopping early once the vote leaves the active
        // list; it must then have passed, with CopApproveTime counting one approval.
        for (int i = 0; i <= countdown && world.activeReactionList.Contains(cop); i++)
            NextMonth();
        Assert.Equal(WorldReactionData.ResultType.SUCCESS, cop.result);
        Assert.Equal(1, world.CopApproveTime);

        // The passed vote must add a COP_BAN headline to topNewsList, and 10 frames later a
        // Scenario 1 news hint must be on screen.
        Assert.Contains(world.topNewsList, n => n.locType == ELocType.COP_BAN);
        Harness.Frames(10);
        Assert.Contains("[Panel_NewsHint_Scenario1]", Harness.Show());
        // The passed ban closes the region's investments on the ability map.
        Harness.Call("Panel_InGameHUD.OnClickAbility");
        Harness.Call("Panel_AbilityMap.OnClickTab", "1");
        Harness.Tap("AbilityIcon_1101");
        Assert.Contains("MediaWarningText: Banned by the summit", Harness.Show());
    }

    static NewsPopup News(string title, SequencePriorityType priority)
    {
        // The content is the title plus " text", so later asserts can find an item's body by its
        // title; every item gets the same lastTime and panelStyle.
        return new NewsPopup { title = title, content = title + " text", priorityType = priority, lastTime = 2, panelStyle = 1, objNames = new List<string>() };
    }

    [Fact]
    public void NewsHintPagesMustShowNewsAheadOfSmallNewsThatThenCloseByThemselvesInTurn()
    {
        StartScenario1();
        var news = NewsManager.Instance;
        // Two NORMAL items are queued ahead of two MUST_SHOW ones, so the first page proves that
        // priority, not queue order, chooses what is shown.
        news.PanelNewsList.Add(News("Small", SequencePriorityType.NORMAL));
        news.PanelNewsList.Add(News("Later", SequencePriorityType.NORMAL));
        news.PanelNewsList.Add(News("First", SequencePriorityType.MUST_SHOW));
        news.PanelNewsList.Add(News("Second", SequencePriorityType.MUST_SHOW));
        Harness.Frames(2);
        Assert.Contains("TitleText: First", Harness.Show());
        Assert.Equal(TimeManager.EGameState.GAME_PAUSE, State);
        Harness.Call("Panel_NewsHint_Scenario1.OnClickOk");
        // 15 frames after each OK let the next page come up before it is checked.
        Harness.Frames(15);
        Assert.Contains("TitleText: Second", Harness.Show());
        Harness.Call("Panel_NewsHint_Scenario1.OnClickOk");
        // The last page flies into the news list before it closes.
        Harness.Frames(2);
        Assert.Contains("[Panel_NewsHint_Scenario1]", Harness.Show());
        Harness.Frames(40);
        Assert.DoesNotContain("[Panel_NewsHint_Scenario1]", Harness.Show());
        // The first item in the HUD's news list must have its COP icon shown once the hint pages
        // have closed.
        Assert.True(NewsList.Instance.GetComponentInChildren<NewsListItem>().icons.transform.Find("COP").gameObject.activeSelf);
        Assert.Equal(TimeManager.EGameState.GAME_ON, State);
        Assert.Contains("Small text", Harness.Show());
        // Later must only appear after the clock has run three more months plus 40 frames; for
        // instance from month 5 the loop steps until gameTime reaches 8. By then PanelNewsList
        // must be empty.
        int month = TimeManager.Instance.gameTime;
        while (TimeManager.Instance.gameTime < month + 3) Harness.Frames(10);
        Harness.Frames(40);
        Assert.Contains("Later text", Harness.Show());
        Assert.Empty(news.PanelNewsList);
    }

    [Fact]
    public void InfoPagesShowTheWorldAndEachRegionAndPageRound()
    {
        StartScenario1();
        // 1101 is learnt first, so the world's second panel has at least one "* " line to show.
        AbilityManager.Instance.GenerateAbility(1101);
        Harness.Call("Panel_InGameHUD.OnClickInfo");
        Harness.Frames(2);
        var info = Harness.Active<Panel_Info>();
        Assert.Equal(TimeManager.EGameState.GAME_PAUSE, State);
        Assert.Equal(WorldManager.Instance.StartRegion, info.currentRegion);
        Harness.Call("Panel_Info.OnClickTab", "0");
        Harness.Frames(2);
        Assert.True(info.isWorld);
        // The world page's first panel must contain this exact two-line text for a freshly started
        // Scenario 1 game.
        Assert.Contains("7,605,000\n30/30", info.panel1.contentText.text);
        Assert.Contains("* ", info.panel2.contentText.text);
        Harness.Call("Panel_Info.OnClickTab", "2");
        Harness.Frames(2);
        // Tab 2 must show five non-empty lines in panel 3 and leave panel 2 empty.
        Assert.Equal(5, info.panel3.contentText.text.Split('\n', System.StringSplitOptions.RemoveEmptyEntries).Length);
        Assert.Equal("", info.panel2.contentText.text);
        // One step right gives page 1. Two steps left then go 1 to 0 to 2, so paging wraps round
        // at both ends.
        Harness.Call("Panel_Info.OnClickRight");
        Harness.Frames(30);
        Assert.Equal(1, info.m_nCurrentPageNum);
        Harness.Call("Panel_Info.OnClickLeft");
        Harness.Call("Panel_Info.OnClickLeft");
        Harness.Frames(30);
        Assert.Equal(2, info.m_nCurrentPageNum);
        // A slow drag let go past the right end turns to the next page, past the left end to the previous.
        SlowDrag(info, -2700f);
        // From page 2, a drag to -2700 wraps forward to page 0. From there, a drag to 100 wraps
        // back to page 2, which must come to rest at x -1280.
        Assert.Equal(0, info.m_nCurrentPageNum);
        SlowDrag(info, 100f);
        Assert.Equal(2, info.m_nCurrentPageNum);
        Assert.Equal(-1280f, info.contentTran.anchoredPosition.x);
        Harness.Call("Panel_Info.OnClickClose");
        Assert.False(info.gameObject.activeSelf);
        Assert.Equal(TimeManager.EGameState.GAME_ON, State);
        // With no region selected, the pages open on the world.
        Program.Run("tap 20 700");
        Harness.Call("Panel_InGameHUD.OnClickInfo");
        Harness.Frames(2);
        Assert.True(info.isWorld);
    }

    /// <summary>A drag that leaves the strip at x and rests there a frame before it is let go.</summary>
    static void SlowDrag(Panel_Info info, float x)
    {
        Harness.Call("Panel_Info.OnStartDrag");
        info.contentTran.anchoredPosition = new Vector2(x, 0f);
        Harness.Frames(2);
        Harness.Call("Panel_Info.OnEndDrag");
        // The 30 frames after the release let the page settle before the caller checks the page
        // number and position.
        Harness.Frames(30);
    }

    [Fact]
    public void LeoPageLearnsLeoAbilitiesInTurn()
    {
        StartScenario1();
        CharacterManager.Instance.ShowLeo(101);
        NextMonth(); // closes Leo's story news
        Harness.Tap("LeoButton");
        Harness.Frames(30);
        var leo = Harness.Active<Panel_Leo>();
        Assert.Equal(TimeManager.EGameState.GAME_PAUSE, State);
        // Leo's page offers exactly 7101 and 7102, and 7102 stays locked until 7101 is learnt.
        Assert.Equal(new[] { 7101, 7102 }, leo.behaviourAbilityButtons.Keys);
        var abilities = AbilityManager.Instance;
        Assert.DoesNotContain(7102, abilities.UnlockedAbilities);
        int points = DarkForceManager.Instance.DarkForcePoints;
        // Clicking 7101 must show the active button. Learning it costs 30 points, sets a 0.2
        // reduction for region 1, unlocks 7102 and hides the button again.
        leo.behaviourAbilityButtons[7101].OnPointerClick(null);
        Assert.True(leo.ActiveButton.gameObject.activeSelf);
        Harness.Call("Panel_Leo.OnClickActiveButton");
        Assert.Equal(points - 30, DarkForceManager.Instance.DarkForcePoints);
        Assert.Equal(0.2f, abilities.LearntRumorLeoAbilities[1].leoReduce);
        Assert.Contains(7102, abilities.UnlockedAbilities);
        Assert.False(leo.ActiveButton.gameObject.activeSelf);
        // "Slow Leo down" learnt in his region delays his next move by half the travel interval.
        var city = WorldManager.Instance.GetSourceNode(101);
        // City 101's decrease counter is filled to its limit and the last travel set one full
        // interval back, so without the slow-down IsLeoNeedTravel gives SUCCESS; learning 7102
        // must turn that into FAILURE.
        city.LeoDecreasePollutionNumber = city.LeoCanDecreasePollutionPoints;
        CharacterManager.Instance.LeoTravelTime = TimeManager.Instance.gameTime - (int)CharacterManager.Instance.LeoTravelInterval;
        var ai = Assets.Script.AI.AIManager.Instance.GetLeoAI();
        Assert.Equal(behaviac.EBTStatus.BT_SUCCESS, ai.IsLeoNeedTravel());
        leo.behaviourAbilityButtons[7102].OnPointerClick(null);
        Harness.Call("Panel_Leo.OnClickActiveButton");
        Assert.Equal(behaviac.EBTStatus.BT_FAILURE, ai.IsLeoNeedTravel());
        Harness.Call("Panel_Leo.OnClickClose");
        // The 60 frames let the panel close before it is checked inactive and the clock is checked
        // running again.
        Harness.Frames(60);
        Assert.False(leo.gameObject.activeSelf);
        Assert.Equal(TimeManager.EGameState.GAME_ON, State);
    }

    /// <summary>Plays to the next month, closing the news hints (the story news) that stop the clock on the way.</summary>
    static void NextMonth()
    {
        int month = TimeManager.Instance.gameTime;
        while (TimeManager.Instance.gameTime == month)
        {
            // The ?. and == true together treat a missing panel as closed; steps of 10 frames mean
            // a month change is noticed at most 10 frames late.
            if (UIManager.Instance.GetPanel(UIPanelType.InGame_NewsHint)?.gameObject.activeSelf == true) Harness.Call("Panel_NewsHint.OnClickOk");
            Harness.Frames(10);
        }
    }

    /// <summary>A learnt industry raises its region by its AwarenessOneTurn a month until it has given its AwarenessTotal, counted
    /// over a save and load; divested and bought again, it gives from nothing again.</summary>
    [Fact]
    public void AnAbilityGivesItsAwarenessTotalAndNoMoreOverALoad()
    {
        string data = Harness.NewDataFolder();
        StartScenario1(data);
        AbilityManager.Instance.GenerateAbility(2101);
        for (int i = 0; i < 4; i++) NextMonth();
        // Four months must give region 2 exactly 4 awareness, one per month from 2101.
        Assert.Equal(4f, WorldManager.Instance.GetRegionDictionary()[2].GetRegionResearchAwarenessPoints(), 4);
        SaveLoadManager.Instance.Save();
        Harness.Boot(data);
        ScenarioManager.Instance.IsStartNewGame = false;
        Harness.Call("Panel_StartMenu.OnClickLoad");
        Harness.Frames(300);
        // After the load, the clock is started with the play button before more months are played.
        Harness.Tap("playButton");
        for (int i = 0; i < 8; i++) NextMonth();
        var region2 = WorldManager.Instance.GetRegionDictionary()[2];
        // At one a month, eight more months would reach 12; the total must still equal
        // awarenessTotal, so the gain stops once it is all given, counted across the save and
        // load.
        Assert.Equal(AbilityManager.Instance.AbilityDictionary[2101].awarenessTotal, region2.GetRegionResearchAwarenessPoints(), 4);
        AbilityManager.Instance.DegenerateAbility(2101);
        AbilityManager.Instance.GenerateAbility(2101);
        NextMonth();
        // After divesting and buying again the count starts from nothing, so one more month adds
        // 1; 11 here matches an awarenessTotal of 10 already reached.
        Assert.Equal(11f, region2.GetRegionResearchAwarenessPoints(), 4);
    }

    [Fact]
    public void RequirementMarkerShortcutOpensTheAbilityMapOnItsRegion()
    {
        StartScenario1();
        var region3 = WorldManager.Instance.GetRegionDictionary()[3];
        // Awareness of 20 in region 3 must raise a requirement at the next month, whose marker
        // shows once the camera looks at the region.
        region3.UpdateDisasterAwarenessPoints(20f);
        NextMonth();
        CameraControl.Instance.SetCameraLookEarthPosition(region3.linkPointObject.transform.position, CameraControl.Instance.targetCamera.fieldOfView);
        Harness.Frames(30);
        // GameObject.Find only returns active objects, so this also checks that the marker is
        // present and active.
        var marker = UnityEngine.GameObject.Find("Requirement_3_Icon").GetComponent<RequirementIcon>();
        Assert.True(marker.iconContainer.activeSelf);
        marker.OnClickShortcutButton();
        var map = Harness.Active<Panel_AbilityMap>();
        Assert.True(map.ThirdSelected.gameObject.activeSelf);
        Assert.Equal(TimeManager.EGameState.GAME_PAUSE, State);
        // The shortcut must open the map paused with region 3 chosen, and 3101 must carry the
        // requirement hint as one of the required abilities.
        Assert.Equal(new List<int> { 3101, 3102, 3201 }, WorldManager.Instance.currentWorldReaction.requireAbilities);
        Harness.Frames(30);
        Harness.Tap("AbilityIcon_3101");
        Assert.Contains("requirementHintText: Tied to a requirement of the region", Harness.Show());
    }

    [Fact]
    public void ShelterReactionRunsItsCountdownThenBuildsShelters()
    {
        StartScenario1();
        // Awareness of 45 in every region is what this test relies on to start BUILD_SHELTER, with
        // new shelter cities in region 6.
        foreach (var region in WorldManager.Instance.GetRegionDictionary().Values) region.UpdateDisasterAwarenessPoints(45f);
        NextMonth();
        WorldReactionData shelter = WorldManager.Instance.activeReactionList.Find(r => r.type == WorldReactionType.BUILD_SHELTER);
        Assert.NotNull(shelter);
        var region6 = WorldManager.Instance.GetRegionDictionary()[6];
        Assert.NotEmpty(region6.NewShelterCityList);
        while (WorldManager.Instance.activeReactionList.Contains(shelter)) NextMonth();
        Assert.Equal(WorldReactionData.ResultType.SUCCESS, shelter.result);
        Assert.Equal(shelter.shelterNumber, region6.NewShelterCityList.Count(id => WorldManager.Instance.GetSourceNode(id).ShelterCountDown > 0));
        // Its news, paged after the month's other headlines, names both cities and flies to the first.
        for (int i = 0; i < 5 && !Harness.Show().Contains("TitleText: Shelter building succeeds"); i++)
        {
            Harness.Frames(30);
            Harness.Call("Panel_NewsHint.OnClickOk");
            Harness.Frames(15);
        }
        Assert.Contains("TitleText: Shelter building succeeds", Harness.Show());
        Harness.Frames(30);
        Harness.Call("Panel_NewsHint.OnClickOk");
        Harness.Frames(60);
        Vector3 city = WorldManager.Instance.GetSourceNode(region6.NewShelterCityList[0]).transform.position;
        // After its OK the camera must face the first new shelter city within 1 degree.
        Assert.True(Vector3.Angle(CameraControl.Instance.vectorEarthToCamera, city - CameraControl.Instance.EarthCenterPosition) < 1f);
    }
}

public class StoryNewsTests
{
    /// <summary>
    /// Titles are looked up through localization, so the test matches the text the game actually
    /// shows.
    /// </summary>
    static string T(string key) => Assets.Script.Localization.LocalizationManager.Instance.GetText(key);

    /// <summary>The regions grow aware and the world warms until Leo comes: each first-appearance story opens once and closes on its
    /// OK; then a war destroys city 205. The top news go into the HUD's news list, which comes back after a load with the phase text.</summary>
    [Fact]
    public void TopNewsAndFirstAppearanceStoriesShowOnceAndTheNewsListIsSaved()
    {
        string data = Harness.NewDataFolder();
        WorldTests.PlayScenario1(data);
        var world = WorldManager.Instance;
        foreach (var region in world.GetRegionDictionary().Values) region.UpdateDisasterAwarenessPoints(35f);
        // Pollution is raised by MaxCarbonAmount times the gap between LeoPhase1Temp and the
        // current temperature; for instance a gap of 0.5 and a maximum of 1000 adds 500.
        world.UpdatePollutionTotalAmount(world.GlobalTable.MaxCarbonAmount * (CharacterManager.Instance.LeoPhase1Temp - world.WorldTemperature));
        string[] stories = new[] { "LeoAppear", "COP", "GovernmentAction", "Requirement" }.Select(k => T("LOC_Sequence_Title_" + k)).ToArray();
        var clicked = new List<string>();
        // The loop runs up to 2000 two-frame steps. Frames where a sequence is running are
        // skipped; otherwise each shown hint's title is recorded and OK pressed. It stops once all
        // four story titles have been seen.
        for (int i = 0; i < 2000 && !stories.All(clicked.Contains); i++)
        {
            Harness.Frames(2);
            string shown = Harness.Show();
            if (world.IsSequenceStart || !shown.Contains("[Panel_NewsHint")) continue;
            clicked.Add(System.Text.RegularExpressions.Regex.Match(shown, "TitleText: (.*)").Groups[1].Value);
            Harness.Call("Panel_NewsHint.OnClickOk");
            Harness.Frames(15);
        }
        // Each story title must appear exactly once, so a story shown twice fails as well.
        Assert.All(stories, t => Assert.Single(clicked, t));
        var city = world.GetSourceNode(205);
        // Damage equal to city 205's full health destroys it by war.
        city.ApplyDisasterDamage(city.CityHealthPoint, Assets.Script.Skill.EDisasterType.WAR);
        int month = TimeManager.Instance.gameTime;
        while (TimeManager.Instance.gameTime == month) Harness.Frames(10);
        // These rows must show in the HUD both before and after the load, proving that the news
        // list and the phase text are saved.
        string[] rows = { "text: Region 2: City 205 is destroyed", "text: Leo appears in City ", "phaseText: Phase 4" };
        Assert.All(rows, r => Assert.Contains(r, Harness.Show()));
        SaveLoadManager.Instance.Save();
        Harness.Boot(data);
        ScenarioManager.Instance.IsStartNewGame = false;
        Harness.Call("Panel_StartMenu.OnClickLoad");
        Harness.Frames(300);
        Assert.All(rows, r => Assert.Contains(r, Harness.Show()));
        Assert.Contains(WorldManager.Instance.topNewsList, n => n.locType == ELocType.CITY_DESTROYED);
    }

    /// <summary>A government's story news still waiting at a save comes back on load; its OK closes it and turns the camera above its city.</summary>
    [Fact]
    public void StoryNewsPendingAtASaveClosesAfterTheLoadAndLooksAtItsCity()
    {
        string data = Harness.NewDataFolder();
        WorldTests.PlayScenario1(data);
        // A government-action story is queued at city 205 and the game saved before the story is
        // shown.
        SequenceManager.Instance.Queue(TutorialType.GOVERNMENT_ACTION_APPEAR, WorldManager.Instance.GetSourceNode(205).transform);
        SaveLoadManager.Instance.Save();
        Harness.Boot(data);
        Harness.Call("Panel_StartMenu.OnClickLoad");
        // Waits up to 300 single frames for the loaded game to bring up the news hint, then 30
        // more before pressing OK.
        for (int i = 0; i < 300 && Harness.Active<Panel_NewsHint>() == null; i++) Harness.Frames(1);
        Harness.Frames(30);
        Harness.Call("Panel_NewsHint.OnClickOk");
        Harness.Frames(60);
        // The expected view point lies 5.5 units above the city along world up, and the camera
        // must face it within 1 degree.
        Vector3 city = WorldManager.Instance.GetSourceNode(205).transform.position + Vector3.up * 5.5f;
        Assert.True(Vector3.Angle(CameraControl.Instance.vectorEarthToCamera, city - CameraControl.Instance.EarthCenterPosition) < 1f);
    }
}
