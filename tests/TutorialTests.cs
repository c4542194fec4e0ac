/*
 * These tests cover the tutorial scenario. Each test boots a fresh save, starts a new game into
 * TutorialScene and closes the opening news, so NewTutorial must run before CloseStartNews. The
 * scripted flows are then advanced by pressing hint buttons and running frames. Progress is read
 * from panel visibility and from the tutorial step ids parsed out of datatrack.log. Until and
 * OkUntil cap every wait, so a flow that never arrives fails an assertion instead of hanging the
 * run.
 */
using System.IO;
using System.Linq;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Skill;
using Assets.Script.UI;
using UnityEngine;
using Xunit;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

/// <summary>The tutorial scenario: its scene, its scripted flows, its end.</summary>
public class TutorialTests
{
    /// <summary>
    /// Returns null when no UIManager exists. Shown is false both for a missing panel and for an
    /// inactive one.
    /// </summary>
    static UIPanelBase Panel(UIPanelType type) => UIManager.Instance?.GetPanel(type);
    static bool Shown(UIPanelType type) => Panel(type) is UIPanelBase p && p.gameObject.activeSelf;

    /// <summary>The tutorial step ids logged so far in the data folder's analytics log.</summary>
    static int[] Steps(string dir) => File.ReadAllLines(Path.Combine(dir, "datatrack.log"))
        .Select(l => System.Text.RegularExpressions.Regex.Match(l, "\"Tutorial_Step_ID\":(\\d+)"))
        .Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).ToArray();

    /// <summary>New game on a fresh save, to the tutorial's opening news.</summary>
    static string NewTutorial()
    {
        string dir = Harness.Boot();
        Harness.Call("Panel_StartMenu.OnClickStart");
        // Runs up to 300 frames, one at a time, until the start news panel is active. It asserts
        // nothing, so a later check catches a news panel that never appeared.
        for (int i = 0; i < 300 && !(Panel(UIPanelType.Start_News) is UIPanelBase p && p.gameObject.activeSelf); i++) Harness.Frames(1);
        return dir;
    }

    /// <summary>Both clicks of the opening news, then a tap on region 1 and its start button: the start region is chosen.</summary>
    static void CloseStartNews()
    {
        Harness.Call("Panel_StartNews_Tutorial.OnClickNewsButtonOk");
        Harness.Call("Panel_StartNews_Tutorial.OnClickNewsButtonOk");
        // Block 1001 lies in region 1, which the tests below expect to become the start region.
        WorldTests.TapBlock(1001);
        Harness.Call("Panel_StartRegionButton.OnClickOK");
        Harness.Frames(10);
    }

    /// <summary>Runs frames until the condition holds (at most max frames); whether it holds.</summary>
    static bool Until(System.Func<bool> condition, int max = 1500)
    {
        // The condition is checked before each frame, and the result comes from one last check.
        // With max 60 this runs at most 60 frames.
        for (int i = 0; i < max && !condition(); i++) Harness.Frames(1);
        return condition();
    }

    /// <summary>Presses the news hint's OK, as often as a flow needs, until the condition holds.</summary>
    static void OkUntil(System.Func<bool> condition)
    {
        // Each press is followed by 10 frames, so the cap is 60 presses, or 600 frames, before the
        // assertion.
        for (int i = 0; i < 60 && !condition(); i++) { Harness.Call("Panel_NewsHint_Tutorial.OnClickOk"); Harness.Frames(10); }
        Assert.True(condition());
    }

    [Fact]
    public void TutorialSceneBootsWithItsVariantsAndStartsInRegionOne()
    {
        string dir = NewTutorial();
        Assert.Equal("TutorialScene", UnitySceneManager.GetActiveScene().name);
        Assert.IsType<WorldManager_Tutorial>(WorldManager.Instance);
        Assert.IsType<WinLoseManager_Tutorial>(WinLoseManager.Instance);
        Assert.IsType<Panel_StartNews_Tutorial>(Panel(UIPanelType.Start_News));
        CloseStartNews();
        Assert.Equal(1, WorldManager.Instance.StartRegion.regionId);
        Assert.True(Shown(UIPanelType.InGame_TutorialObject));
        Assert.IsType<Panel_NewsHint_Tutorial>(Panel(UIPanelType.InGame_NewsHint));
        var locks = ((WorldManager_Tutorial)WorldManager.Instance).lockObjectDictionary;
        // Every region except 1 is locked at the start: regions 2 to 6 have lock objects.
        Assert.Equal(new[] { 2, 3, 4, 5, 6 }, locks.Keys.OrderBy(k => k));
        // Opening the news and choosing the start region log steps 201 to 203.
        Assert.Equal(new[] { 201, 202, 203 }, Steps(dir));
    }

    [Fact]
    public void ScriptedFlowsRunInOrderAsTheGameReachesThem()
    {
        string dir = NewTutorial();
        CloseStartNews();
        Assert.True(Until(() => Shown(UIPanelType.InGame_NewsHint)));
        Harness.Call("Panel_InGameHUD.OnClickAbility");
        Harness.Frames(30);
        var map = (Panel_AbilityMap_Tutorial)Panel(UIPanelType.InGame_Ability);
        // Lock icons are found by their prefab's name prefix among all children, inactive ones
        // included.
        var locks = map.MainPanel.GetComponentsInChildren<Transform>(true).Where(t => t.name.StartsWith(map.lockIconPrefab.name)).ToList();
        // In the ability map only the first icon is hidden; the other five abilities show locks.
        Assert.Equal(new[] { false, true, true, true, true, true }, locks.Select(l => l.gameObject.activeSelf));
        OkUntil(() => !Shown(UIPanelType.InGame_Ability));
        Assert.Contains(1101, AbilityManager.Instance.LearntAbilities);
        // Closing the ability flow learns ability 1101 and logs steps 204 to 208.
        Assert.Equal(new[] { 201, 202, 203, 204, 205, 206, 207, 208 }, Steps(dir));

        // The hint panel is fetched once here and its text is read after each later show.
        var hint = (Panel_TutorialHint)Panel(UIPanelType.InGame_TutorialHint);
        Assert.True(Until(() => Shown(UIPanelType.InGame_TutorialHint)));
        Assert.Equal(LocalizationManager.Instance.GetText("LOC_Tutorial_Layout_1"), hint.hintText.text);
        Harness.Call("Panel_TutorialHint.OnClick");
        // A click hides the hint at once, without running any frames.
        Assert.False(Shown(UIPanelType.InGame_TutorialHint));

        Assert.True(Until(() => Shown(UIPanelType.InGame_NewsHint), 3000));
        Assert.Contains("TextHintContent: " + LocalizationManager.Instance.GetText("LOC_Sequence_Content_CCS"), Harness.Show());
        OkUntil(() => SequenceManager.Instance.IsCcsTutorialHappened);
        Assert.True(Until(() => Shown(UIPanelType.InGame_TutorialHint)));
        Assert.Equal(LocalizationManager.Instance.GetText("LOC_Tutorial_Layout_3"), hint.hintText.text);
        Harness.Call("Panel_TutorialHint.OnClick");
        Assert.True(Until(() => Shown(UIPanelType.InGame_TutorialHint)));
        Assert.Equal(LocalizationManager.Instance.GetText("LOC_Tutorial_Layout_5"), hint.hintText.text);
        Harness.Call("Panel_TutorialHint.OnClick");
        // Layout 6 follows layout 5 on the same click, with no frames between.
        Assert.Equal(LocalizationManager.Instance.GetText("LOC_Tutorial_Layout_6"), hint.hintText.text);
        Harness.Call("Panel_TutorialHint.OnClick");

        // The disaster-button flow can take up to 6000 frames to be queued and shown.
        Assert.True(Until(() => SequenceManager.Instance.IsQueued(TutorialType.SHOW_DISASTER_BUTTON) && Shown(UIPanelType.InGame_NewsHint), 6000));
        Assert.True(Until(() => Harness.Show().Contains("TitleText: " + LocalizationManager.Instance.GetText("LOC_Sequence_Title_DisasterButton"))));
        OkUntil(() => SequenceManager.Instance.IsDisasterButtonShow);
        Assert.True(WorldManager.Instance.FobitDisasterButtonForTutorial);
        // The phase-change bubble step follows in Phase 2: bubbles over cities 101 to 103.
        Assert.True(Until(() => WorldManager.Instance.GetSourceNode(101).CO2EffectBehaviour.CO2VFX?.IsBubbleCloudOn == true, 60));
        // The bubbles over the first cities appear once the game has moved on to Phase 2.
        Assert.Equal(GamePhase.Phase2, WorldManager.Instance.CurrentGamePhase);
        Assert.True(Until(() => SequenceManager.Instance.IsQueued(TutorialType.ICEMELT_GREENLAND) && Shown(UIPanelType.InGame_NewsHint), 6000));
        OkUntil(() => !Shown(UIPanelType.InGame_NewsHint));
        // The eight earlier steps are skipped. The rest are logged in this order, with 220 to 222
        // after 227 and 228.
        Assert.Equal(new[] { 227, 228, 220, 221, 222, 230, 231 }, Steps(dir).Skip(8));

        // This loop dismisses any tutorial hint and presses OK on the news. It leaves the news
        // alone once the disaster operation flow is queued, and stops when that flow's news is on
        // screen.
        Assert.True(Until(() =>
        {
            if (Shown(UIPanelType.InGame_TutorialHint)) Harness.Call("Panel_TutorialHint.OnClick");
            if (Shown(UIPanelType.InGame_NewsHint) && !SequenceManager.Instance.IsQueued(TutorialType.DISASTER_OPERATION_TUTORIAL)) Harness.Call("Panel_NewsHint_Tutorial.OnClickOk");
            return SequenceManager.Instance.IsQueued(TutorialType.DISASTER_OPERATION_TUTORIAL) && Shown(UIPanelType.InGame_NewsHint);
        }, 12000));
        Assert.True(SequenceManager.Instance.IsQueued(TutorialType.BUBBLE_FIRST_APPEAR));
        Harness.Frames(30);
        Harness.Tap("_hurricaneIcon");
        OkUntil(() => Steps(dir).Contains(225));
        // The fifteen steps skipped are the eight above plus seven more.
        Assert.Equal(new[] { 223, 224, 225 }, Steps(dir).Skip(15));
        Harness.Frames(30);
        // After the hurricane icon and the flow's OK presses, the HUD's disaster creator has a
        // type armed.
        Assert.NotEqual(EDisasterType.NONE, ((Panel_InGameHUD)Panel(UIPanelType.InGame_HUD)).uiDisaterCreator.activeType);
        int disasters = DisasterManager.Instance.userCreatedDisaterCount;
        WorldTests.TapBlock(1001);
        Assert.True(Until(() => Steps(dir).Contains(226), 60));
        Assert.Equal(new[] { 223, 224, 225, 226 }, Steps(dir).Skip(15));
        // Tapping block 1001 with the type armed creates one disaster and logs step 226.
        Assert.Equal(disasters + 1, DisasterManager.Instance.userCreatedDisaterCount);
    }

    [Fact]
    public void DestroyingTheUnlockedRegionWinsAndTheNextNewGameOpensScenarioSelect()
    {
        string dir = NewTutorial();
        CloseStartNews();
        foreach (int region in new[] { 2, 1 })
        {
            // Every city in region 2, one of the locked regions, is destroyed first, and no result
            // is shown. Destroying region 1's cities then shows the result popup.
            foreach (SourceNode city in WorldManager.Instance[region].sourceNodeDictionary.Values.ToList()) city.SetIsDestroyed(true);
            WinLoseManager.Instance.CheckGameResult();
            Assert.Equal(region == 1, Shown(UIPanelType.InGame_ResultPopup));
        }
        Assert.True(WinLoseManager.Instance.IsWin);
        Harness.Call("Panel_ResultPopup.OnClickClose");
        // The rating panel may or may not appear after the result, so it is closed only when
        // shown.
        if (Shown(UIPanelType.InGame_Rating)) Harness.Call("Panel_RatingPanel.OnClickLater");
        Assert.True(Until(() => Shown(UIPanelType.InGame_NewsHint), 60));
        Harness.Call("Panel_NewsHint_Tutorial.OnClickOk");
        Assert.True(Until(() => UnitySceneManager.GetActiveScene().name == "StartScene", 600));
        Harness.Frames(60);
        Assert.True(ScenarioManager.Instance.IsTutorialFinished);
        // Finishing the tutorial removes the game save.
        Assert.False(File.Exists(Path.Combine(dir, "save_game.json")));
        Harness.Boot(dir);
        // A second boot on the same folder keeps the finished flag, so it is persisted.
        Assert.True(ScenarioManager.Instance.IsTutorialFinished);
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Frames(5);
        // With the tutorial finished, Start opens scenario select.
        Assert.True(UIGeneralManager.Instance.GetPanel(UIPanelType.PopUp_Scenario_Select) is UIPanelBase s && s.gameObject.activeSelf);
    }
}
