/*
 * Drives the settings panel. Each time it is shown, it fills its labels from the current sound,
 * graphics-quality, facebook-login and language state. It also switches between start-menu and
 * in-game groups of buttons, depending on whether a scenario is running. The click handlers each
 * change one setting, read the new state back into the matching label and save at once. The
 * save-and-quit, language-change and tutorial-skip paths end the game through TimeManager and
 * GameManager, and UIManager.IsProcessing guards them. As a StopGame panel, it pauses time when
 * shown inside a scenario, and hiding it resumes time unless UIManager still needs time stopped.
 */
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Trophy;
using Assets.ServiceSocial;
using DataTrack;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>
    /// Fields are wired in the Unity inspector. Start-menu and in-game variants of the same control
    /// are separate objects, and OnShowPanel decides which variant is visible.
    /// </summary>
    public class Panel_Settings : UIPanelBase
    {
        [SerializeField]
        private Button _btnLanguageSetting;
        [SerializeField]
        private Text text_language;

        private static Panel_PopUpMessageBox.DelegateOnButtonClick uc;

        public Button ButtonManual;
        public Button IngameGamecenter;
        public GameObject IngameGooglePlay;
        public Button StartMenuGamecenter;
        public GameObject StartMenuGooglePlay;
        public Button ButtonSaveQuit;
        public Button StartMenuFBConnect;
        public Button IngameFBConnect;

        public GameObject QualitySettingObject;
        public Button QualitySetting;
        public Button Debug_ForceWin;
        public Button Debug_ForceLose;
        public GameObject go_skip_tutorial;
        public GameObject go_add_money;

        public GameObject panel_language;
        public Button btn_lan_back;
        public Button btn_lan_close;
        /// <summary>
        /// Scroll content of the language list; OnClickBtnLanguage resets its vertical anchored
        /// position each time the list opens.
        /// </summary>
        public RectTransform scrollTran;

        public Text txt_url;
        /// <summary>
        /// Shown as-is in txt_url, and also used as the second half of the string that
        /// OnClickContactUs opens, after mailTo.
        /// </summary>
        public string url;
        public string mailTo;

        public Text txt_bgm;
        public Text txt_sfx;
        public Text txt_quality;

        public Text txt_fb;
        public Text txt_fb_ingame;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_Settings;
        }

        public override UITimeType GetTimeType()
        {
            // StopGame makes OnShowPanel pause time while a scenario runs, and lets OnHidePanel
            // resume it.
            return UITimeType.StopGame;
        }

        private void Awake()
        {
            
        }

        /// <summary>
        /// Polls the facebook login state every frame and copies it into GameSettings, so the
        /// labels catch up with a login change made anywhere, including after OnClickFBConnect has
        /// returned. When facebook is null, the stored flag keeps its last value and the labels
        /// follow it.
        /// </summary>
        void Update()
        {
            if (Assets.ServiceSocial.SocialManager.Instance.facebook != null)
                GameSettings.Instance.IsFacebookConnected = SocialManager.Instance.facebook.IsLogin;

            txt_fb.text = GameSettings.Instance.IsFacebookConnected ? LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect") : LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect");
            txt_fb_ingame.text = GameSettings.Instance.IsFacebookConnected ? LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect") : LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect");
        }

        public override void OnShowPanel()
        {
            // The language sub-panel always starts closed, even if it was open when the panel was
            // last hidden.
            panel_language.gameObject.SetActive(false);

            // Labels are set from the current state rather than toggled, so they stay correct
            // whatever changed the settings while the panel was hidden.
            txt_bgm.text = SoundManager.Instance.mutedMusic ? LocalizationManager.Instance.GetText("LOC_Switch_Button_General_Off") : LocalizationManager.Instance.GetText("LOC_Switch_Button_General_On");
            txt_sfx.text = SoundManager.Instance.mutedSFX ? LocalizationManager.Instance.GetText("LOC_Switch_Button_General_Off") : LocalizationManager.Instance.GetText("LOC_Switch_Button_General_On");
            txt_fb.text = GameSettings.Instance.IsFacebookConnected ? LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect") : LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect");
            txt_fb_ingame.text = GameSettings.Instance.IsFacebookConnected ? LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect") : LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect");
            txt_quality.text = GlobalSettings.Instance.IsUseHighQuality ? LocalizationManager.Instance.GetText("LOC_Setting_GraphicHigh") : LocalizationManager.Instance.GetText("LOC_Setting_GraphicLow");
            
            _btnLanguageSetting.onClick.AddListener(OnClickBtnLanguage);
            // Maps the current language to its display name; a language without a case here leaves
            // text_language showing whatever it held before.
            switch (LocalizationManager.Instance.LocalizationLanguage)
            {
                case LocalizationManager.ELanguage.DEFAULT:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_English");
                    break;
                case LocalizationManager.ELanguage.CHINESE_SIMPLIFIED:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_Chinese");
                    break;
                case LocalizationManager.ELanguage.FRENCH:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_French");
                    break;
                case LocalizationManager.ELanguage.ITALIAN:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_Italian");
                    break;
                case LocalizationManager.ELanguage.GERMAN:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_German");
                    break;
                case LocalizationManager.ELanguage.SPANISH:
                    text_language.text = LocalizationManager.Instance.GetText("LOC_Setting_Language_Spanish");
                    break;
                default:
                    break;
            }

            // Inside a scenario, the in-game controls are shown and the start-menu ones hidden;
            // outside a scenario, the reverse.
            if (ScenarioManager.Instance.IsInScenario)
            {
                // For this class GetTimeType returns StopGame, so the pause branch is the one
                // taken. If TimeManager is absent, time is left alone.
                if (TimeManager.Instance != null)
                {
                    switch (GetTimeType())
                    {
                        case UITimeType.StopGame:
                            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
                            break;
                        case UITimeType.StartGame:
                            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_START);
                            break;
                        case UITimeType.EndGame:
                            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                            break;
                    }
                }

                // Inside a scenario, skip-tutorial is visible only for a TUTORIAL scenario, but
                // the lines after the if/else set it inactive again.
                if (this.go_skip_tutorial != null)
                    this.go_skip_tutorial.gameObject.SetActive(ScenarioManager.Instance.CurrentScenarioType == EScenarioType.TUTORIAL);

                this.StartMenuGamecenter.gameObject.SetActive(false);
                this.StartMenuGooglePlay.SetActive(false);
                this.StartMenuFBConnect.gameObject.SetActive(false);
                this.QualitySettingObject.SetActive(false);

                this.IngameFBConnect.gameObject.SetActive(true);
                this.IngameGamecenter.gameObject.SetActive(false);
                this.IngameGooglePlay.SetActive(false);
                this.IngameGooglePlay.SetActive(true);
                this.ButtonManual.gameObject.SetActive(true);
                this.ButtonSaveQuit.gameObject.SetActive(true);
                this.Debug_ForceLose.gameObject.SetActive(true);
                this.Debug_ForceWin.gameObject.SetActive(true);
                this.go_add_money.gameObject.SetActive(true);
            }
            else
            {
                if (this.go_skip_tutorial != null)
                    this.go_skip_tutorial.gameObject.SetActive(false);

                this.StartMenuGamecenter.gameObject.SetActive(false);
                this.StartMenuGooglePlay.SetActive(false);
                this.StartMenuGooglePlay.SetActive(true);
                this.StartMenuFBConnect.gameObject.SetActive(true);
                this.QualitySettingObject.SetActive(true);

                this.IngameGamecenter.gameObject.SetActive(false);
                this.IngameGooglePlay.SetActive(false);
                this.IngameFBConnect.gameObject.SetActive(false);
                this.ButtonManual.gameObject.SetActive(false);
                this.ButtonSaveQuit.gameObject.SetActive(false);
                this.Debug_ForceLose.gameObject.SetActive(false);
                this.Debug_ForceWin.gameObject.SetActive(false);
                this.go_add_money.gameObject.SetActive(false);
            }

            // Runs after both branches, so the debug win/lose buttons, the add-money object and
            // the skip-tutorial object end up inactive whatever the scenario state.
            this.Debug_ForceWin.gameObject.SetActive(false);
            this.Debug_ForceLose.gameObject.SetActive(false);
            this.go_add_money.gameObject.SetActive(false);

            if (this.go_skip_tutorial != null)
                this.go_skip_tutorial.gameObject.SetActive(false);

            this.txt_url.text = url;
        }

        public override void OnHidePanel()
        {
            // Time resumes only when a scenario is running, this panel is the pausing type, and
            // UIManager.NeedStopTime returns false. If another panel still needs time stopped, the
            // game stays paused.
            if(ScenarioManager.Instance.IsInScenario && GetTimeType() == UITimeType.StopGame && !UIManager.Instance.NeedStopTime())
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }

        public void OnClickClose()
        {
            SoundManager.PlaySFX("ui_close");
            UIGeneralManager.Instance.ShowPanel(this.GetPanelType(), false);
        }

        public void OnClickGameCenter()
        {
            SoundManager.PlaySFX("ui_general_click");
            // Without a leaderboard service, the click only plays the sound.
            if (SocialManager.Instance.leaderboard != null)
                SocialManager.Instance.leaderboard.ShowLeaderboardUI();
        }

        public void OnClickFBConnect()
        {
            // The branch is chosen from the stored GameSettings flag, not from facebook.IsLogin
            // directly. Labels are rewritten right after the call; if the login state changes
            // later, Update corrects them on the next frame.
            if(!GameSettings.Instance.IsFacebookConnected)
                SocialManager.Instance.facebook.Login();
            else
                SocialManager.Instance.facebook.Logout();

            txt_fb.text = GameSettings.Instance.IsFacebookConnected ? LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect") : LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect");
            txt_fb_ingame.text = GameSettings.Instance.IsFacebookConnected ? LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Disconnect") : LocalizationManager.Instance.GetText("LOC_Facebook_Btn_Connect");
        }

        public void OnClickBGM()
        {
            SoundManager.PlaySFX("ui_general_click");
            // MuteMusic switches the music state, and the label is read back from mutedMusic
            // afterwards rather than assumed; the change is then saved straight away.
            SoundManager.MuteMusic();
            txt_bgm.text = SoundManager.Instance.mutedMusic ? LocalizationManager.Instance.GetText("LOC_Switch_Button_General_Off") : LocalizationManager.Instance.GetText("LOC_Switch_Button_General_On");
            SaveLoadManager.Instance.Save(true);
        }

        public void OnClickSFX()
        {
            SoundManager.PlaySFX("ui_general_click");

            // Same pattern as OnClickBGM: toggle, read mutedSFX back into the label, save.
            SoundManager.MuteSFX();
            txt_sfx.text = SoundManager.Instance.mutedSFX ? LocalizationManager.Instance.GetText("LOC_Switch_Button_General_Off") : LocalizationManager.Instance.GetText("LOC_Switch_Button_General_On");
            SaveLoadManager.Instance.Save(true);
        }

        public void OnClickQualitySetting()
        {
            SoundManager.PlaySFX("ui_general_click");
            // Quality is flipped, applied through RefreshShaderLOD and saved straight away, like
            // the sound toggles.
            GlobalSettings.Instance.IsUseHighQuality = !GlobalSettings.Instance.IsUseHighQuality;
            txt_quality.text = GlobalSettings.Instance.IsUseHighQuality ? LocalizationManager.Instance.GetText("LOC_Setting_GraphicHigh") : LocalizationManager.Instance.GetText("LOC_Setting_GraphicLow");
            ApplicationMgr.Instance.RefreshShaderLOD();
            SaveLoadManager.Instance.Save(true);
        }

        public void OnClickSaveAndQuiteGame()
        {
            // These two guards turn a repeated click, or a click after the game has already ended,
            // into a no-op. IsProcessing is set before any work and cleared only after QuitGame
            // returns.
            if (UIManager.Instance.IsProcessing) return;

            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END)
                return;
            UIManager.Instance.IsProcessing = true;

            // GAME_END is set before saving and quitting, which is also the state the guard above
            // checks for.
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
            SoundManager.PlaySFX("ui_general_click");
            
            if(UIGeneralManager.Instance.needShowSenario) UIGeneralManager.Instance.needShowSenario = false;
            SaveLoadManager.Instance.Save();
            UIManager.Instance.ShowPanel(this.GetPanelType(), false);
            // The settings, HUD, source billboard and overview panels are all hidden before
            // QuitGame runs.
            UIManager.Instance.ShowPanel(UIPanelType.InGame_HUD, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_SourceBillboard, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Overview, false);
            GameManager.instance.QuitGame();
            UIManager.Instance.IsProcessing = false;
        }

        public void OnClickBtnLanguage()
        {
            SoundManager.PlaySFX("ui_general_click");
            // Keeps the horizontal position and puts the list back at y = -57.6 every time it
            // opens, so it does not reopen where it was last scrolled.
            Vector2 v = new Vector2(scrollTran.anchoredPosition.x, -57.6f);
            scrollTran.anchoredPosition = v;
            panel_language.gameObject.SetActive(true);
        }
        /// <summary>
        /// Closes the whole settings panel, not only the language list; OnClickBack is the handler
        /// that hides just the list.
        /// </summary>
        public void OnClickCloseLanguage()
        {
            OnClickClose();
        }
        public void OnClickBack()
        {
            SoundManager.PlaySFX("ui_close");
            panel_language.gameObject.SetActive(false);
        }
        /// <summary>
        /// index is the ELanguage value as an int. If the current language is FRENCH and index
        /// equals (int)FRENCH, the panel simply closes with no prompt; any other index opens an
        /// OK/Cancel box whose callback does the switching.
        /// </summary>
        public void OnClickLanguages(int index)
        {
            SoundManager.PlaySFX("ui_general_click");
            if ((int)LocalizationManager.Instance.LocalizationLanguage == index)
            {
                UIGeneralManager.Instance.ShowPanel(this.GetPanelType(), false);
                return;
            }

            MessageBoxEvent m = UIGeneralManager.MessageBox(LocalizationManager.Instance.GetText("LOC_Setting_ChangeLanguage"), LocalizationManager.Instance.GetText("LOC_Setting_WarningReset"), EMBButton.OK_CANCEL);
            // The delegate captures index, so the value from this click is used when the box is
            // answered.
            m.onButtonClick = delegate(Panel_PopUpMessageBox mb, EMBButton btn)
            {
                if (btn == EMBButton.OK)
                {
                    LocalizationManager.ELanguage language = (LocalizationManager.ELanguage)index;
                    // The switch is logged as a LoadingScene event, carrying the language name,
                    // before the new language is applied.
                    DataTrackBase.Instance.SetEventLog(DataTrack.EDataTrackType.LoadingScene, new System.Collections.Generic.Dictionary<string, object>{
                            {"SwitchLanguage",language.ToString()}
                        });
                    SoundManager.PlaySFX("ui_general_click");
                    LocalizationManager.Instance.OnUpdateLanguageSetting(language);
                    // Inside a scenario, the game is saved and quit with PM_GameStateFlag set to 3
                    // and state GAME_END. Outside a scenario, ExitScenario is called instead.
                    if (ScenarioManager.Instance.IsInScenario)
                    {
                        SaveLoadManager.Instance.Save();
                        WorldManager.Instance.PM_GameStateFlag = 3;
                        TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                        if(UIGeneralManager.Instance.needShowSenario) UIGeneralManager.Instance.needShowSenario = false;
                        GameManager.instance.QuitGame();
                    }
                    else
                    {
                        ScenarioManager.Instance.ExitScenario();
                    }
                }
                else if (btn == EMBButton.CANCEL)
                {
                    // Cancel closes the whole settings panel rather than returning to the language
                    // list.
                    OnClickClose();
                }
            };
        }

        public void OnClickUserManual()
        {
            SoundManager.PlaySFX("ui_general_click");
            UIGeneralManager.Instance.ShowPanel(UIPanelType.User_Manual, true);
        }

        public void OnClickForceWin()
        {
            SoundManager.PlaySFX("ui_general_click");
            // Only raises the flag on WinLoseManager; nothing else in this panel changes.
            WinLoseManager.Instance.IsDebugForceWin = true;
        }

        public void OnClickForceLose()
        {
            SoundManager.PlaySFX("ui_general_click");
            WinLoseManager.Instance.IsDebugForceLose = true;
        }

        public void GetCurrency()
        {
            SoundManager.PlaySFX("ui_general_click");
        }

        public void OnClickContactUs()
        {
            // The string opened is the plain concatenation of mailTo and url, handed to the
            // platform's default handler.
            Application.OpenURL(mailTo + url);
        }

        public void SkipTutorial()
        {
            SoundManager.PlaySFX("ui_general_click");
            // Only OK does anything beyond playing a sound.
            MessageBoxEvent m = UIGeneralManager.MessageBox(EMBType.WARNING, LocalizationManager.Instance.GetText("LOC_UI_Tutorial_Skip_Warning"), EMBButton.DEFAULT);
            m.onButtonClick = delegate(Panel_PopUpMessageBox mb, EMBButton btn)
            {
                if (btn == EMBButton.OK)
                {
                    // Same re-entry and GAME_END guards as OnClickSaveAndQuiteGame, checked when
                    // OK is pressed rather than when the box opens.
                    if (UIManager.Instance.IsProcessing) return;

                    if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END)
                        return;
                    UIManager.Instance.IsProcessing = true;

                    TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_END);
                    SoundManager.PlaySFX("ui_general_click");
                    // The save is deleted rather than written, then EndGame runs before QuitGame.
                    SaveLoadManager.Instance.Delete(false);
                    GameManager.instance.EndGame();
                    GameManager.instance.QuitGame();
                    UIManager.Instance.IsProcessing = false;
                }
                else
                {
                    SoundManager.PlaySFX("ui_click_cancel");
                }
            };
        }
    }
}
