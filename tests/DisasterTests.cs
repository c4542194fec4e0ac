/*
 * Drives Scenario 1 games through the Harness and WorldTests helpers to check the disaster loop.
 * CO2 bubbles feed the disaster point gauge, and a full gauge becomes a token on the HUD's
 * disaster button. That button places a HOTAIR on highlighted blocks only, and placed disasters
 * then hurt cities, raise awareness, chain into follow-ons and expire. Private helpers start a
 * game, advance months by stepping frames while dismissing story news, and click components or tap
 * globe blocks directly. Most tests wait for the disaster button, which appears only after the
 * phase 2 news; others cover shelters, riots, destroyed cities, coins, dark force points and a
 * save and load round trip.
 */
using System.Linq;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Skill;
using Assets.Script.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class DisasterTests
{
    static WorldManager World { get { return WorldManager.Instance; } }
    /// <summary>
    /// A getter, so each read goes through DisasterManager.Instance again and follows whichever
    /// instance the current scene holds.
    /// </summary>
    static DisasterPointManager Gauge { get { return DisasterManager.Instance.disasterPointManager; } }

    /// <summary>A new Scenario 1 game, start region chosen, the clock running and region 1's first ability learnt.</summary>
    static void NewGame()
    {
        WorldTests.PlayScenario1();
        AbilityManager.Instance.GenerateAbility(1101);
    }

    /// <summary>
    /// Advances n game months by stepping single frames until TimeManager.PassTurns has grown by n,
    /// giving up after 200 frames per month so a stalled clock cannot hang the test; for example n
    /// = 3 from PassTurns 5 runs until it reads 8 or until 600 frames have passed.
    /// </summary>
    static void Months(int n)
    {
        int end = TimeManager.Instance.PassTurns + n;
        for (int f = 0; f < n * 200 && TimeManager.Instance.PassTurns < end; f++)
        {
            // The story news (a first summit, the first automatic disaster) stop the clock until their OK.
            if (f % 10 == 0) Harness.CloseNewsHint();
            Harness.Frames(1);
        }
    }

    /// <summary>Months pass until the phase 2 news has shown the HUD's disaster button.</summary>
    static Panel_InGameHUD UntilDisasterButton()
    {
        // At most 20 months are tried; the assertion below fails if the phase 2 news has not
        // arrived by then.
        for (int m = 0; m < 20 && !SequenceManager.Instance.IsDisasterButtonShow; m++) Months(1);
        var hud = (Panel_InGameHUD)UIManager.Instance.GetPanel(UIPanelType.InGame_HUD);
        Assert.True(hud.uiDisaterCreator.gameObject.activeInHierarchy);
        // The news' flow cleared its overlay; closing gives it back, so later news still dim the globe.
        Assert.NotEqual(0f, ((Panel_NewsHint)UIManager.Instance.GetPanel(UIPanelType.InGame_NewsHint)).BG.color.a);
        return hud;
    }

    static void Click(Component target)
    {
        // Calls each IPointerClickHandler on the object directly with a fresh PointerEventData,
        // bypassing raycasts, then runs two frames so the handlers' effects show.
        foreach (var h in target.GetComponents<IPointerClickHandler>()) h.OnPointerClick(new PointerEventData(EventSystem.current));
        Harness.Frames(2);
    }

    /// <summary>Turns the camera to the block and taps the globe there.</summary>
    static void TapBlock(int blockId)
    {
        Vector3 position = World.GetBlockDictionary()[blockId].transform.position;
        // The camera is aimed at the block at minimum size and given two frames to settle before
        // the tap at the block's world position.
        CameraControl.Instance.SetCameraLookAt(position, CameraControl.Instance.MinSize, false);
        Harness.Frames(2);
        WorldTests.Tap(position);
    }

    [Fact]
    public void CO2BubblesFillTheGaugeAndAFullGaugeIsATokenOnTheButton()
    {
        NewGame();
        var hud = UntilDisasterButton();
        var bubble = World.GetSourceNode(101).CO2EffectBehaviour;
        // Waits up to 10 months for city 101's bubble cloud to appear.
        for (int m = 0; m < 10 && !bubble.CO2VFX.IsBubbleCloudOn; m++) Months(1);
        Assert.True(bubble.CO2VFX.IsBubbleCloudOn);

        // The gauge stores progress as a fraction of max, so before is turned back into points;
        // collected is what the bubble holds before the click.
        float max = Gauge.GetMaxDisasterPoint(), before = Gauge.userDisasterPointProgress * max, collected = bubble.OnCollectPollutionPoints;
        Assert.InRange(collected, World.GlobalTable.Lv1PollutionBubble, World.GlobalTable.Lv3PollutionBubble);
        Click(bubble.CO2VFX);
        Assert.False(bubble.CO2VFX.IsBubbleCloudOn);
        // Clicking adds exactly the bubble's points: with max 100, progress 0.2 and 15 collected,
        // progress must read 0.35 afterwards, to three decimals.
        Assert.Equal(before + collected, Gauge.userDisasterPointProgress * max, 3);

        var left = World.GetSourceNode(102).CO2EffectBehaviour;
        Assert.True(left.CO2VFX.IsBubbleCloudOn);
        float progress = Gauge.userDisasterPointProgress;
        // A bubble left alone on city 102 disappears once co2BubbleCollectTime months pass, one
        // extra month as margin, and still raises the gauge.
        Months(World.co2BubbleCollectTime + 1);
        Assert.False(left.CO2VFX.IsBubbleCloudOn);
        Assert.True(Gauge.userDisasterPointProgress > progress);

        // A whole gauge's worth of points yields one available disaster, shown on the HUD's count
        // text, with the icon's fill matching the remaining progress.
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
        // The hurricane icon arms the creator, which must switch to HURRICANE and highlight block
        // 1001 but not block 1006.
        Harness.Tap("_hurricaneIcon");
        var creator = hud.uiDisaterCreator;
        Assert.Equal(EDisasterType.HURRICANE, creator.activeType);
        Assert.True(World.GetBlockDictionary()[1001].IsHighlighted);
        Assert.False(World.GetBlockDictionary()[1006].IsHighlighted);

        // With block 1001 in view the precast bar shows a projected temperature fill above the
        // current one.
        CameraControl.Instance.SetCameraLookAt(World.GetBlockDictionary()[1001].transform.position, CameraControl.Instance.MinSize, false);
        Harness.Frames(5);
        Assert.True(hud.precastBarObj.activeSelf);
        Assert.True(hud.precastTemperatureBar.fillAmount > hud.temperatureBar.fillAmount);

        // Tapping an unhighlighted block only shows the hint text and places nothing.
        TapBlock(1006);
        Harness.Frames(1);
        Assert.Contains("hintText: Not here: tap one of the highlighted areas.", Harness.Show());
        Assert.Empty(DisasterManager.Instance.activeDisasterList);
        // Tapping a highlighted block places a HOTAIR there although HURRICANE was the armed type,
        // spends the token, starts the cooldown and resets the creator.
        TapBlock(1001);
        var placed = DisasterManager.Instance.activeDisasterList[0];
        Assert.Equal(EDisasterType.HOTAIR, placed.type);
        Assert.Equal(1001, placed.affectBlock.blockId);
        Assert.Equal(0, Gauge.userAvailableDisasterCount);
        Assert.True(DisasterManager.Instance.IsDuringCoolDown);
        Assert.Equal(EDisasterType.NONE, creator.activeType);
        Assert.False(hud.precastBarObj.activeSelf);
    }

    /// <summary>A token, the disaster button, then a tap on the block: the placed HOTAIR.</summary>
    static DisasterBase Place(int blockId)
    {
        // Fills the gauge so a token is available; the caller gets the first HOTAIR in the active
        // list, taken to be the one just placed.
        Gauge.Increase(Gauge.GetMaxDisasterPoint());
        Harness.Tap("_hurricaneIcon");
        TapBlock(blockId);
        return DisasterManager.Instance.activeDisasterList.First(d => d.type == EDisasterType.HOTAIR);
    }

    [Fact]
    public void TheHudCountsTheCitiesDestroyedBeforeALoad()
    {
        string data = Harness.NewDataFolder();
        WorldTests.PlayScenario1(data);
        // Cities 101 and 102 are destroyed, the game is saved and quit, the same data folder is
        // loaded, and then city 103 falls; the HUD must count 3, so the two from before the load
        // are kept.
        foreach (int id in new[] { 101, 102 }) World.GetSourceNode(id).ApplyDisasterDamage(World.GetSourceNode(id).CityHealthPoint, EDisasterType.WAR);
        Months(1);
        Harness.Call("Panel_InGameHUD.OnClickSettings");
        Harness.Call("Panel_Settings.OnClickSaveAndQuiteGame");
        Harness.Frames(200);
        Harness.Call("Panel_StartMenu.OnClickLoad");
        // Waits up to 300 frames for the loaded world to exist with its start region chosen.
        for (int i = 0; i < 300 && !(World != null && World.StartRegionChoosed); i++) Harness.Frames(1);
        var third = World.GetSourceNode(103);
        third.ApplyDisasterDamage(third.CityHealthPoint, EDisasterType.WAR);
        Months(1);
        Assert.Contains("destroyedCityText: City 103 (3)", Harness.Show());
    }

    [Fact]
    public void APlacedDisasterHurtsItsCityGrantsItsTokenFadesAndEnhanceLengthensAFollowOn()
    {
        NewGame();
        UntilDisasterButton();
        var tokens = new System.Collections.Generic.List<float>();
        // Records every disaster point increase so the token granted on expiry can be found at the
        // end.
        EventManager.Instance.OnDisasterPointIncreased += (s, e) => tokens.Add(e.points);
        var city = World.GetSourceNode(101);
        long health = city.CityHealthPoint;
        float awareness = World[1].GetAwarenessPercent;
        var hotAir = Place(1001);
        float life = hotAir.lifeTime;
        Months(1);
        Assert.True(city.CityHealthPoint < health);
        Assert.True(World[1].GetAwarenessPercent > awareness);
        // lifeTime counts down one per month: a life of 6 reads 5 a month later.
        Assert.Equal(life - 1, hotAir.lifeTime);

        // The follow-on is the first disaster not yet enhanced; clicking it opens its info panel
        // with cost and remaining time.
        var followOn = DisasterManager.Instance.activeDisasterList.First(d => !d.enhanced);
        Click(followOn);
        Assert.Contains("_txtCostValue: 20", Harness.Show());
        Assert.Contains("_txtLeftTime: " + followOn.lifeTime + " months left", Harness.Show());
        float points = DarkForceManager.Instance.DarkForcePoints, followLife = followOn.lifeTime;
        Harness.Tap("_btnEnhance");
        // Enhance adds 2 months and costs 20 dark force points, and the info panel closes.
        Assert.Equal(followLife + 2, followOn.lifeTime);
        Assert.Equal(points - 20, DarkForceManager.Instance.DarkForcePoints);
        Assert.DoesNotContain("[Panel_DisasterInfo]", Harness.Show());

        // After the HOTAIR's original life has run out it is gone, and a point increase of exactly
        // 1 was recorded along the way.
        Months((int)life);
        Assert.DoesNotContain(hotAir, DisasterManager.Instance.activeDisasterList);
        Assert.Contains(1f, tokens);
    }

    /// <summary>A placed disaster raises the awareness of its block's region by its own value for the phase, every other region
    /// by the global one.</summary>
    [Fact]
    public void APlacedDisasterGivesItsRegionItsOwnAwarenessAndTheOthersTheGlobal()
    {
        NewGame();
        UntilDisasterButton();
        // Awareness points of region 2, where block 2001 lies, and of region 4, which is not hit.
        float hit = World[2].GetRegionResearchAwarenessPoints(), other = World[4].GetRegionResearchAwarenessPoints();
        Place(2001);
        // The hot air and the follow-on it starts on the same block.
        var started = DisasterManager.Instance.activeDisasterList;
        Assert.Equal(2, started.Count);
        Assert.All(started, d => Assert.Equal(2001, d.affectBlock.blockId));
        // Region 2 gains the per-type value of each started disaster; for example, two disasters
        // with global values 0.5 and 0.3 give region 4 a total of +0.8, checked to four decimals.
        Assert.Equal(hit + started.Sum(d => DisasterManager.Instance.GetDisasterIncreaseAwareness(d.type)), World[2].GetRegionResearchAwarenessPoints(), 4);
        Assert.Equal(other + started.Sum(d => StaticDataManager.Instance.Filter<DisasterTableStatic>(t => t.DisasterId == (int)d.type)[0].IncreaseAwarenessGlobal),
            World[4].GetRegionResearchAwarenessPoints(), 4);
    }

    [Fact]
    public void ChainsFollowTheirTablesTheRisingSeaFamineAndHurricaneTracks()
    {
        NewGame();
        var manager = DisasterManager.Instance;
        var blocks = World.GetBlockDictionary();
        // Starts the sea level sequence, which returns its disaster so its end can be checked.
        var rising = CameraControl.Instance.StartSeaLevelRisingSequence1();
        // A DROUGHT on block 1002 clears its crops weight at once, and a month later a FAMINE is
        // expected on the neighbouring block 1003.
        manager.CreateDisaster(EDisasterType.DROUGHT, blocks[1002].transform.position, 1, 1, -1, -1, 1002);
        Assert.Equal(0f, blocks[1002].GetLandscape().GetLandscapeWeightByType(ELandscapeType.CROPS));
        Months(1);
        Assert.Contains(manager.activeDisasterList, d => d.type == EDisasterType.FAMINE && d.affectBlock.blockId == 1003);
        // After the rising disaster's life plus a month it is removed and block 1006's mesh is
        // hidden.
        Months((int)rising.lifeTime + 1);
        Assert.DoesNotContain(rising, manager.activeDisasterList);
        Assert.False(blocks[1006].GetComponent<MeshRenderer>().enabled);

        UntilDisasterButton();
        // A HOTAIR on block 1009 leads within a month to a HURRICANE, which three months later
        // must sit on block 1001 or 1002.
        var hotAir = Place(1009);
        Assert.Equal(1009, hotAir.affectBlock.blockId);
        Months(1);
        var hurricane = manager.activeDisasterList.First(d => d.type == EDisasterType.HURRICANE);
        Months(3);
        Assert.Contains(hurricane.affectBlock.blockId, new[] { 1001, 1002 });
    }

    [Fact]
    public void CitiesTakeShelterRiotForTheirCostAndFallWithNewsCoinsAndTokens()
    {
        NewGame();
        var region = World[1];
        // City 101 is queued and building starts a countdown of ShelterBuildTime months.
        region.NewShelterCityList.Add(101);
        region.BuildShelterInCities();
        var sheltered = World.GetSourceNode(region.NewShelterCityList[0]);
        Assert.Equal(World.GlobalTable.ShelterBuildTime, sheltered.ShelterCountDown);
        Months(World.GlobalTable.ShelterBuildTime);
        Assert.True(sheltered.IsShelterBuilt);
        // A built shelter halves FLOOD damage, 1000 to 500, but not WAR damage; an unsheltered
        // city in the same region takes the full 1000.
        Assert.Equal(500, sheltered.GetRealDamage(1000, EDisasterType.FLOOD));
        Assert.Equal(1000, sheltered.GetRealDamage(1000, EDisasterType.WAR));
        Assert.Equal(1000, region.sourceNodeDictionary.Values.First(c => !c.IsShelterBuilt).GetRealDamage(1000, EDisasterType.FLOOD));

        var rioting = World.GetSourceNode(103);
        // Health minus vulnerable health plus one in damage leaves the city one point below its
        // vulnerable threshold: health 100 and threshold 30 take 71 and leave 29, which the riot
        // button needs.
        rioting.ApplyDisasterDamage(rioting.CityHealthPoint - rioting.CityVulnerableHealthPoint + 1, EDisasterType.WAR);
        Harness.Frames(2);
        float points = DarkForceManager.Instance.DarkForcePoints;
        Harness.Tap("riotButton");
        // The riot must be a RIOT tied to city 103 and cost 15 dark force points.
        Assert.Contains(DisasterManager.Instance.activeDisasterList, d => d.type == EDisasterType.RIOT && d.InfluencedSourceId == 103);
        Assert.Equal(points - 15, DarkForceManager.Instance.DarkForcePoints);

        UntilDisasterButton();
        var city = World.GetSourceNode(104);
        float token = 0;
        // Keeps only an increase equal to the city's bubble value as read at the moment the event
        // fires.
        EventManager.Instance.OnDisasterPointIncreased += (s, e) => { if (e.points == city.CO2EffectBehaviour.OnCollectPollutionPoints) token = e.points; };
        // Destroying city 104 must, within a month, add CITY_DESTROYED news, a coin worth 5 in
        // region 1 and a token of at least a level 1 bubble, leaving the city's bubble empty.
        city.ApplyDisasterDamage(city.CityHealthPoint, EDisasterType.WAR);
        Months(1);
        Assert.True(city.GetIsDestroyed());
        Assert.Contains(World.topNewsList, n => n.locType == ELocType.CITY_DESTROYED);
        Assert.Contains(Object.FindObjectsOfType<CurrencyCoin>(), c => c.comboProfit == 5 && c.ParentRegion == World[1]);
        Assert.True(token >= World.GlobalTable.Lv1PollutionBubble);
        Assert.Equal(0f, city.CO2EffectBehaviour.OnCollectPollutionPoints);
    }

    [Fact]
    public void CoinsAndReliefFundsPayDarkForcePointsThatAbilitiesAndEnhancesSpend()
    {
        NewGame();
        var gains = new System.Collections.Generic.List<float>();
        EventManager.Instance.OnDarkForcePointIncreased += (s, e) => gains.Add(e.points);
        Months(1);
        // A month in, the phase 1 relief fund has been paid as a dark force gain.
        Assert.Contains((float)World.GlobalTable.ReliefFundPhase1, gains);

        // A coin made with 0 pays OneCoinValue when clicked.
        var coin = World[1].CreateCoin(0);
        Harness.Frames(2);
        float points = DarkForceManager.Instance.DarkForcePoints;
        Click(coin);
        Assert.Equal(points + World.OneCoinValue, DarkForceManager.Instance.DarkForcePoints);

        var late = World[1].CreateCoin(7);
        gains.Clear();
        // A coin made with 7 and left until two months past its DestroyTime pays 7 on its own.
        Months(late.DestroyTime + 2);
        Assert.Contains(7f, gains);

        points = DarkForceManager.Instance.DarkForcePoints;
        // Learning a second ability spends dark force points.
        AbilityManager.Instance.GenerateAbility(1102);
        Assert.True(DarkForceManager.Instance.DarkForcePoints < points);
    }
}
