/*
 * These are shared helpers and tests for Scenario 1. NewScenario1 and ChooseStartRegion take the
 * menus into a running game; other test classes use them too. Taps go through Program.Run as
 * screen points, which come from projecting a world position with the game camera, so they pass
 * through the game's own input picking. The tests cover reading tables under a comma culture,
 * per-difficulty data, the globe's regions and tap picking, choosing the start region, the clock,
 * and save and quit followed by load.
 */
using System.Linq;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.UI;
using UnityEngine;
using Xunit;

public class WorldTests
{
    /// <summary>Start menu, scenario select, Scenario 1 at a difficulty (the lower ones passed first), then the game scene.</summary>
    internal static void NewScenario1(GameDifficulty difficulty = GameDifficulty.EASY, string dataFolder = null)
    {
        Harness.Boot(dataFolder);
        // A finished tutorial makes Start open scenario select.
        ScenarioManager.Instance.IsTutorialFinished = true;
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Frames(10);
        ScenarioManager.Instance.UnLockScenario(EScenarioType.SCENARIO1);
        // Adds every difficulty value below the requested one to the passed set. For NORMAL that
        // is EASY alone; for EASY nothing is added.
        for (var d = GameDifficulty.EASY; d < difficulty; d++) ScenarioManager.Instance.GetPassDifficulty(EScenarioType.SCENARIO1).Add(d);
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", "1");
        Harness.Frames(10);
        // Builds the button method name. Any difficulty other than EASY or NORMAL presses Hard.
        Harness.Call("Panel_DifficultySelect.OnClick" + (difficulty == GameDifficulty.EASY ? "Easy" : difficulty == GameDifficulty.NORMAL ? "Normal" : "Hard"));
        // Gives the scenario scene 200 frames to load before the caller goes on.
        Harness.Frames(200);
    }

    /// <summary>The opening news' two clicks, a tap on a block (by default one of the region the news proposes), the start button.</summary>
    /// <summary>A new Scenario 1 game on EASY, start region chosen and the clock running.</summary>
    internal static void PlayScenario1(string dataFolder = null)
    {
        NewScenario1(GameDifficulty.EASY, dataFolder);
        ChooseStartRegion();
        Harness.Frames(2);
        // The play button is tapped two frames after the start region is chosen.
        Harness.Tap("playButton");
    }

    internal static void ChooseStartRegion(int blockId = 0)
    {
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        // A blockId of 0 picks the first block of the start region the world proposes.
        TapBlock(blockId != 0 ? blockId : WorldManager.Instance.StartRegion.blockList[0].blockId);
        Harness.Call("Panel_StartRegionButton.OnClickOK");
    }

    internal static void TapBlock(int blockId) => Tap(WorldManager.Instance.GetBlockDictionary()[blockId].transform.position);

    /// <summary>A tap on the screen point where the camera sees that world position.</summary>
    internal static void Tap(Vector3 position)
    {
        // Only x and y of the projected point are sent, and depth is dropped.
        Vector3 point = CameraControl.Instance.targetCamera.WorldToScreenPoint(position);
        Program.Run("tap " + point.x + " " + point.y);
    }

    /// <summary>A machine that writes decimals with a comma still reads the tables' decimals: a global rate and a reaction's modifier.</summary>
    [Fact]
    public void TablesReadTheirDecimalsUnderACommaCulture()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // The culture is swapped for the whole boot and restored in finally, so later tests run
        // under the original culture.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            NewScenario1();
            // The global rate must come out as 0.5, not as a value misread from a comma-separated
            // decimal.
            Assert.Equal(0.5f, WorldManager.Instance.GlobalTable.LeoDecreaseCarbonP1);
            var government = new WorldReactionData();
            government.initializeStaticProperty(StaticDataManager.Instance.Get<WorldReactionTableStatic>(201));
            // Row 201 of the reaction table must give a carbon modifier of -0.5.
            Assert.Equal(-0.5f, government.carbonModifier);
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void ScenarioBootsWithTheTablesOfItsDifficulty()
    {
        NewScenario1(GameDifficulty.HARD);
        Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // On HARD the dark force starts at 80 points.
        Assert.Equal(80, DarkForceManager.Instance.DarkForcePoints);
        // Six region rows are loaded.
        Assert.Equal(6, StaticDataManager.Instance.Filter<RegionTableStatic>(r => true).Count());
        Assert.Equal("mus_phase1", SoundManager.Instance.currentConnection.level);
        Assert.False(UIGeneralManager.Instance.GetPanel(UIPanelType.Loading_Page).gameObject.activeSelf);
        // The game scene opens on the start news, with the loading page already hidden.
        Assert.Contains("[Panel_StartNews]", Harness.Show());
    }

    [Fact]
    public void TheWorldStandsOnTheGlobeAndWarmsMonthByMonth()
    {
        NewScenario1();
        var world = WorldManager.Instance;
        Assert.Equal(6, world.GetRegionDictionary().Count);
        // All six regions have cities, and there are six harbors.
        Assert.All(world.GetRegionDictionary().Values, r => Assert.NotEmpty(r.sourceNodeDictionary));
        Assert.Equal(6, world.harborDatas.Count);
        ChooseStartRegion();
        // After the default choice, region 2 is not selected, so the next tap is what selects it.
        Assert.NotEqual(2, world.GetCurrentSelectRegion());
        // A tap at a region's centre, between four of its blocks, lands on its land.
        CameraControl.Instance.SetCameraLookAt(world[2].linkPointObject.transform.position, CameraControl.Instance.MinSize, false);
        Harness.Frames(2);
        Tap(world[2].linkPointObject.transform.position);
        Assert.Equal(2, world.GetCurrentSelectRegion());
        // Above them, where the region has no block, the tap meets the globe's body, not a block on the far side.
        Tap(Quaternion.Euler(-6f, 90f, 0f) * Vector3.forward * GameConstConfig.earthRadius);
        Assert.Equal(-1, world.GetCurrentSelectRegion());
        // Nor does a tap beside the rim, where region 4's sea block lies past it.
        Tap(Quaternion.Euler(-18.4f, 178f, 0f) * Vector3.forward * 68.5f);
        Assert.Equal(-1, world.GetCurrentSelectRegion());
        // Two abilities are generated before the clock runs.
        AbilityManager.Instance.GenerateAbility(1101);
        AbilityManager.Instance.GenerateAbility(1201);

        GamePhase raised = GamePhase.Phase1;
        // The handler records the phase current when the event fires. It starts at Phase1, so
        // Phase2 proves a change happened.
        EventManager.Instance.OnGamePhaseChange += (s, e) => raised = world.CurrentGamePhase;
        float temperature = world.WorldTemperature;
        Harness.Frames(700);
        Assert.True(world.WorldTemperature > temperature);
        // Over 700 frames the temperature rises and the phase changes to Phase 2.
        Assert.Equal(GamePhase.Phase2, raised);
        // Exactly one link line exists, and it runs from region 1's link point to region 2's.
        var line = Assert.Single(Object.FindObjectsOfType<RegionLinkLine>()).GetComponent<LineRenderer>();
        Assert.Equal(world[1].linkPointObject.transform.position, line.GetPosition(0));
        Assert.Equal(world[2].linkPointObject.transform.position, line.GetPosition(1));
    }

    [Fact]
    public void NewGameOpensWithTheNewsThenATapAndTheStartButtonChooseTheStartRegion()
    {
        NewScenario1();
        Assert.False(WorldManager.Instance.StartRegionChoosed);
        // A new game waits paused, with no start region chosen.
        Assert.Equal(TimeManager.EGameState.GAME_PAUSE, TimeManager.Instance.GetGameState());
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Assert.DoesNotContain("[Panel_StartNews]", Harness.Show());
        Assert.Contains("startRegionHintText: Tap a region of the globe, then confirm it as your start region.", Harness.Show());
        var hud = (Panel_InGameHUD)UIManager.Instance.GetPanel(UIPanelType.InGame_HUD);
        // Neither play nor pause is available before a start region is chosen.
        Assert.False(hud.playButton.gameObject.activeInHierarchy || hud.pauseButton.gameObject.activeInHierarchy);
        TapBlock(2001);
        Assert.Equal(2, WorldManager.Instance.GetCurrentSelectRegion());
        Assert.Contains("[Panel_StartRegionButton]", Harness.Show());
        Assert.False(WorldManager.Instance.StartRegionChoosed);
        // Tapping block 2001 selects region 2 and shows the confirm button, but the game stays
        // paused and unchosen.
        Assert.Equal(TimeManager.EGameState.GAME_PAUSE, TimeManager.Instance.GetGameState());
        hud.startRegionObj.SetActive(true); // the tutorial's start-region preview
        Harness.Call("Panel_StartRegionButton.OnClickOK");
        Harness.Frames(2);
        Assert.Equal(2, WorldManager.Instance.StartRegion.regionId);
        Assert.True(WorldManager.Instance.StartRegionChoosed);
        // The confirm sets region 2 as start and runs the clock.
        Assert.Equal(TimeManager.EGameState.GAME_ON, TimeManager.Instance.GetGameState());
        Assert.DoesNotContain("[Panel_StartRegionButton]", Harness.Show());
        // Every start-region element is gone from the shown UI, and the accelerate button is now
        // visible.
        Assert.DoesNotContain("startRegion", Harness.Show());
        Assert.True(hud.accelerateButton.gameObject.activeInHierarchy && !hud.startRegionText.gameObject.activeInHierarchy);
        Harness.Tap("dateText");
        Assert.Contains("[Panel_ShowTime]", Harness.Show());
        var billboard = (Panel_SourceBillboard)UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard);
        // The billboard holds 30 source icons, and the population is shown with thousands
        // separators.
        Assert.Equal(30, billboard.GetSourceIconDic.Count);
        Assert.Contains("populationText: 7,605,000", Harness.Show());
    }

    [Fact]
    public void TheClockRunsAMonthEveryTwoSecondsUntilPausedOrStoppedByAPanel()
    {
        NewScenario1();
        ChooseStartRegion();
        Harness.Frames(247);
        // After 247 frames, 4 turns have passed.
        Assert.Equal(4, TimeManager.Instance.PassTurns);
        Harness.Tap("pauseButton");
        Harness.Frames(120);
        // While paused, 120 frames add no turn.
        Assert.Equal(4, TimeManager.Instance.PassTurns);
        Harness.Tap("accelerateButton");
        Harness.Frames(63);
        // Accelerated, 63 frames add two turns, where 61 frames at normal speed below add one.
        Assert.Equal(6, TimeManager.Instance.PassTurns);
        Harness.Tap("playButton");
        Harness.Frames(61);
        Assert.Equal(7, TimeManager.Instance.PassTurns);
        Harness.Call("Panel_InGameHUD.OnClickSettings");
        UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint);
        UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint, false);
        Harness.Frames(120);
        // Opening settings pauses the game. Showing and hiding the news hint on top does not
        // resume it, so the turn count stays at 7.
        Assert.Equal(TimeManager.EGameState.GAME_PAUSE, TimeManager.Instance.GetGameState());
        Assert.Equal(7, TimeManager.Instance.PassTurns);
    }

    [Fact]
    public void SaveAndQuitReturnsToTheTitleAndLoadRestoresTheGame()
    {
        NewScenario1();
        ChooseStartRegion();
        Harness.Frames(250);
        int turns = TimeManager.Instance.PassTurns;
        float temperature = WorldManager.Instance.WorldTemperature;
        int start = WorldManager.Instance.StartRegion.regionId;
        // The camera is moved to block 4001, so its position after load can be compared with this
        // one.
        CameraControl.Instance.SetCameraLookAt(WorldManager.Instance.GetBlockDictionary()[4001].transform.position, 30f, false);
        Vector3 camera = CameraControl.Instance.targetCamera.transform.position;
        // A pending news popup is queued so that its restore can be checked after load.
        NewsManager.Instance.PanelNewsList.Add(new NewsPopup { title = "Pending", content = "", lastTime = 5, objNames = new System.Collections.Generic.List<string>() });
        Harness.Call("Panel_InGameHUD.OnClickSettings");
        Harness.Call("Panel_Settings.OnClickSaveAndQuiteGame");
        Harness.Frames(200);
        Assert.Equal("StartScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // After save and quit, the title's load button is enabled.
        Assert.True(Harness.Active<Panel_StartMenu>().LoadButton.interactable);

        Harness.Call("Panel_StartMenu.OnClickLoad");
        // Waits up to 300 frames for the loaded world to report its start region chosen.
        for (int i = 0; i < 300 && !(WorldManager.Instance != null && WorldManager.Instance.StartRegionChoosed); i++) Harness.Frames(1);
        Assert.Equal(turns, TimeManager.Instance.PassTurns);
        // Temperature is compared to 3 decimal places, and the camera position within 0.01.
        Assert.Equal(temperature, WorldManager.Instance.WorldTemperature, 3);
        Assert.Equal(start, WorldManager.Instance.StartRegion.regionId);
        Assert.True((CameraControl.Instance.targetCamera.transform.position - camera).magnitude < 0.01f);
        // One frame lets the restored panels show the region name and the pending news.
        Harness.Frames(1);
        Assert.Contains("regionNameText: Region " + start, Harness.Show());
        Assert.Contains("TextNewsTitle: Pending", Harness.Show());
        Assert.Equal(TimeManager.EGameState.GAME_ON, TimeManager.Instance.GetGameState());
    }
}
