using System.IO;
using System.Linq;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using UnityEngine;
using Xunit;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

/// <summary>The tutorial scenario (issue 9): its scene, its scripted flows, its end.</summary>
public class TutorialTests
{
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
        for (int i = 0; i < 300 && !(Panel(UIPanelType.Start_News) is UIPanelBase p && p.gameObject.activeSelf); i++) Harness.Frames(1);
        return dir;
    }

    /// <summary>Both clicks of the opening news: the start region is chosen.</summary>
    static void CloseStartNews()
    {
        Harness.Call("Panel_StartNews_Tutorial.OnClickNewsButtonOk");
        Harness.Call("Panel_StartNews_Tutorial.OnClickNewsButtonOk");
        Harness.Frames(10);
    }

    /// <summary>Runs frames until the condition holds (at most max frames); whether it holds.</summary>
    static bool Until(System.Func<bool> condition, int max = 1500)
    {
        for (int i = 0; i < max && !condition(); i++) Harness.Frames(1);
        return condition();
    }

    /// <summary>Presses the news hint's OK, as often as a flow needs, until the condition holds.</summary>
    static void OkUntil(System.Func<bool> condition)
    {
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
        Assert.Equal(new[] { 2, 3, 4, 5, 6 }, locks.Keys.OrderBy(k => k));
        Assert.Equal(new[] { 201, 202, 203 }, Steps(dir));
    }
}
