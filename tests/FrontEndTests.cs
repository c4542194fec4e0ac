/*
 * Boots the title scene through Harness against new data folders and checks the front end: the
 * notification prompt, the load button, scenario select with red planet costs and unlocks,
 * difficulty select, the red planet shop, settings persistence, language change, save and quit,
 * tutorial skipping, localization coverage, message boxes, the quit prompt, the loading dots and
 * the dynamic config update. Saved writes a global save whose ScenarioManager object holds the
 * given JSON members, optionally with a game save, so a boot starts from a known state.
 * LoadedScene listens to activeSceneChanged to learn which scene a click led to. UpdateServer
 * builds a local folder holding update metadata and an LZMA-packed config bundle for the update
 * flow to download.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Assets.Script.Cameras;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using UnitySceneManager = UnityEngine.SceneManagement.SceneManager;

/// <summary>The title screen and front end: start menu, scenario and difficulty select, shop, settings,
/// prompts, dynamic update and localization.</summary>
public class FrontEndTests
{
    /// <summary>A data folder holding a global save with these ScenarioManager fields (JSON members), and a game save.</summary>
    static string Saved(string scenarioManager, bool gameSave = false)
    {
        // The members are spliced in as raw text, so the caller must pass valid JSON members:
        // "4":true becomes {"ScenarioManager":{"4":true}}.
        string dir = Harness.NewDataFolder();
        File.WriteAllText(Path.Combine(dir, "save_global.json"), "{\"ScenarioManager\":{" + scenarioManager + "}}");
        // An empty object is written; the tests here check only what its presence changes.
        if (gameSave) File.WriteAllText(Path.Combine(dir, "save_game.json"), "{}");
        return dir;
    }

    /// <summary>Runs frames until a scene other than the loading scene is loaded; its name, or null.</summary>
    static string LoadedScene(int frames = 200)
    {
        string loaded = null;
        // Loading scene activations are skipped, so a transition through it reports the scene
        // after it; the handler is removed after at most frames frames, leaving null if nothing
        // loaded.
        UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.Scene> h = (a, b) => { if (b.name != "LoadingScene") loaded = b.name; };
        UnitySceneManager.activeSceneChanged += h;
        for (int i = 0; i < frames && loaded == null; i++) Harness.Frames(1);
        UnitySceneManager.activeSceneChanged -= h;
        return loaded;
    }

    static T Panel<T>(UIPanelType type) where T : UIPanelBase => (T)UIGeneralManager.Instance.GetPanel(type);
    /// <summary>
    /// False both when the panel does not exist and when it exists but is inactive.
    /// </summary>
    static bool Shown(UIPanelType type) => UIGeneralManager.Instance.GetPanel(type) is UIPanelBase p && p.gameObject.activeSelf;
    static Transform Child(Component c, string path) => c.transform.FindExisting(path);

    [Fact]
    public void StartMenuAsksForNotificationsUntilAnsweredAndEnablesLoadOnlyWithASave()
    {
        // With no save the Load button is disabled and grey, and the notification prompt is up.
        string dir = Harness.Boot();
        var menu = Harness.Active<Panel_StartMenu>();
        Assert.False(menu.LoadButton.interactable);
        Assert.Equal(Color.grey, menu.LoadButton.GetComponentInChildren<Text>().color);
        Assert.True(menu.notifyWarningPanel.activeSelf);
        // Allowing is stored: a reboot on the same folder reads the answer as true, stamped within
        // the last five minutes, and shows no prompt.
        Harness.Call("Panel_StartMenu.OnClickAllowNotify");
        Assert.False(menu.notifyWarningPanel.activeSelf);

        Harness.Boot(dir);
        Assert.True(ScenarioManager.Instance.lastNotifyWarningResult);
        Assert.True((DateTime.Now - ScenarioManager.Instance.lastNotifyWarningTime).TotalMinutes < 5);
        Assert.False(Harness.Active<Panel_StartMenu>().notifyWarningPanel.activeSelf);

        // Refused 8 days ago: asked again; refused 6 days ago: not yet. A save enables Load.
        Harness.Boot(Saved("\"9\":false,\"10\":" + DateTime.Now.AddDays(-8).ToBinary(), gameSave: true));
        Assert.True(Harness.Active<Panel_StartMenu>().notifyWarningPanel.activeSelf);
        Assert.True(Harness.Active<Panel_StartMenu>().LoadButton.interactable);
        Harness.Boot(Saved("\"9\":false,\"10\":" + DateTime.Now.AddDays(-6).ToBinary()));
        Assert.False(Harness.Active<Panel_StartMenu>().notifyWarningPanel.activeSelf);
    }

    [Fact]
    public void NewGameStartsTheUnfinishedTutorialOnEasy()
    {
        Harness.Boot();
        // A first start with no global save goes straight to the tutorial scene on EASY.
        Harness.Call("Panel_StartMenu.OnClickStart");
        Assert.Equal("TutorialScene", LoadedScene());
        Assert.Equal(EScenarioType.TUTORIAL, ScenarioManager.Instance.CurrentScenarioType);
        Assert.Equal(GameDifficulty.EASY, ScenarioManager.Instance.Difficulty);
    }

    [Fact]
    public void NewGameOverASaveWarnsThenOpensScenarioSelect()
    {
        Harness.Boot(Saved("\"3\":1,\"4\":true", gameSave: true));
        // With a game save, Start first asks before overwriting; only OK opens scenario select,
        // and the box closes.
        Harness.Call("Panel_StartMenu.OnClickStart");
        Assert.Contains("overwrite", Panel<Panel_PopUpMessageBox>(UIPanelType.PopUp_MessageBox).message);
        Assert.False(Shown(UIPanelType.PopUp_Scenario_Select));
        Harness.Tap("_btnOk");
        Assert.True(Shown(UIPanelType.PopUp_Scenario_Select));
        Assert.False(Shown(UIPanelType.PopUp_MessageBox));
    }

    [Fact]
    public void LoadGameEntersTheSavedScenario()
    {
        Harness.Boot(Saved("\"3\":3,\"4\":true,\"5\":2", gameSave: true));
        // Loading lands in the saved scenario, Scenario3 here, on NORMAL, without starting a new
        // game.
        Harness.Call("Panel_StartMenu.OnClickLoad");
        Assert.Equal("Scenario3", LoadedScene());
        Assert.False(ScenarioManager.Instance.IsStartNewGame);
        Assert.Equal(GameDifficulty.NORMAL, ScenarioManager.Instance.Difficulty);
    }

    [Fact]
    public void ScenarioSelectShowsLocksAndComingSoonAndPaysPendingWins()
    {
        // Scenario 1 won on EASY and NORMAL, not yet paid: 1 + 2 red planets.
        Harness.Boot(Saved("\"1\":{\"1\":[1,2]},\"2\":4,\"4\":true"));
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Frames(2);
        var select = Harness.Active<Panel_ScenarioSelect>();
        // After the pending wins are paid the total is 7, the 4 the counter first shows plus 1 +
        // 2, and the pending list is empty.
        Assert.Equal(7, ScenarioManager.Instance.CurrentRedPlanetsNum);
        Assert.Equal(new[] { GameDifficulty.EASY, GameDifficulty.NORMAL }, ScenarioManager.Instance.GetPassDifficulty(EScenarioType.SCENARIO1));
        Assert.Empty(ScenarioManager.Instance.PrevPassedScenario);
        var open = select.scenarioButtonList.Select(b => b.interactable).ToArray();
        // Of the eight buttons only the first two are open.
        Assert.Equal(new[] { true, true, false, false, false, false, false, false }, open);
        // Button 3 carries a lock, while button 6 carries the coming soon mark and no lock.
        Assert.True(Child(select.scenarioButtonList[3], "LockSample").gameObject.activeSelf);
        Assert.True(Child(select.scenarioButtonList[6], "ComeSoon").gameObject.activeSelf);
        Assert.False(Child(select.scenarioButtonList[6], "LockSample").gameObject.activeSelf);
        // The count and the cost colours follow once the red planet has flown in: 5 is affordable with 7, 8 is not.
        Color Cost(int i) => Child(select.scenarioButtonList[i], "LockSample/ico_star/need_count").GetComponent<Text>().color;
        Assert.Equal("4", select.RPNumber.text);
        Assert.NotEqual(Color.white, Cost(3));
        // The counter keeps its old 4 until the fly-in has run, then reads 7 with the click
        // blocker off and button 3's cost white.
        Harness.Frames(90);
        Assert.Equal("7", select.RPNumber.text);
        Assert.False(select.ClickAvoid.activeSelf);
        Assert.Equal(Color.white, Cost(3));
        Assert.NotEqual(Color.white, Cost(4));
    }

    [Fact]
    public void UnlockingAScenarioSpendsRedPlanetsOrOffersTheShop()
    {
        string dir = Harness.Boot(Saved("\"2\":4,\"4\":true"));
        Harness.Call("Panel_StartMenu.OnClickStart");
        var select = Harness.Active<Panel_ScenarioSelect>();
        // SCENARIO4 is not affordable with the saved count, so the popup offers the shop instead
        // of the consume button.
        Harness.Call("Panel_ScenarioSelect.OnClickUnLockBtn", "SCENARIO4");
        Assert.True(select.UnLockPopupShopBtn.gameObject.activeSelf);
        Assert.False(select.UnLockPopupConsumeBtn.gameObject.activeSelf);
        Harness.Call("Panel_ScenarioSelect.OnClickPopupCancelBtn");

        // SCENARIO2 costs 3, shown on the consume button; paying leaves 1, and the button becomes
        // interactable only after the unlock animation's frames.
        Harness.Call("Panel_ScenarioSelect.OnClickUnLockBtn", "SCENARIO2");
        Assert.True(select.UnLockPopupConsumeBtn.gameObject.activeSelf);
        Assert.Equal("3", select.UnLockPopupConsumeBtn.GetComponentInChildren<Text>().text);
        Harness.Call("Panel_ScenarioSelect.OnClickPopupUnLockBtn");
        Assert.Equal("1", select.RPNumber.text);
        Assert.False(select.scenarioButtonList[2].interactable);
        Harness.Frames(110);
        Assert.True(select.scenarioButtonList[2].interactable);
        Assert.False(select.ClickAvoid.activeSelf);

        // A reboot keeps the spent count and a pass record for SCENARIO2.
        Harness.Boot(dir);
        Assert.Equal(1, ScenarioManager.Instance.CurrentRedPlanetsNum);
        Assert.NotNull(ScenarioManager.Instance.GetPassDifficulty(EScenarioType.SCENARIO2));
    }

    [Fact]
    public void ScenarioSelectEntersTheTutorialGoesBackAndOpensTheShop()
    {
        Harness.Boot(Saved("\"4\":true"));
        Harness.Call("Panel_StartMenu.OnClickStart");
        // Back closes scenario select and leaves the start menu clickable again.
        Harness.Call("Panel_ScenarioSelect.OnClickBack");
        Assert.False(Shown(UIPanelType.PopUp_Scenario_Select));
        Assert.False(Harness.Active<Panel_StartMenu>().isForbitClick);

        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Call("Panel_ScenarioSelect.OnClickUnLockBtn", "SCENARIO3");
        // From the unlock popup the shop replaces scenario select, and the shop's Back brings it
        // back.
        Harness.Call("Panel_ScenarioSelect.OnClickPopupShopBtn");
        Assert.True(Shown(UIPanelType.RedPlanetShop));
        Assert.False(Shown(UIPanelType.PopUp_Scenario_Select));
        Harness.Call("Panel_RedPlanet_Shop.OnClickBack");
        Assert.True(Shown(UIPanelType.PopUp_Scenario_Select));

        // Scenario 0 asks for confirmation, and OK loads the tutorial scene.
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", "0");
        Harness.Tap("_btnOk");
        Assert.Equal("TutorialScene", LoadedScene());
    }

    [Fact]
    public void DifficultySelectOpensALevelOncePassedBelowAndEntersTheScenario()
    {
        string dir = Harness.Boot(Saved("\"0\":{\"1\":[1]},\"4\":true"));
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", "1");
        var diff = Harness.Active<Panel_DifficultySelect>();
        // The first two difficulty buttons are white and the third grey, and the first shows the
        // destroyed mark.
        Assert.Equal(new[] { Color.white, Color.white, Color.grey }, diff.DifficultyButtonList.Select(b => b.GetComponent<Image>().color));
        Assert.True(Child(diff.DifficultyButtonList[0], "lockAbout/Image_destroyed").gameObject.activeSelf);

        // The grey Hard answers with a message box instead of loading; after OK the user manual
        // opens, and Normal then loads MainScene.
        Harness.Call("Panel_DifficultySelect.OnClickHard");
        Assert.True(Shown(UIPanelType.PopUp_MessageBox));
        Harness.Tap("_btnOk");
        Harness.Call("Panel_DifficultySelect.OnClickUserManual");
        Assert.True(Shown(UIPanelType.User_Manual));
        Harness.Call("Panel_DifficultySelect.OnClickNormal");
        Assert.Equal("MainScene", LoadedScene());
        Assert.Equal(GameDifficulty.NORMAL, ScenarioManager.Instance.Difficulty);
        // The choice is written to the global save file at once.
        Assert.Contains("\"5\":2", File.ReadAllText(Path.Combine(dir, "save_global.json")));
    }

    [Fact]
    public void DifficultyBackReturnsToScenarioSelect()
    {
        Harness.Boot(Saved("\"4\":true"));
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", "2");
        Harness.Call("Panel_DifficultySelect.OnClickBack");
        Assert.False(Shown(UIPanelType.PopUp_Difficulty));
        Assert.True(Shown(UIPanelType.PopUp_Scenario_Select));
    }

    [Fact]
    public void ShopListsThePacksAndAnUnpaidPurchaseAddsNothing()
    {
        Harness.Boot(Saved("\"2\":2,\"4\":true"));
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Call("Panel_ScenarioSelect.OnClickUnLockBtn", "SCENARIO3");
        Harness.Call("Panel_ScenarioSelect.OnClickPopupShopBtn");
        Harness.Frames(3);
        var shop = Harness.Active<Panel_RedPlanet_Shop>();
        // Each child of the grid is one pack, in display order.
        var items = shop.Grid.transform.Cast<Transform>().ToList();
        Assert.Equal(new[] { "5 Red Planets", "15 Red Planets", "40 Red Planets" }, items.Select(i => Child(i, "Text_description").GetComponent<Text>().text));
        // The middle pack uses the icon_token_2 sprite.
        Assert.Equal("icon_token_2", Child(items[1], "icon_token").GetComponent<Image>().sprite.name);
        Assert.False(shop.ClickAvoid.activeSelf);

        // Clicking a pack raises the click blocker while the purchase runs; it drops within three
        // frames with nothing paid, so the count stays 2 on screen and in the manager.
        items[2].GetComponent<Button>().OnPointerClick(null);
        Assert.True(shop.ClickAvoid.activeSelf);
        Harness.Frames(3);
        Assert.False(shop.ClickAvoid.activeSelf);
        Assert.Equal(2, ScenarioManager.Instance.CurrentRedPlanetsNum);
        Assert.Equal("2", shop.CurrentRPNumber.text);
    }

    [Fact]
    public void SettingsOnTheTitleKeepSoundAndQualityAcrossARestartAndRefuseFacebook()
    {
        string dir = Harness.Boot();
        Harness.Call("Panel_StartMenu.OnClickOption");
        var settings = Harness.Active<Panel_Settings>();
        // From the title the quality option shows and Save and Quit is hidden.
        Assert.True(settings.QualitySettingObject.activeSelf);
        Assert.False(settings.ButtonSaveQuit.gameObject.activeSelf);
        // Music and effects are toggled off, and quality drops to Low, which sets
        // Shader.globalMaximumLOD to 200.
        Harness.Call("Panel_Settings.OnClickBGM");
        Harness.Call("Panel_Settings.OnClickSFX");
        Assert.Equal("Off", settings.txt_bgm.text);
        Harness.Call("Panel_Settings.OnClickQualitySetting");
        Assert.Equal("Low", settings.txt_quality.text);
        Assert.Equal(200, Shader.globalMaximumLOD);

        // The social connect is refused with a message box, and the button keeps its connect
        // label.
        Harness.Call("Panel_Settings.OnClickFBConnect");
        Harness.Frames(2);
        Assert.Equal("Connect", settings.txt_fb.text);
        Assert.Contains("Facebook", Panel<Panel_PopUpMessageBox>(UIPanelType.PopUp_MessageBox).message);
        Harness.Call("Panel_Settings.OnClickContactUs");
        Assert.Equal("mailto:support@example.com", Application.OpenedUrls.Last());
        // Game center and achievements are called with nothing asserted after them.
        Harness.Call("Panel_Settings.OnClickGameCenter");
        Harness.Call("Panel_StartMenu.OnClickAchievement");

        // A reboot on the same folder reads the muted music and effects and the low quality back.
        Harness.Boot(dir);
        Assert.True(SoundManager.Instance.mutedMusic);
        Assert.True(SoundManager.Instance.mutedSFX);
        Assert.False(GlobalSettings.Instance.IsUseHighQuality);
    }

    [Fact]
    public void ChangingTheLanguageAsksThenReloadsTheTitleInIt()
    {
        string dir = Harness.Boot();
        Harness.Call("Panel_StartMenu.OnClickOption");
        Harness.Call("Panel_Settings.OnClickBtnLanguage");
        Assert.True(Harness.Active<Panel_Settings>().panel_language.activeSelf);
        // Entry 4 asks with a Change language box; OK reloads StartScene, after which the stored
        // preference, the manager and its texts are German.
        Harness.Call("Panel_Settings.OnClickLanguages", "4");
        Assert.Equal("Change language", Panel<Panel_PopUpMessageBox>(UIPanelType.PopUp_MessageBox).title);
        Harness.Tap("_btnOk");
        Assert.Equal("StartScene", LoadedScene());
        Harness.Frames(60);
        Assert.Equal("GERMAN", PlayerPrefs.GetString("LocalizationLanguage"));
        Assert.Equal(LocalizationManager.ELanguage.GERMAN, LocalizationManager.Instance.LocalizationLanguage);
        Assert.Equal("Wird geladen", LocalizationManager.Instance.GetText("LOC_Loading"));
        Assert.NotNull(Harness.Active<Panel_StartMenu>());
    }

    [Fact]
    public void SaveAndQuitInAScenarioKeepsTheGameAndReturnsToTheMenu()
    {
        Harness.Boot(Saved("\"4\":true"));
        Harness.Call("Panel_StartMenu.OnClickStart");
        Harness.Call("Panel_ScenarioSelect.OnClickScenario", "1");
        Harness.Call("Panel_DifficultySelect.OnClickEasy");
        Assert.Equal("MainScene", LoadedScene());
        Harness.Frames(150);
        var time = (Panel_ShowTime)UIManager.Instance.ShowPanel(UIPanelType.InGame_ShowTime);
        Assert.Equal(TimeManager.Instance.GameTime.ToShortDateString(), time.timeText.text);
        Harness.Frames(160);
        Assert.False(time.gameObject.activeSelf);

        Harness.Call("Panel_InGameHUD.OnClickSettings");
        var settings = Harness.Active<Panel_Settings>();
        Assert.True(settings.ButtonSaveQuit.gameObject.activeSelf);
        Assert.False(settings.QualitySettingObject.activeSelf);
        Harness.Call("Panel_Settings.OnClickSaveAndQuiteGame");
        Assert.Equal("StartScene", LoadedScene());
        Harness.Frames(60);
        Assert.True(Harness.Active<Panel_StartMenu>().LoadButton.interactable);
        Assert.False(Shown(UIPanelType.PopUp_Scenario_Select));
    }

    [Fact]
    public void SkippingTheTutorialEndsItAndOpensScenarioSelect()
    {
        string dir = Harness.Boot();
        Harness.Call("Panel_StartMenu.OnClickStart");
        Assert.Equal("TutorialScene", LoadedScene());
        Harness.Frames(150);
        Harness.Call("Panel_InGameHUD.OnClickSettings");
        Harness.Call("Panel_Settings.SkipTutorial");
        Harness.Tap("_btnOk");
        Assert.Equal("StartScene", LoadedScene());
        Harness.Frames(60);
        Assert.True(ScenarioManager.Instance.IsTutorialFinished);
        Assert.False(File.Exists(Path.Combine(dir, "save_game.json")));
        Assert.True(Shown(UIPanelType.PopUp_Scenario_Select));
    }

    [Fact]
    public void LocalizationFollowsTheSystemLanguageOnTheFirstRunMarksUnknownKeysAndHasEveryKeyInEveryLanguage()
    {
        try
        {
            // On a first boot the language follows the system language, here French; finally puts
            // English back for later tests.
            Application.systemLanguage = SystemLanguage.French;
            Harness.Boot();
            Assert.Equal(LocalizationManager.ELanguage.FRENCH, LocalizationManager.Instance.LocalizationLanguage);
            Assert.Equal("Chargement", LocalizationManager.Instance.GetText("loc_loading"));
            // An unknown key returns the #missingtext# marker rather than throwing.
            Assert.Equal("#missingtext#", LocalizationManager.Instance.GetText("LOC_No_Such_Key"));
            // Every key a sheet names (its header row aside) or the code hands to GetText is in Localization.xml.
            var files = Directory.GetFiles(Application.dataPath, "*.cs*", SearchOption.AllDirectories);
            // From sheets any LOC_ word counts; from code only literal GetText("LOC_...") calls
            // do, so keys built at run time are not checked here.
            var keys = files.Where(f => f.EndsWith(".csv")).SelectMany(f => File.ReadLines(f).Skip(1)).SelectMany(l => System.Text.RegularExpressions.Regex.Matches(l, "LOC_\\w+")).Select(m => m.Value)
                .Concat(files.Where(f => f.EndsWith(".cs")).SelectMany(f => System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(f), "GetText\\(\"(LOC_\\w+)\"\\)")).Select(m => m.Groups[1].Value));
            // Distinct lists each missing key once in a failure.
            Assert.Empty(keys.Where(k => LocalizationManager.Instance.GetText(k) == "#missingtext#").Distinct());
            // Every key has a text in each language the settings offer, with the English text's placeholders.
            var loc = LocalizationManager.Instance;
            // The ids are every ID attribute in the bundled Localization.xml.
            var ids = System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "config.ab", "Localization.xml")), "ID=\"(\\w+)\"").Select(m => m.Groups[1].Value).ToList();
            // Gives a key's single-digit placeholders sorted and joined: "Patched {1} of {0}"
            // gives "{0} {1}".
            Func<string, string> marks = k => string.Join(" ", System.Text.RegularExpressions.Regex.Matches(loc.GetText(k), "\\{\\d\\}").Select(m => m.Value).Order());
            loc.OnUpdateLanguageSetting(LocalizationManager.ELanguage.ENGLISH);
            var english = ids.ToDictionary(k => k, marks);
            // Each language from CHINESE_SIMPLIFIED up to NUM must give every id non-empty text
            // with the same placeholders as English.
            for (var language = LocalizationManager.ELanguage.CHINESE_SIMPLIFIED; language < LocalizationManager.ELanguage.NUM; language++)
            {
                loc.OnUpdateLanguageSetting(language);
                Assert.Empty(ids.Where(k => loc.GetText(k) == "" || marks(k) != english[k]).Select(k => language + " " + k));
            }
        }
        finally { Application.systemLanguage = SystemLanguage.English; }
    }

    [Fact]
    public void MessageBoxReportsTheClickAndTheBackKeyAsksToQuit()
    {
        Harness.Boot();
        EMBButton clicked = EMBButton.DEFAULT;
        bool closed = false;
        // OK_CANCEL puts OK at x = 120; Cancel reports CANCEL to onButtonClick, calls onClose and
        // removes the panel.
        var box = UIGeneralManager.MessageBox("T", "M", EMBButton.OK_CANCEL);
        box.onButtonClick = (mb, b) => clicked = b;
        box.onClose = mb => closed = true;
        Assert.Equal(120f, box.btnOk.GetComponent<RectTransform>().anchoredPosition.x);
        Harness.Tap("_btnCancel");
        Assert.Equal(EMBButton.CANCEL, clicked);
        Assert.True(closed);
        Assert.Null(UIGeneralManager.Instance.GetPanel(UIPanelType.PopUp_MessageBox));

        // A CameraControl is created so the quit prompt's canvas can be checked to render with its
        // popup camera.
        var rig = new GameObject("CameraControl").AddComponent<CameraControl>();
        Program.Run("key Escape");
        var ask = Harness.Active<Panel_AskQuit>();
        Assert.Same(rig.popupCamera, ask.GetComponent<Canvas>().worldCamera);
        Harness.Call("Panel_AskQuit.OnClickCancel");
        Assert.False(Shown(UIPanelType.AskQuit));
        // A second Escape reopens the prompt; Confirm requests quit, and finally clears the
        // request for later tests.
        Program.Run("key Escape");
        try
        {
            Harness.Call("Panel_AskQuit.OnClickConfirm");
            Assert.True(Application.quitRequested);
        }
        finally { Application.quitRequested = false; }
    }

    [Fact]
    public void InGameLoadingCyclesItsDots()
    {
        Harness.Boot();
        var loading = (Panel_IngameLoading)UIGeneralManager.Instance.ShowPanel(UIPanelType.Ingame_loading);
        var seen = new System.Collections.Generic.List<string>();
        // Records each change of the text over 100 frames; the first six must climb from one to
        // four dots and wrap to one.
        for (int i = 0; i < 100; i++)
        {
            Harness.Frames(1);
            if (seen.LastOrDefault() != loading.text_progress.text) seen.Add(loading.text_progress.text);
        }
        Assert.Equal(new[] { ".", "..", "...", "....", ".", ".." }, seen.Take(6));
    }

    /// <summary>An update server folder offering version 1.0.1 with a config bundle whose version label reads "Patched".</summary>
    static string UpdateServer(bool withPackage = true)
    {
        // The package and metaInfo.txt sit under live/android in the new folder.
        string server = Harness.NewDataFolder(), dir = Path.Combine(server, "live", "android");
        Directory.CreateDirectory(dir);
        string config = Path.Combine(Program.FindRoot(), "src", "Assets", "StreamingAssets", "config.ab");
        var zip = new MemoryStream();
        // Zips every config.ab file with forward-slash entry names, replacing the English version
        // label so an installed update shows as Patched.
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            foreach (string f in Directory.EnumerateFiles(config, "*", SearchOption.AllDirectories))
                using (var w = new StreamWriter(archive.CreateEntry(Path.GetRelativePath(config, f).Replace('\\', '/')).Open()))
                    w.Write(File.ReadAllText(f).Replace("English=\"Version {0}\"", "English=\"Patched {0}\""));
        byte[] raw = zip.ToArray();
        var packed = new MemoryStream();
        // The zip is LZMA-compressed, and the package is the encoder properties, the zip's length
        // as an 8-byte long, then the compressed stream.
        var lzma = new SharpCompress.Compressors.LZMA.LzmaStream(new SharpCompress.Compressors.LZMA.LzmaEncoderProperties(), false, packed);
        lzma.Write(raw, 0, raw.Length);
        lzma.Close();
        string pkg = Path.Combine(dir, "config.pkg");
        // Without withPackage the metadata still points at config.pkg but no file is there, so the
        // download fails.
        if (withPackage) File.WriteAllBytes(pkg, lzma.Properties.Concat(BitConverter.GetBytes((long)raw.Length)).Concat(packed.ToArray()).ToArray());
        // The hash is of the uncompressed zip, in lowercase hex.
        string md5 = Convert.ToHexString(MD5.HashData(raw)).ToLowerInvariant();
        // The metadata offers version 1.0.1, a displayed size of "1 MB" and a single file with its
        // URL and hash.
        File.WriteAllText(Path.Combine(dir, "metaInfo.txt"),
            "{\"Version\":\"1.0.1\",\"PkgSize\":\"1 MB\",\"FileList\":[{\"FileUrl\":\"" + new Uri(pkg).AbsoluteUri + "\",\"FileMD5\":\"" + md5 + "\"}]}");
        // Returned as a file URI for Boot's update address.
        return new Uri(server).AbsoluteUri;
    }

    [Fact]
    public void DynamicUpdateDownloadsTheNewerConfigAndTheNextStartReadsIt()
    {
        string server = UpdateServer();
        // Booting with the update address for only 10 frames leaves the update prompt up, showing
        // the size from the metadata.
        string dir = Harness.Boot(updateAddress: server, frames: 10);
        var panel = Harness.Active<Panel_DynamicUpdate>();
        Assert.True(panel.AskUpdate.activeSelf);
        Assert.Contains("1 MB", panel.FileSize.text);
        Harness.Call("Panel_DynamicUpdate.OnClickConfirm");
        // After confirming, the frames allow download and install: version.txt reads 1.0.1,
        // config.ab is in the data folder and the title shows the patched label.
        Harness.Frames(120);
        Assert.Equal("1.0.1", File.ReadAllText(Path.Combine(dir, "version.txt")));
        Assert.True(File.Exists(Path.Combine(dir, "config.ab")));
        Assert.Equal("Patched 1.0.1", Harness.Active<Panel_StartMenu>().VersionText.text);

        // A second boot reads the stored config and keeps the patched label.
        Harness.Boot(dir, updateAddress: server);
        Assert.Equal("Patched 1.0.1", Harness.Active<Panel_StartMenu>().VersionText.text);
    }

    [Fact]
    public void AFailedDownloadAsksToRetryAndCancelGoesOnToTheTitle()
    {
        string dir = Harness.Boot(updateAddress: UpdateServer(withPackage: false), frames: 10);
        Harness.Call("Panel_DynamicUpdate.OnClickConfirm");
        // With no package the download fails and asks to retry; Cancel moves on to the title with
        // the unpatched label and no config.ab saved.
        Harness.Frames(5);
        Assert.True(Harness.Active<Panel_DynamicUpdate>().AskRetry.activeSelf);
        Harness.Call("Panel_DynamicUpdate.OnClickCancel");
        Harness.Frames(120);
        Assert.Equal("Version 1.0.0", Harness.Active<Panel_StartMenu>().VersionText.text);
        Assert.False(File.Exists(Path.Combine(dir, "config.ab")));
    }
}
