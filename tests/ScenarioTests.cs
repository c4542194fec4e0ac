/*
 * Plays the later scenarios through the real menus and checks each one's own managers, rules, win
 * and loss texts, and red-planet pay. Enter is the shared route in: boot, tutorial marked done, 20
 * red planets, the scenario's unlock bought, then the scenario and a difficulty picked and play
 * started. Its fixed frame waits let each panel's transition finish before the next click. Tests
 * then cast the singletons to their scenario subclasses, set counters, grant points or recruit
 * followers directly, and step frames until a condition holds or a bounded budget runs out.
 * RunUntilEnded waits for GAME_END and then for the result popup.
 */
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
    internal static void Enter(int scenario, string difficulty = "Easy", bool play = true)
    {
        Harness.Boot();
        ScenarioManager.Instance.IsTutorialFinished = true;
        Harness.Call("Panel_StartMenu.OnClickStart");
        // 20 red planets cover every unlock price these tests pay (the red-planet sums below
        // subtract 3, 5, 8 and 10) before the unlock button is clicked.
        ScenarioManager.Instance.CurrentRedPlanetsNum = 20;
        Harness.Call("Panel_ScenarioSelect.OnClickUnLockBtn", "SCENARIO" + scenario);
        Harness.Call("Panel_ScenarioSelect.OnClickPopupUnLockBtn");
        // 110 frames let the unlock play out before the scenario is picked.
        Harness.Frames(110);
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", scenario.ToString());
        Harness.Frames(10);
        Harness.Call("Panel_DifficultySelect.OnClick" + difficulty);
        // 200 frames bring up the scenario's scene and its opening news.
        Harness.Frames(200);
        // With play false the test is left at the opening news, before a start region is chosen.
        if (!play) return;
        WorldTests.ChooseStartRegion();
        Harness.Frames(2);
        Harness.Tap("playButton");
    }

    [Fact]
    public void Scenario2DisasterSkillsChangeTheDisasterRulesAndTheHeatPays()
    {
        Enter(2);
        Assert.Equal("Scenario2", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Scenario 2 uses its own disaster and currency managers. Before any skill is learnt,
        // hot-air tokens cannot be retrieved and war does not trigger on its own.
        var disasters = Assert.IsType<DisasterManager_Scenario2>(DisasterManager.Instance);
        Assert.IsType<DarkForceManager_Scenario2>(DarkForceManager.Instance);
        Assert.False(disasters.IsTokenRetrieveEnable(EDisasterType.HOTAIR));
        Assert.False(disasters.IsAutoTriggerWar());

        // Nothing learnt yet: the warming world pays by degree, and entering Phase 2 pays its coins.
        var world = WorldManager.Instance;
        // Steps ten frames at a time, at most 3000, until Phase 2. The gain must be more than the
        // Phase 2 entry pay alone; if EnterP2Currency were 2 and OneCoinValue 10, it would have to
        // exceed 20 points.
        int points = DarkForceManager.Instance.DarkForcePoints;
        for (int i = 0; i < 300 && world.CurrentGamePhase < GamePhase.Phase2; i++) Harness.Frames(10);
        Assert.True(DarkForceManager.Instance.DarkForcePoints > points + world.GlobalTable.EnterP2Currency * world.OneCoinValue);
        // Skills are bought only once the disaster button is showing.
        for (int i = 0; i < 300 && !SequenceManager.Instance.IsDisasterButtonShow; i++) Harness.Frames(1);

        // Baselines for hot-air damage on block 1001, lifetime at level 1 and spread range, taken
        // before learning so the changes can be compared.
        points = DarkForceManager.Instance.DarkForcePoints;
        Block block = world.GetBlockDictionary()[1001];
        int damage = disasters.GetDisasterDamage(EDisasterType.HOTAIR, block), life = disasters.GetDisasterLifeTime(EDisasterType.HOTAIR, 1);
        int spread = disasters.GetDisasterSpreadRange(EDisasterType.HOTAIR);
        var map = (Panel_AbilityMap_Scenario2)UIManager.Instance.ShowPanel(UIPanelType.InGame_Ability);
        // Buys 1101 and then 1301; together they cost 45 points, and the map's title ends on the
        // last one selected.
        foreach (int id in new[] { 1101, 1301 })
        {
            map.OnSelectAbility(id);
            map.OnClickActiveButton();
        }
        Assert.Equal(points - 45, DarkForceManager.Instance.DarkForcePoints);
        Assert.Equal("Unrest 1301", map.TitleText.text);
        // Damage grows by half with integer division, so a base of 7 becomes 21 / 2 = 10. Lifetime
        // gains 2 and spread gains 1.
        Assert.Equal(damage * 3 / 2, disasters.GetDisasterDamage(EDisasterType.HOTAIR, block));
        Assert.Equal(life + 2, disasters.GetDisasterLifeTime(EDisasterType.HOTAIR, 1));
        Assert.Equal(spread + 1, disasters.GetDisasterSpreadRange(EDisasterType.HOTAIR));
        Assert.Equal(5f, disasters.IncreaseCarbonBySkills(EDisasterType.HOTAIR));
        Assert.True(disasters.IsTokenRetrieveEnable(EDisasterType.HOTAIR));
        Assert.True(disasters.IsAutoTriggerWar());
        Assert.Equal(5f, ((AbilityManager_Scenario2)AbilityManager.Instance).GetAwarenessShow(EDisasterType.HOTAIR));
    }

    [Fact]
    public void Scenario2MapHidesABannedAbilityAndHintsARequiredOne()
    {
        Enter(2);
        var map = (Panel_AbilityMap_Scenario2)UIManager.Instance.ShowPanel(UIPanelType.InGame_Ability);
        // A ban set on the ability's dictionary entry hides the activate button and shows the
        // summit warning.
        AbilityManager.Instance.AbilityDictionary[1101].IsBan = true;
        map.OnSelectAbility(1101);
        Assert.False(map.ActiveButton.gameObject.activeSelf);
        Assert.Contains("MediaWarningText: Banned by the summit", Harness.Show());
        // Adding 1301 to the current reaction's required list shows the requirement hint and the
        // button, with no media warning.
        WorldManager.Instance.currentWorldReaction.requireAbilities.Add(1301);
        map.OnSelectAbility(1301);
        Assert.True(map.ActiveButton.gameObject.activeSelf);
        Assert.True(map.requirementHintText.activeSelf);
        Assert.False(map.MediaWarningText.activeSelf);
    }

    [Fact]
    public void Scenario5TokensStrikeRandomHighlightedBlocks()
    {
        Enter(5);
        var disasters = Assert.IsType<DisasterManager_Scenario5>(DisasterManager.Instance);
        // Two tokens granted. After 420 frames both are spent, and each has become an active
        // hot-air disaster.
        disasters.disasterPointManager.userAvailableDisasterCount = 2;
        Harness.Frames(60 * 7);
        Assert.Equal(0, disasters.disasterPointManager.userAvailableDisasterCount);
        Assert.Equal(2, disasters.activeDisasterList.Count(d => d.type == EDisasterType.HOTAIR));
    }

    /// <summary>
    /// At most 2000 frames for GAME_END, then 250 more so that the result popup is open when it is
    /// read.
    /// </summary>
    static void RunUntilEnded()
    {
        for (int i = 0; i < 2000 && TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_END; i++) Harness.Frames(1);
        Harness.Frames(250);
    }

    [Fact]
    public void Scenario5WinsAtItsCoinThresholdWithItsOwnResultAndRedPlanets()
    {
        Enter(5);
        // 5000 points reach Scenario 5's coin threshold, and the win follows once the game ends.
        DarkForceManager.Instance.IncreaseDFP(5000);
        RunUntilEnded();
        var popup = Harness.Active<Panel_ResultPopup>();
        Assert.True(WinLoseManager.Instance.IsWin);
        Assert.Equal("The coffers are full. You win!", popup.winDescriptionText.text);
        Assert.Equal(new[] { "Cities left", "Coins earned" }, popup.win_title_box_list.Take(2).Select(t => t.text));
        Assert.Equal("30", popup.win_content_box_list[0].text);

        Harness.Call("Panel_ResultPopup.OnClickClose");
        for (int i = 0; i < 400 && Harness.Active<Panel_ScenarioSelect>() == null; i++) Harness.Frames(1);
        // 10 red planets are left after Scenario 5's unlock, plus 3 for its EASY win.
        Assert.Equal(10 + 3, ScenarioManager.Instance.CurrentRedPlanetsNum);
        Assert.Equal(new[] { GameDifficulty.EASY }, ScenarioManager.Instance.GetPassDifficulty(EScenarioType.SCENARIO5));
    }

    [Fact]
    public void Scenarios2To4WinWithTheirOwnResultBoxesAndRedPlanets()
    {
        // Indexed by scenario number, so entries 0 and 1 are unused. The middle result box differs
        // per scenario.
        var boxes = new[] { null, null, "Disasters", "Actions countered", "Bribes" };
        // Enter's 20 red planets, less the scenario's unlock price, plus its EASY win's pay (ScenarioRedPlanet).
        var planets = new[] { 0, 0, 20 - 3 + 1, 20 - 5 + 2, 20 - 8 + 2 };
        // Enter sets the red planets back to 20 on each pass, so the passes do not carry planets
        // over; Scenario 3 ends at 20 - 5 + 2 = 17.
        for (int scenario = 2; scenario <= 4; scenario++)
        {
            Enter(scenario);
            // The cities are listed before any damage, as in the result tests, so the dictionaries
            // are not enumerated while they are changed.
            foreach (var city in WorldManager.Instance.GetRegionDictionary().Values.SelectMany(r => r.sourceNodeDictionary.Values).ToList())
                city.ApplyDisasterDamage(city.CityHealthPoint, EDisasterType.WAR);
            RunUntilEnded();
            var popup = Harness.Active<Panel_ResultPopup>();
            Assert.True(WinLoseManager.Instance.IsWin);
            Assert.Equal("The world has fallen. You win!", popup.winDescriptionText.text);
            Assert.Equal(new[] { "Research", boxes[scenario], "Time played" }, popup.win_title_box_list.Select(t => t.text));

            Harness.Call("Panel_ResultPopup.OnClickClose");
            for (int i = 0; i < 400 && Harness.Active<Panel_ScenarioSelect>() == null; i++) Harness.Frames(1);
            Assert.Equal(planets[scenario], ScenarioManager.Instance.CurrentRedPlanetsNum);
            Assert.Equal(new[] { GameDifficulty.EASY }, ScenarioManager.Instance.GetPassDifficulty((EScenarioType)scenario));
        }
    }

    [Fact]
    public void Scenario5LosesWhenEveryRegionIsDestroyed()
    {
        Enter(5);
        // Destroying every city wins elsewhere, but in Scenario 5 it loses.
        foreach (var city in WorldManager.Instance.GetRegionDictionary().Values.SelectMany(r => r.sourceNodeDictionary.Values).ToList())
            city.ApplyDisasterDamage(city.CityHealthPoint, EDisasterType.WAR);
        RunUntilEnded();
        var popup = Harness.Active<Panel_ResultPopup>();
        Assert.False(WinLoseManager.Instance.IsWin);
        Assert.Equal("Every region is destroyed and no one is left to pay. You lose.", popup.loseDescriptionText.text);
        Assert.Equal(new[] { "Coins now", "Coins earned" }, popup.lose_title_box_list.Take(2).Select(t => t.text));
    }

    [Fact]
    public void Scenario3SummitAlwaysPassesAndLowersItsRegionsCarbon()
    {
        Enter(3);
        var world = WorldManager.Instance;
        // Up to 600 frames in steps of ten for the first reaction. Single then requires exactly
        // one reaction to be active.
        for (int i = 0; i < 60 && !world.activeReactionList.Any(); i++) Harness.Frames(10);
        var summit = world.activeReactionList.Single();
        Assert.Equal(WorldReactionType.COP_SCENARIO3, summit.type);
        Assert.Equal(1, world.GetSourceNode(summit.holdCityId).GetBelongRegionId());
        // Runs until the summit leaves the active list, closing news hints on the way, then reads
        // its stored result and region 1's carbon reduction.
        for (int i = 0; i < 3000 && world.activeReactionList.Any(); i++)
        {
            Harness.Frames(1);
            if (Harness.Active<Panel_NewsHint>() != null) Harness.Call("Panel_NewsHint.OnClickOk");
        }
        Assert.Equal(WorldReactionData.ResultType.SUCCESS, summit.result);
        Assert.Equal(0.5f, world.currentWorldReaction.carbonReducePercentDic[1]);
    }

    [Fact]
    public void Scenario4LeoRecruitsFollowersThatThePlayerBribes()
    {
        Enter(4);
        var world = Assert.IsType<WorldManager_Scenario4>(WorldManager.Instance);
        Assert.IsType<CharacterManager_Scenario4>(CharacterManager.Instance);
        Assert.NotNull(Harness.Active<LeoIcon_Scenario4>());
        // Ten frames a step, up to 50000 frames, until Leo records a first follower. Scenario 4's
        // own news hint is closed whenever it appears.
        for (int i = 0; i < 5000 && world.PM_LeoFollower_RecordList.Count == 0; i++)
        {
            Harness.Frames(10);
            if (Harness.Active<Panel_NewsHint_Scenario4>() != null) Harness.Call("Panel_NewsHint_Scenario4.OnClickOk");
        }
        // Single requires exactly one follower so far, and that follower is a carbon follower
        // marked on its city.
        int city = world.PM_LeoFollower_RecordList.Single();
        Assert.True(world.PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER].ContainsKey(city));
        Assert.Contains(CityEventType.CARBON_FOLLOWER, world.GetSourceNode(city).CityEventTypeList);

        var icon = GameObject.Find("City_" + city + "_Follower_Icon").GetComponent<LeoFollowerIcon>();
        Harness.Frames(2);
        Assert.True(icon.CarbonFollower.activeSelf);
        int points = DarkForceManager.Instance.DarkForcePoints;
        // The bribe button lies inside the popup: while it is closed a tap finds nothing; opened by its icon, it bribes.
        string bribe = "City_" + city + "_Follower_Icon/panelContainer/panelContent/panelButton/BrideButton";
        // With the popup closed the tap throws, and neither the points nor the bribe count change.
        Assert.Throws<System.ArgumentException>(() => Harness.Tap(bribe));
        Assert.Equal((points, 0), (DarkForceManager.Instance.DarkForcePoints, world.BribeTimes));
        // Ten frames a step until Leo has left the follower's city.
        for (int i = 0; i < 5000 && CharacterManager.Instance.Leo.StaySourceId == city; i++) Harness.Frames(10); // no bribe while Leo stays
        // Tapping the icon container opens the popup. The bribe then costs CarbonFollowerPrice,
        // counts one bribe and turns the follower into a corrupted one.
        Harness.Tap("City_" + city + "_Follower_Icon/iconContainer");
        Harness.Tap(bribe);
        Assert.Equal(points - world.GlobalTable.CarbonFollowerPrice, DarkForceManager.Instance.DarkForcePoints);
        Assert.Equal(1, world.BribeTimes);
        Assert.True(world.PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED].ContainsKey(city));

        // Done, a follower cleans its city's carbon and a bribed one adds it, then both leave; region 1's rumor (7102) halves the pace.
        AbilityManager.Instance.UnlockedAbilities.Add(7102);
        // The ability is unlocked and generated directly, without going through the map.
        AbilityManager.Instance.GenerateAbility(7102, false);
        // For each region, the least polluted city other than the bribed follower's; the first
        // three regions' picks are kept.
        var calm = world.GetRegionDictionary().Values.Select(r => r.sourceNodeDictionary.Values.Where(s => s.m_sourceId != city).OrderBy(s => s.PollutionPoints).First()).Take(3).ToArray();
        // The carbon moved per follower at Leo's current phase. The array is indexed by the
        // phase's integer value, with 0 stored at index 0.
        float carbon = new[] { 0, world.GlobalTable.LeoDecreaseCarbonP1, world.GlobalTable.LeoDecreaseCarbonP2, world.GlobalTable.LeoDecreaseCarbonP3 }[(int)CharacterManager.Instance.LeoCurrentPhase];
        // The first two become plain followers and the third a bribed one.
        var kinds = new[] { Leo_Follower_Type.CARBON_FOLLOWER, Leo_Follower_Type.CARBON_FOLLOWER, Leo_Follower_Type.CARBON_FOLLOWER_CORRUPTED };
        var before = calm.Select(c => c.LeoDecreasePollutionNumber).ToArray();
        for (int i = 0; i < 3; i++) world.PM_RecruitFollower(calm[i].m_sourceId, kinds[i]);
        // Waits until the second follower leaves the record list; the assertions are read at that
        // moment.
        for (int i = 0; i < 5000 && world.PM_LeoFollower_RecordList.Contains(calm[1].m_sourceId); i++) Harness.Frames(10);
        // At that moment the first city's number is unchanged, the second's has risen by the
        // phase's carbon and the bribed third's has fallen by it.
        Assert.Equal(new[] { before[0], before[1] + carbon, before[2] - carbon }, calm.Select(c => c.LeoDecreasePollutionNumber));
        // The first follower's stored strength is half of CarbonFollowerStrength, so a strength of
        // 8 would be stored as 4.
        Assert.Equal(world.GlobalTable.CarbonFollowerStrength / 2f, world.PM_LeoFollower_List[Leo_Follower_Type.CARBON_FOLLOWER][calm[0].m_sourceId]);
        Assert.DoesNotContain(CityEventType.CARBON_FOLLOWER_CORRUPTED, calm[2].CityEventTypeList);
    }

    [Fact]
    public void Scenario4RequirementMarkerStandsOnItsRegionsLinkPoint()
    {
        Enter(4);
        var world = WorldManager.Instance;
        // Region 3's marker exists from the start and is found by name.
        var icon = Assert.IsType<RequirementIcon_Scenario4>(GameObject.Find("Requirement_3_Icon").GetComponent<RequirementIcon>());
        // Maximum awareness in region 3 starts a region requirement within 1000 frames. Two more
        // frames let the marker move to the region's link point.
        world.GetRegionDictionary()[3].UpdateDisasterAwarenessPoints(world.MaxRegionAwareness);
        for (int i = 0; i < 100 && !world.activeReactionList.Any(r => r.type == WorldReactionType.REGION_REQUIREMENT); i++) Harness.Frames(10);
        Harness.Frames(2);
        Assert.Equal(world.GetRegionDictionary()[3].linkPointObject.transform.position, icon.regionObj.transform.position);
    }

    [Fact]
    public void MainSceneShowsItsScenario1NewsThatBringsTheDisasterButtonInPhase2()
    {
        Enter(1);
        Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Up to 3000 frames for the first news hint, which must be the Scenario 1 subclass and
        // arrive in Phase 2.
        for (int i = 0; i < 300 && Harness.Active<Panel_NewsHint>() == null; i++) Harness.Frames(10);
        Assert.IsType<Panel_NewsHint_Scenario1>(Harness.Active<Panel_NewsHint>());
        Assert.Equal(GamePhase.Phase2, WorldManager.Instance.CurrentGamePhase);
        for (int i = 0; i < 300 && !SequenceManager.Instance.IsDisasterButtonShow; i++) Harness.Frames(1);
        Assert.True(Harness.Active<Panel_InGameHUD>().uiDisaterCreator.gameObject.activeSelf);
    }

    [Fact]
    public void AClosedScenarioShowsComingSoonAndStaysClosedWhenBought()
    {
        Harness.Boot();
        ScenarioManager.Instance.IsTutorialFinished = true;
        ScenarioManager.Instance.CurrentRedPlanetsNum = 20;
        Harness.Call("Panel_StartMenu.OnClickStart");
        // Buying Scenario 6 records a non-null pass-difficulty entry for it.
        Harness.Call("Panel_ScenarioSelect.OnClickUnLockBtn", "SCENARIO6");
        Harness.Call("Panel_ScenarioSelect.OnClickPopupUnLockBtn");
        Harness.Frames(110);
        // Back and then Start reopen the select panel before its button is read.
        Harness.Call("Panel_ScenarioSelect.OnClickBack");
        Harness.Call("Panel_StartMenu.OnClickStart");
        var button = Harness.Active<Panel_ScenarioSelect>().scenarioButtonList[6];
        Assert.NotNull(ScenarioManager.Instance.GetPassDifficulty(EScenarioType.SCENARIO6));
        Assert.False(button.interactable);
        Assert.True(button.transform.Find("ComeSoon").gameObject.activeSelf);
    }
}
