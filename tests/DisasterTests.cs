using System.Linq;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Skill;
using Assets.Script.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class DisasterTests
{
    static WorldManager World { get { return WorldManager.Instance; } }
    static DisasterPointManager Gauge { get { return DisasterManager.Instance.disasterPointManager; } }

    /// <summary>A new Scenario 1 game, start region chosen, the clock running and region 1's first ability learnt.</summary>
    static void NewGame()
    {
        Harness.Boot();
        ScenarioManager.Instance.IsTutorialFinished = true;
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Frames(10);
        ScenarioManager.Instance.UnLockScenario(EScenarioType.SCENARIO1);
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", "1");
        Harness.Frames(10);
        Harness.Call("Panel_DifficultySelect.OnClickEasy");
        Harness.Frames(200);
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Call("Panel_StartNews.OnClickNewsButtonOk");
        Harness.Frames(2);
        Harness.Tap("playButton");
        AbilityManager.Instance.GenerateAbility(1101);
    }

    static void Months(int n)
    {
        int end = TimeManager.Instance.PassTurns + n;
        for (int f = 0; f < n * 200 && TimeManager.Instance.PassTurns < end; f++) Harness.Frames(1);
    }

    /// <summary>Months pass until the phase 2 news has shown the HUD's disaster button.</summary>
    static Panel_InGameHUD UntilDisasterButton()
    {
        for (int m = 0; m < 20 && !SequenceManager.Instance.IsDisasterButtonShow; m++) Months(1);
        var hud = (Panel_InGameHUD)UIManager.Instance.GetPanel(UIPanelType.InGame_HUD);
        Assert.True(hud.uiDisaterCreator.gameObject.activeInHierarchy);
        return hud;
    }

    static void Click(Component target)
    {
        foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(EventSystem.current));
        Harness.Frames(2);
    }

    /// <summary>Turns the camera to the block and taps the globe there.</summary>
    static void TapBlock(int blockId)
    {
        Vector3 position = World.GetBlockDictionary()[blockId].transform.position;
        CameraControl.Instance.SetCameraLookAt(position, CameraControl.Instance.MinSize, false);
        Harness.Frames(2);
        Vector3 point = CameraControl.Instance.targetCamera.WorldToScreenPoint(position);
        Program.Run("tap " + point.x + " " + point.y);
    }

    [Fact]
    public void CO2BubblesFillTheGaugeAndAFullGaugeIsATokenOnTheButton()
    {
        NewGame();
        var hud = UntilDisasterButton();
        var bubble = World.GetSourceNode(101).CO2EffectBehaviour;
        for (int m = 0; m < 10 && !bubble.CO2VFX.IsBubbleCloudOn; m++) Months(1);
        Assert.True(bubble.CO2VFX.IsBubbleCloudOn);

        float max = Gauge.GetMaxDisasterPoint(), before = Gauge.userDisasterPointProgress * max, collected = bubble.OnCollectPollutionPoints;
        Assert.InRange(collected, World.GlobalTable.Lv1PollutionBubble, World.GlobalTable.Lv3PollutionBubble);
        Click(bubble.CO2VFX);
        Assert.False(bubble.CO2VFX.IsBubbleCloudOn);
        Assert.Equal(before + collected, Gauge.userDisasterPointProgress * max, 3);

        Gauge.Increase(max);
        Harness.Frames(2);
        Assert.Equal(1, Gauge.userAvailableDisasterCount);
        Assert.Contains("Text_availableCount: 1", Harness.Show());
        var icon = hud.uiDisaterCreator.GetComponentInChildren<UIDisasterCreatorIcon>();
        Assert.Equal(Gauge.userDisasterPointProgress, icon.imgProgress.fillAmount);
    }

    [Fact]
    public void TheDisasterButtonPreviewsAndPlacesOnKeyBlocksOnly()
    {
        NewGame();
        var hud = UntilDisasterButton();
        Gauge.Increase(Gauge.GetMaxDisasterPoint());
        Harness.Tap("_hurricaneIcon");
        var creator = hud.uiDisaterCreator;
        Assert.Equal(EDisasterType.HURRICANE, creator.activeType);
        Assert.True(World.GetBlockDictionary()[1001].IsHighlighted);
        Assert.False(World.GetBlockDictionary()[1006].IsHighlighted);

        CameraControl.Instance.SetCameraLookAt(World.GetBlockDictionary()[1001].transform.position, CameraControl.Instance.MinSize, false);
        Harness.Frames(5);
        Assert.True(hud.precastBarObj.activeSelf);
        Assert.True(hud.precastTemperatureBar.fillAmount > hud.temperatureBar.fillAmount);

        TapBlock(1006);
        Assert.True(DisasterManager.Instance.IsShowIllegalPlaceTip);
        Assert.Empty(DisasterManager.Instance.activeDisasterList);
        TapBlock(1001);
        var placed = DisasterManager.Instance.activeDisasterList[0];
        Assert.Equal(EDisasterType.HOTAIR, placed.type);
        Assert.Equal(1001, placed.affectBlock.blockId);
        Assert.Equal(0, Gauge.userAvailableDisasterCount);
        Assert.True(DisasterManager.Instance.IsDuringCoolDown);
        Assert.Equal(EDisasterType.NONE, creator.activeType);
        Assert.False(hud.precastBarObj.activeSelf);
    }
}
