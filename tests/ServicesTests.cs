/*
 * These tests boot the game through Harness, then drive it with Program.Run commands and panel
 * calls. They check three things: the reminders the game hands to the Android notification plugin
 * on pause and cancels on resume, what a scenario session writes to the analytics log and the save
 * files, and how the sign-in buttons fail. AndroidJavaClass.Calls records every plugin call, so
 * each test clears it just before the step it measures. Harness.Boot returns the data folder, and
 * the JSON and log files are read back from that folder.
 */
using System.IO;
using System.Linq;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.ServiceSocial;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ServicesTests
{
    /// <summary>
    /// Recorded calls are kept only when their class name equals this string.
    /// </summary>
    const string Plugin = "net.agasper.unitynotification.UnityNotificationManager";

    /// <summary>
    /// Argument arrays of the plugin calls with the given method name, in the order made. These
    /// tests read index 0 as the notification's key, 1 as its delay in milliseconds and 3 as its
    /// text.
    /// </summary>
    static List<object[]> DeviceCalls(string method) =>
        AndroidJavaClass.Calls.Where(c => c.className == Plugin && c.method == method).Select(c => c.args).ToList();

    [Fact]
    public void PauseSendsTheRemindersOnceAllowedResumeCancelsThemAndTheSetIsSaved()
    {
        string data = Harness.Boot();
        // Drops the calls made during boot, so the empty check below covers only the pause and
        // resume.
        AndroidJavaClass.Calls.Clear();
        Program.Run("pause");
        Program.Run("resume");
        // Before notifications are allowed, a pause and resume make no plugin call at all.
        Assert.Empty(AndroidJavaClass.Calls);

        Harness.Call("Panel_StartMenu.OnClickAllowNotify");
        Program.Run("pause");
        var sent = DeviceCalls("SetNotification");
        Assert.Equal(6, sent.Count);
        Assert.Equal("Your tutorial is waiting to be finished.", sent[0][3]);
        // Delays in whole seconds as milliseconds: 1 hour, then 1, 2, 3, 6 and 14 days.
        long[] hours = { 1, 24, 48, 72, 144, 336 };
        for (int i = 0; i < 6; i++)
        {
            // Each delay may fall up to two seconds short of the nominal value. For 24 hours the
            // range is 86,398,000 to 86,400,000 ms.
            Assert.InRange((long)sent[i][1], hours[i] * 3600000 - 2000, hours[i] * 3600000);
        }

        Program.Run("resume");
        // Resume cancels every reminder it sent, by the same first argument and in the same order.
        Assert.Equal(sent.Select(a => a[0]), DeviceCalls("CancelNotification").Select(a => a[0]));

        SaveLoadManager.Instance.Save();
        var saved = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(data, "save_global.json")));
        var set = (List<object>)((Dictionary<string, object>)saved["LocalNotificationManager"])["0"];
        // In save_global.json, the "LocalNotificationManager" entry "0" holds one element per
        // reminder. Each element's "V" map keeps the text under "1", in sending order.
        Assert.Equal(sent.Select(a => a[3]), set.Select(e => ((Dictionary<string, object>)((Dictionary<string, object>)e)["V"])["1"]));
    }

    /// <summary>From a finished tutorial, scenario 1 on EASY through the menus, the start news closed.</summary>
    static void EnterScenario1()
    {
        // Marks the tutorial finished so that Start leads to scenario select rather than to the
        // tutorial.
        Harness.Call("ScenarioManager.set_IsTutorialFinished", "true");
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Frames(5);
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", "1");
        Harness.Frames(5);
        Harness.Call("Panel_DifficultySelect.OnClickEasy");
        // The long wait lets the scenario scene finish loading before the start region is chosen.
        Harness.Frames(300);
        WorldTests.ChooseStartRegion();
        Harness.Frames(5);
    }

    [Fact]
    public void InAScenarioEventsAreLoggedAndPauseSavesItsOwnReminderAndTheGameSummary()
    {
        string data = Harness.Boot();
        Harness.Call("Panel_StartMenu.OnClickAllowNotify");
        EnterScenario1();
        // Clears the boot and menu calls, so sent[0] is the first reminder of this pause.
        AndroidJavaClass.Calls.Clear();
        Program.Run("pause");
        var sent = DeviceCalls("SetNotification");
        Assert.Equal("Scenario 1 is waiting for your next move.", sent[0][3]);
        // Inside a scenario the first reminder names the scenario and comes due after 12 hours,
        // within the same two-second slack.
        Assert.InRange((long)sent[0][1], 12 * 3600000 - 2000, 12 * 3600000);

        // Log lines are tab-separated, and fields 1 and 2 hold the event name and its JSON
        // payload.
        string[] log = File.ReadAllLines(Path.Combine(data, "datatrack.log")).Select(l => l.Split('\t')[1] + " " + l.Split('\t')[2]).ToArray();
        Assert.Equal(new[]
        {
            "LoadingScene {\"TargetScene\":\"TITLE_SCREEN\"}",
            "LoadingScene {\"LoadScene\":\"LoadingScene\"}",
            "LoadingScene {\"LoadTargetScene\":\"TITLE_SCREEN\"}",
            "LoadingScene {\"LoadScene\":\"EndLoad\"}",
            "HardCurrency {\"hardCurrencies\":0}",
            "ScenarioCurrency {\"scenarioCurrencyGain\":0}",
            "StartNewScenario {\"startNewScenario_1\":1}",
            "LoadingScene {\"TargetScene\":\"SCENARIO1\"}",
        }, log.Take(8));
        Assert.Contains("ScenarioB {\"ScenarioDifficulty\":\"EASY\",\"ScenarioEvent\":\"Start\"}", log);
        // The pause writes the session's end as the last log line.
        Assert.Equal("Session {\"EndSession\":\"Pause\"}", log.Last());

        var global = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(data, "save_global.json")));
        // The pause also writes save_global.json, with a six-entry reminder set.
        Assert.Equal(6, ((List<object>)((Dictionary<string, object>)global["LocalNotificationManager"])["0"]).Count);
        var game = (Dictionary<string, object>)Json.Deserialize(File.ReadAllText(Path.Combine(data, "save_game.json")));
        // Entry "8" of "GameSettings" in save_game.json holds per-event counts. After one start
        // and one pause, ScenarioB and Session each count 1.
        var summary = (Dictionary<string, object>)((Dictionary<string, object>)game["GameSettings"])["8"];
        Assert.True(summary.ContainsKey("GameStart"));
        Assert.Equal(1L, summary["ScenarioB"]);
        Assert.Equal(1L, summary["Session"]);

        ScenarioTests.Enter(4, play: false);
        // The flag is set before pausing, and the reminder is expected to name scenario 4.
        ScenarioManager.Instance.lastNotifyWarningResult = true;
        AndroidJavaClass.Calls.Clear();
        Program.Run("pause");
        Assert.Equal("Scenario 4 is waiting for your next move.", DeviceCalls("SetNotification")[0][3]);
    }

    [Fact]
    public void SignInsAskedByTheButtonsAreRefusedAndShowTheirErrors()
    {
        string data = Harness.Boot();
        Harness.Call("Panel_StartMenu.OnClickOption");
        Harness.Call("Panel_Settings.OnClickGameCenter");
        Harness.Frames(20);
        // Twenty frames after the sign-in request, the loading panel is up with its progress text.
        // Carriage returns are stripped so the match works on either line ending.
        Assert.Contains("[Panel_IngameLoading]\n  text_progress: ..", Harness.Show().Replace("\r", ""));
        Harness.Frames(20);
        Assert.DoesNotContain("[Panel_IngameLoading]", Harness.Show());
        // Twenty frames later the loader is gone and the network error message is shown.
        Assert.Contains("_txtMessage: Could not connect. Please check your network.", Harness.Show());

        Harness.Call("Panel_StartMenu.OnClickFBConnect");
        // The Facebook connect fails at once and shows its error, with no frames run.
        Assert.Contains("_txtMessage: Facebook error: Facebook is not available: not logged in", Harness.Show());
        SocialManager.Instance.facebook.Share();
        Assert.Contains("[Panel_SocialShare]", Harness.Show());
        // Share still opens the share panel, yet no Facebook action reaches the analytics log.
        Assert.DoesNotContain("FacebookAction", File.ReadAllText(Path.Combine(data, "datatrack.log")));
    }
}
