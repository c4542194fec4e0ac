/*
 * Tests single parts of the game, each from a booted start menu or a freshly started Scenario 1:
 * title-menu keyboard navigation, the money pack and its saving, disaster damage numbers, disaster
 * aiming visuals under each quality setting, and the test-only scripts. Errors captures Error and
 * Exception log entries around an action by swapping Debug.Sink and restoring it afterward, so a
 * test can assert that the action logged none. Most waits poll frame by frame up to a bound and
 * then assert, so a stall fails the test instead of hanging.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Skill;
using Assets.Script.TestScripts;
using Assets.Script.UI;
using Assets.Script.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class PartsTests
{
    /// <summary>A new Scenario 1 game on EASY, start region chosen and the clock running.</summary>
    static void NewGame(string dataFolder = null) => WorldTests.PlayScenario1(dataFolder);

    /// <summary>Collects what the engine logs as exceptions while the action runs.</summary>
    static List<string> Errors(System.Action action)
    {
        var errors = new List<string>();
        var sink = Debug.Sink;
        // The previous sink isn't called while collecting, so captured messages don't reach it.
        Debug.Sink = (type, text) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text); };
        // The finally block restores the sink even when an assertion inside the action throws.
        try { action(); } finally { Debug.Sink = sink; }
        return errors;
    }

    [Fact]
    public void TabMovesTheSelectionThroughTheTitlesButtons()
    {
        Harness.Boot();
        var menu = Harness.Active<Panel_StartMenu>();
        Assert.Same(menu.StartButton.gameObject, EventSystem.current.currentSelectedGameObject);
        // Tab goes from Start to Close and skips Load, which isn't interactable in the fresh data
        // folder that Boot creates.
        Program.Run("key Tab");
        Assert.False(menu.LoadButton.interactable);
        Assert.Same(menu.CloseButton.gameObject, EventSystem.current.currentSelectedGameObject);
        Program.Run("key Tab");
        Assert.Same(menu.NextButton.gameObject, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void TheMoneyPackFillsPopsACoinWithARingPulseAndIsSaved()
    {
        string data = Harness.NewDataFolder();
        NewGame(data);
        Assert.NotNull(CommonManager.Instance);
        AbilityManager.Instance.GenerateAbility(1101);
        Region region = WorldManager.Instance[1];
        int f = 0;
        // Polls up to 3000 frames for region 1's money-pack ring to appear.
        for (; f < 3000 && region.moneyPackRing == null; f++) Harness.Frames(1);
        var ring = region.moneyPackRing;
        Assert.NotNull(ring);
        Assert.True(ring.gameObject.activeSelf);
        // The ring comes from a pool: its parent is the pool's container.
        Assert.Equal("Pool Container", ring.transform.parent.name);
        Assert.True(Object.FindObjectsOfType<CurrencyCoin>().Length > 0);
        Assert.True(region.moneyPackVFX.gameObject.activeSelf);
        Harness.Frames(2);
        float scale = ring.ring.transform.localScale.x;
        Harness.Frames(120);
        // Measured after two frames to let it settle; 120 frames later the ring has grown by at
        // least 0.2 but stays at most 1.
        Assert.InRange(ring.ring.transform.localScale.x, scale + 0.2f, 1f);

        var saved = region.moneyPackVFX.Serialize(null);
        // Serialize(null) gives a dictionary; its "1" entry holds the pack's fill, which must
        // already be above zero.
        Assert.True((float)saved["1"] > 0);
        Harness.Call("Panel_InGameHUD.OnClickSettings");
        Harness.Call("Panel_Settings.OnClickSaveAndQuiteGame");
        Harness.Frames(200);
        Assert.Contains("\"TutorialManagerTemp\"", System.IO.File.ReadAllText(System.IO.Path.Combine(data, "save_game.json")));
        Harness.Call("Panel_StartMenu.OnClickLoad");
        // Waits up to 300 frames for the loaded WorldManager to exist and have its start region
        // chosen.
        for (int i = 0; i < 300 && !(WorldManager.Instance != null && WorldManager.Instance.StartRegionChoosed); i++) Harness.Frames(1);
        var loaded = WorldManager.Instance[1].moneyPackVFX;
        Assert.Equal(saved["1"], loaded.Serialize(null)["1"]);
        Assert.True(loaded.gameObject.activeSelf);
    }

    [Fact]
    public void ADisasterOnACityShowsItsDamageAsAFloatingNumber()
    {
        NewGame();
        SourceNode city = WorldManager.Instance.GetSourceNode(101);
        long health = city.CityHealthPoint;
        var errors = Errors(() =>
        {
            DisasterManager.Instance.CreateDisaster(EDisasterType.WAR, city.transform.position);
            // Polls up to 400 frames for the war to lower the city's health.
            for (int i = 0; i < 400 && city.CityHealthPoint == health; i++) Harness.Frames(1);
        });
        Assert.Empty(errors);
        Assert.True(city.CityHealthPoint < health);
        var number = city.GetComponentsInChildren<DisasterDamageInfo>(true).First();
        // The number must be a minus sign followed by digits, with no other text.
        Assert.Matches("^-[0-9]+$", number.text.text);
        Harness.Frames(100);
        // After 100 frames the number has floated up to a height between 1 and 15; 350 frames
        // later it is hidden.
        Assert.InRange(number.transform.localPosition.y, 1f, 15f);
        Harness.Frames(350);
        Assert.False(number.gameObject.activeSelf);
    }

    [Fact]
    public void AimingADisasterShowsTheKeyBlockMarkerAndTheFullScreenEffectOfTheQuality()
    {
        NewGame();
        // Polls up to 12000 frames until the disaster button is shown.
        for (int f = 0; f < 12000 && !SequenceManager.Instance.IsDisasterButtonShow; f++) Harness.Frames(1);
        // Fills disaster points to the maximum so a disaster can be aimed.
        DisasterManager.Instance.disasterPointManager.Increase(DisasterManager.Instance.disasterPointManager.GetMaxDisasterPoint());
        GameObject ui = GameObject.Find("UI/UICamera"), earth = GameObject.Find("CameraObject/CameraContainer/EarthCamera");
        Block block = WorldManager.Instance.GetBlockDictionary()[1001];
        // Faces the camera at block 1001 at its minimum size, so the block's marker is on screen.
        CameraControl.Instance.SetCameraLookAt(block.transform.position, CameraControl.Instance.MinSize, false);
        var errors = Errors(() =>
        {
            // The first tap starts aiming: precast effects are added to both cameras and the block
            // marker shows fully opaque.
            Harness.Tap("_hurricaneIcon");
            Harness.Frames(5);
            Assert.NotNull(ui.GetComponent<DisasterPrecastFullScreen>());
            Assert.NotNull(earth.GetComponent<DisasterPrecastEarthCamera>());
            Assert.Equal(CameraClearFlags.SolidColor, ui.GetComponent<Camera>().clearFlags);
            var marker = block.LandscapeIconObj.GetComponent<BlockIndicator>();
            Assert.True(marker.gameObject.activeSelf);
            Assert.True(marker.transform.Find("disasterImage").gameObject.activeSelf);
            Assert.Equal(1f, marker.transform.Find("canvasGroup").GetComponent<CanvasGroup>().alpha);

            // A second tap cancels aiming, which removes the effects and restores the UI camera's
            // clear flags.
            Harness.Tap("_hurricaneIcon");
            Assert.Null(ui.GetComponent<DisasterPrecastFullScreen>());
            Assert.Null(earth.GetComponent<DisasterPrecastEarthCamera>());
            Assert.NotEqual(CameraClearFlags.SolidColor, ui.GetComponent<Camera>().clearFlags);

            Harness.Call("Panel_InGameHUD.OnClickSettings");
            // Changing the quality setting switches the aiming effects to the _Low components, and
            // the full-quality one is absent.
            Harness.Call("Panel_Settings.OnClickQualitySetting");
            Harness.Call("Panel_Settings.OnClickClose");
            Harness.Frames(2);
            Harness.Tap("_hurricaneIcon");
            Assert.NotNull(ui.GetComponent<DisasterPrecastFullScreen_Low>());
            Assert.NotNull(earth.GetComponent<DisasterPrecastEarthCamera_Low>());
            Assert.Null(ui.GetComponent<DisasterPrecastFullScreen>());
        });
        Assert.Empty(errors);
    }

    [Fact]
    public void TheDebugScriptsAndTheAutoDestroyRunWhenTheirObjectIsMade()
    {
        Harness.Boot();
        var errors = Errors(() =>
        {
            int destroyed = 0;
            // The event passes the component's id to its handler, so `destroyed` becomes 3 when it
            // fires.
            var vfx = new GameObject("VFX", typeof(Animator)).AddComponent<AnimationAutoDestroy>();
            vfx.delay = 0.5f;
            vfx.id = 3;
            vfx.OnAutoDestroy += id => destroyed = id;
            new Test_CWDictionary();
            var line = new GameObject("Line").AddComponent<Test_LineRenderer>();
            new GameObject("DebugCanvas").AddComponent<Test_DebugCanvas>();
            var fog = new GameObject("HintFog").AddComponent<Test_HintFog>();
            // The MeshRenderer is added to the fog's _fogObj child before DisplayHintFog runs.
            fog.transform.Find("_fogObj").gameObject.AddComponent<MeshRenderer>();
            var effect = new GameObject("GHG").AddComponent<Test_GHGSourceVisualEffect>();
            var source = new GameObject("Source").AddComponent<Test_GHGSource>();
            effect.m_GHGSourceList = new List<Test_GHGSource> { source };
            Harness.Frames(2);
            fog.DisplayHintFog();
            effect.AddCurrentGHGPoints(100);
            effect.OnUpdateGHGVisualEffect();
            Harness.Frames(40);
            // The line's second point follows sin(1 + time), compared to 3 decimal places.
            Assert.Equal(Mathf.Sin(1 + Time.time), line.GetComponent<LineRenderer>().GetPosition(1).y, 3);
            Assert.Equal(60, effect.CurrentGHGPoints);
            Assert.Equal(2, source.transform.childCount);
            Assert.Equal(3, destroyed);
            // Unity's overloaded equality makes a destroyed component compare equal to null.
            Assert.True(vfx == null);
        });
        Assert.Empty(errors);
    }
}
