/*
 * Tests the Leo character through whole games started the way a player starts them. Each test
 * begins Scenario 1, lets months pass through PlayUntil, and then checks the game state, news, UI
 * markers and the Leo AI through the managers' singletons. PlayUntil is the shared driver: it
 * steps 30 frames at a time, zeroes every region's research points on each pass and closes
 * clock-stopping news hints. It fails with the month and a screen dump if its condition isn't met
 * within 150 months or by game end. The static accessors are re-read on each use, so after a load
 * they return the new managers.
 */
using System;
using System.Linq;
using Assets.Script.AI;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using UnityEngine;
using Xunit;

public class LeoTests
{
    static CharacterLeo Leo => CharacterManager.Instance.Leo;
    static WorldManager World => WorldManager.Instance;
    static int Month => TimeManager.Instance.gameTime;

    /// <summary>Scenario 1 on EASY from the start menu (tutorial done): the start news chooses the region, then play.</summary>
    static void StartGame() => WorldTests.PlayScenario1();

    /// <summary>Lets months pass, closing the news that stop the clock (not the scripted ones), until done (at most 150 months).</summary>
    static void PlayUntil(Func<bool> done)
    {
        // The budget is in game months, not frames: starting at month 10, the loop gives up once
        // the month reaches 160.
        int end = Month + 150;
        // The game-end check ends the loop early; the assertion after it then reports the failure
        // instead of looping on a finished game.
        while (!done() && Month < end && TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_END)
        {
            // The condition is checked only between 30-frame steps, so a state that holds for
            // fewer frames can be missed.
            Harness.Frames(30);
            // A neglected game is lost by research in about eight years; Leo's tests play longer.
            foreach (var region in World.GetRegionDictionary().Values) region.RegionBioResearchPoints = 0;
            // Runs after the frames, so a hint opened during them is dismissed before the next
            // pass; hints shown during a scripted sequence are left for the sequence.
            Harness.CloseNewsHint();
        }
        // done() is evaluated once more, so the message carries the month and the screen at the
        // moment the wait ended.
        Assert.True(done(), "month " + Month + "\n" + Harness.Show());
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
        // Keeps only the top news whose parameters name Leo's city as "LOC_City_" plus its id. The
        // expected list then requires exactly these two news, in this order.
        var news = World.topNewsList.Where(n => n.locParams != null && n.locParams.Contains("LOC_City_" + city.m_sourceId)).Select(n => n.locType).ToList();
        Assert.Equal(new[] { ELocType.FOUNDATION_APPEAR, ELocType.LEO_CLEANING_CARBON }, news);
        // The first news item under the list must show its LEO icon.
        Assert.True(NewsList.Instance.GetComponentInChildren<NewsListItem>().icons.transform.Find("LEO").gameObject.activeSelf);

        // The AI takes Leo away from a ruined city while it has moves left; without, Leo is removed.
        var ruined = new System.Collections.Generic.List<int>();
        // Each time Leo stands in a city not yet recorded, that city is destroyed and recorded.
        // The count of recorded cities is then the number of cities Leo occupied before he was
        // hidden.
        PlayUntil(() =>
        {
            if (Leo.ActiveState == CharacterState.Hide) return true;
            if (!ruined.Contains(Leo.StaySourceId)) { ruined.Add(Leo.StaySourceId); World.GetSourceNode(Leo.StaySourceId).SetIsDestroyed(true); }
            return false;
        });
        // The start city plus one city per move: with a limit of 4, Leo makes 3 moves and 4 cities
        // are ruined.
        Assert.Equal(CharacterManager.Instance.LeoMovingLimit, ruined.Count);
        Assert.Equal(1, CharacterManager.Instance.LeoKillTime);
        int hidden = Month;
        PlayUntil(() => Leo.ActiveState != CharacterState.Hide);
        // The rebirth wait is measured from the month Leo was hidden, and he must return to a city
        // that wasn't ruined.
        Assert.True(Month - hidden >= Leo.ReBirthTime);
        Assert.DoesNotContain(Leo.StaySourceId, ruined);
    }

    [Fact]
    public void TheAiPicksLeosStartWhenDueThenTravelsWithoutThePlayersAbilities()
    {
        StartGame();
        AI_Leo ai = AIManager.Instance.GetLeoAI();
        // Stops either when Leo shows or when the AI has chosen his start region, so the choice is
        // checked as soon as it can be seen.
        PlayUntil(() => Leo.ActiveState != CharacterState.Hide || ai.m_isLeoStartRegionSelected);
        SourceNode first = World.GetSourceNode(Leo.StaySourceId);
        Assert.True(ai.m_isLeoStartRegionSelected);
        Assert.Equal(first.BelongedRegion.regionId, ai.m_startRegionId_Leo);

        int appeared = Month;
        PlayUntil(() => Leo.StaySourceId != first.m_sourceId);
        // Leo leaves only once the city has been cleaned by at least what he can clean there, and
        // no sooner than the travel interval.
        Assert.True(first.LeoDecreasePollutionNumber >= first.LeoCanDecreasePollutionPoints);
        Assert.True(Month - appeared >= CharacterManager.Instance.LeoTravelInterval);
        // Appearing already uses one move, so with a limit of 4, MovingTimeLeft is 2 after the
        // first move.
        Assert.Equal(CharacterManager.Instance.LeoMovingLimit - 2, Leo.MovingTimeLeft);
        Assert.DoesNotContain(CityEventType.LEO, first.CityEventTypeList);
        Assert.Contains(CityEventType.LEO, World.GetSourceNode(Leo.StaySourceId).CityEventTypeList);
        // Out of moves, Leo stays: no more travel is logged and no other city gets its event.
        PlayUntil(() => Leo.MovingTimeLeft == 0);
        int stuck = Month;
        PlayUntil(() => Month > stuck + 30);
        // Each move logs one "LeoStartMove" line: with a limit of 4, that is 3 lines, even after
        // 30 more months.
        Assert.Equal(CharacterManager.Instance.LeoMovingLimit - 1, System.IO.File.ReadAllLines(DataTrack.DataTrackBase.LogPath).Count(l => l.Contains("LeoStartMove")));
        // Checks the cities of every region: exactly one carries the LEO event.
        Assert.Single(World.GetRegionDictionary().Values.SelectMany(r => r.sourceNodeDictionary.Values), c => c.CityEventTypeList.Contains(CityEventType.LEO));
        Assert.Empty(AbilityManager.Instance.LearntAbilities);
    }

    [Fact]
    public void LeoActsByItsModeAndItsMarkerShowsItAndLeadsTheCameraToIt()
    {
        StartGame();
        // Waits for Active, not only for "not hidden", so the actions below can run.
        PlayUntil(() => Leo.ActiveState == CharacterState.Active);
        SourceNode city = World.GetSourceNode(Leo.StaySourceId);
        float awareness = city.BelongedRegion.GetRegionResearchAwarenessPoints();
        PlayUntil(() => city.LeoDecreasePollutionNumber > 0);
        // Each mode switch is followed by a wait for that mode's own effect: awareness rising
        // above the earlier value, then the city joining the lab list.
        World.PM_LeoActionMode = LeoActionMode.Awareness;
        PlayUntil(() => city.BelongedRegion.GetRegionResearchAwarenessPoints() > awareness);
        World.PM_LeoActionMode = LeoActionMode.Lab;
        PlayUntil(() => World.PM_GetLeoLabList().Contains(city.m_sourceId));

        LeoIcon icon = Harness.Active<LeoIcon>();
        World.PM_LeoActionMode = LeoActionMode.CleanCarbon;
        Harness.Frames(2);
        Assert.True(icon.iconContainer.activeSelf && icon.LeoActive.activeSelf && icon.carbonImage.activeSelf);
        Assert.False(icon.labImage.activeSelf);
        // The ring shows the share of the interval already passed: with 3 of 12 months left, the
        // fill is 1 - 3/12 = 0.75.
        Assert.Equal(1f - (float)World.PM_LeoCurrentActionInterval / World.PM_LeoCurrentActionInterval_Max, icon.leoLeaveProgress.fillAmount);
        icon.OnClick();
        Assert.True(icon.panelContainer.activeSelf);
        Assert.Equal("Leo cleans carbon in " + World.PM_LeoCurrentActionInterval + " months", icon.panelText.text);
        Assert.Equal(Leo.Influence, icon.panelBarProgress.fillAmount);

        Harness.Tap("pauseButton"); // no month turns: a story flow (Leo's rumor) would turn the camera to Leo
        // Aiming at the negated position turns the globe's far side to the camera, so Leo is out
        // of view and the icon becomes the edge hint.
        CameraControl.Instance.SetCameraLookEarthPosition(-Leo.transform.position, CameraControl.Instance.targetCamera.fieldOfView);
        Harness.Frames(120);
        Assert.True(icon.hintContainer.activeSelf);
        Assert.False(icon.iconContainer.activeSelf);
        icon.OnClickShortcut();
        Harness.Frames(120);
        // After the shortcut, the camera's direction from the Earth must be within 1 degree of
        // Leo's direction from the Earth's center.
        Assert.True(Vector3.Angle(CameraControl.Instance.vectorEarthToCamera, Leo.transform.position - CameraControl.Instance.EarthCenterPosition) < 1f);
        Assert.False(icon.hintContainer.activeSelf);
        Assert.True(icon.iconContainer.activeSelf);
    }

    [Fact]
    public void SaveAndLoadKeepLeoAndItsAi()
    {
        StartGame();
        // Waits until Leo has moved at least once and isn't travelling, so the saved position and
        // move count are stable.
        PlayUntil(() => Leo.ActiveState == CharacterState.Active && Leo.MovingTimeLeft < CharacterManager.Instance.LeoMovingLimit - 1 && !Leo.IsTraveling);
        var saved = (Leo.StaySourceId, Leo.MovingTimeLeft, Leo.currentState, Leo.transform.position, World.PM_LeoActionMode, World.PM_LeoCurrentActionInterval, Month);
        int region = AIManager.Instance.GetLeoAI().m_startRegionId_Leo;
        Harness.Call("Panel_InGameHUD.OnClickSettings");
        Harness.Call("Panel_Settings.OnClickSaveAndQuiteGame");
        Harness.Frames(200);
        Harness.Call("Panel_StartMenu.OnClickLoad");
        // Loading replaces the managers; polls at most 100 × 5 frames until the new
        // CharacterManager exists and Leo is no longer hidden.
        for (int i = 0; i < 100 && (CharacterManager.Instance == null || Leo.ActiveState == CharacterState.Hide); i++) Harness.Frames(5);
        Assert.Equal(CharacterState.Active, Leo.ActiveState);
        Assert.Equal(saved, (Leo.StaySourceId, Leo.MovingTimeLeft, Leo.currentState, Leo.transform.position, World.PM_LeoActionMode, World.PM_LeoCurrentActionInterval, Month));
        Assert.True(AIManager.Instance && AIManager.Instance.GetLeoAI() && AIManager.Instance.GetLeoAI().m_isLeoStartRegionSelected);
        Assert.Equal(region, AIManager.Instance.GetLeoAI().m_startRegionId_Leo);
        // On the globe, or as the edge hint where the restored camera faces away from him.
        Assert.True(Harness.Active<LeoIcon>().iconContainer.activeSelf || Harness.Active<LeoIcon>().hintContainer.activeSelf);
        PlayUntil(() => Month > saved.Item7);
        Harness.Frames(2);
        Assert.Equal(region, AIManager.Instance.GetLeoAI().m_startRegionId_Leo);
        // The action interval counts down one per month and restarts at Leo.ActionInterval: a
        // saved 4 becomes 3, and a saved 1 becomes Leo.ActionInterval.
        Assert.Equal(saved.Item6 > 1 ? saved.Item6 - 1 : Leo.ActionInterval, World.PM_LeoCurrentActionInterval);
    }
}
