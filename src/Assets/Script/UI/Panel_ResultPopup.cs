/*
 * Runs the end-of-game result popup. When shown, it silences audio, hides the popup body and makes
 * its background transparent, and fills three statistic boxes. It then starts a win or a lose
 * coroutine that plays world effects before revealing the popup. originalBgColor is captured when
 * the panel is shown and restored by whichever sequence runs. WorldManager.IsSequenceStart stays
 * true from show until that sequence finishes. Closing the popup either ends the tutorial through
 * a hint dialog or tears down the scenario directly; both paths delete the save and end and quit
 * the game, unless a rating prompt is shown first.
 */
using Assets.ServiceSocial;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using DataTrack;
using Assets.Script.Plugin.Audio;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Cameras;
using Assets.Script.SaveLoad;
using Assets.Script.Data;

namespace Assets.Script.UI
{
    public class Panel_ResultPopup : UIPanelBase
    {
        /// <summary>
        /// Receives WinLoseManager's description on a win; it is optional, so a null reference just
        /// skips the text.
        /// </summary>
        public Text winDescriptionText;
        public Text loseDescriptionText;
        /// <summary>
        /// Title and content lists for the win and lose layouts, indexed by box id 0 to 2; each
        /// must hold at least three Text entries, since OnShowPanel fills indices 0, 1 and 2.
        /// </summary>
        public List<Text> win_title_box_list;
        public List<Text> lose_title_box_list;
        public List<Text> win_content_box_list;
        public List<Text> lose_content_box_list;
        public Button ButtonGameCenter;
        public Image BG;
        /// <summary>
        /// The popup body. It stays inactive while the win or lose sequence plays and is activated
        /// at the end of that sequence.
        /// </summary>
        public GameObject panel;
        public GameObject winLayout;
        public GameObject loseLayout;

        /// <summary>
        /// BG's colour as it was when the panel was shown. BG is made fully transparent meanwhile,
        /// so OnShowPanel must run before either sequence restores this value.
        /// </summary>
        private Color originalBgColor;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_ResultPopup;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.EndGame;
        }

        void Awake()
        { }

        /// <summary>
        /// Entry point when the UI manager shows this panel. Everything here runs in one frame; the
        /// visual reveal happens later in LosingSequence or WinningSequence.
        /// </summary>
        public override void OnShowPanel()
        {
            SoundManager.StopSFX();
            SoundManager.StopMusic();
            InternalSoundManager.Instance.CleanAmb();

            panel.SetActive(false);
            originalBgColor = BG.color;
            // Alpha zero hides the backdrop so the world animation in the sequence stays visible
            // until the panel is revealed.
            BG.color = new Color(0f, 0f, 0f, 0f);

            // Boxes 0 and 1 hold scenario-specific statistics and box 2 holds elapsed game time;
            // only the layout matching the result gets text, and the returned string list is
            // ignored.
            for (int i = 0; i < 3; ++i)
            {
                _SetTileContentText(i, WinLoseManager.Instance.IsWin);
            }

            // This class never sets the button back to interactable.
            ButtonGameCenter.interactable = false;

            if (!WinLoseManager.Instance.IsWin)
            {
                // StartCoroutine runs the sequence synchronously up to its first yield, so its
                // panel hiding, camera release and HUD fade all happen before the layout toggles
                // below.
                StartCoroutine(LosingSequence());

                loseLayout.SetActive(true);
                winLayout.SetActive(false);

                if (loseDescriptionText != null)
                {
                    loseDescriptionText.text = WinLoseManager.Instance.GetWinLoseDescription();
                }

                // Tutorial tracking is sent only when a tutorial layout count is set; a loss logs
                // step id 240, and the win branch logs 239.
                if (WorldManager.Instance.maxTutorialLayout > 0)
                {
                    Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
                    dic.Add(DataTrack.EDataTrackType.Tutorial_Step_ID, 240);
                    dic.Add(DataTrack.EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
                    DataTrack.DataTrackBase.Instance.SetEventLog(DataTrack.EDataTrackType.tutorial, dic);
                }
            }
            else
            {
                StartCoroutine(WinningSequence());

                loseLayout.SetActive(false);
                winLayout.SetActive(true);

                if (winDescriptionText != null)
                {
                    winDescriptionText.text = WinLoseManager.Instance.GetWinLoseDescription();
                }

                if (WorldManager.Instance.maxTutorialLayout > 0)
                {
                    Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
                    dic.Add(DataTrack.EDataTrackType.Tutorial_Step_ID, 239);
                    dic.Add(DataTrack.EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
                    DataTrack.DataTrackBase.Instance.SetEventLog(DataTrack.EDataTrackType.tutorial, dic);
                }
            }

            // GetTimeType returns EndGame in this class, so this switch sets GAME_END.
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
            // These two panels are hidden again after the sequence's own first step, and the
            // billboard icons are hidden on top of that.
            UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false);
            // The as-cast yields null if the registered panel is not a Panel_SourceBillboard, and
            // the next call would then throw, so that panel must exist with this type.
            Panel_SourceBillboard panel_SourceBillboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            panel_SourceBillboard.HideIconsForGameEnd();
            DarkForcePointVFXManager.Instance.rectTransform.gameObject.SetActive(false);
            DisasterManager.Instance.disasterPointVFXManager.rectTransform.gameObject.SetActive(false);

            // Each region gets its end-of-game update, and any CO2 effect on its source nodes is
            // switched off. Nodes without a CO2VFX are skipped.
            foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
            {
                region.UpdateWhenGameEnd();

                foreach (SourceNode node in region.sourceNodeDictionary.Values)
                {
                    if (node.CO2EffectBehaviour.CO2VFX != null)
                    {
                        node.CO2EffectBehaviour.CO2VFX.gameObject.SetActive(false);
                    }
                }
            }

            Panel_NewsSmall newsSmall = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;

            // maxLastTime is zeroed only while the small news panel is active; an inactive or
            // missing panel is left alone.
            if (newsSmall != null && newsSmall.gameObject.activeSelf)
            {
                newsSmall.maxLastTime = 0;
            }

            // IsSequenceStart stays true until the running sequence clears it. The tutorial
            // disaster-button flag is set here and not cleared in this class.
            WorldManager.Instance.IsSequenceStart = true;
            WorldManager.Instance.FobitDisasterButtonForTutorial = true;

        }

        /// <summary>
        /// Lose animation. It releases the camera, fades the HUD, drains pollution from every
        /// source node, steps the atmosphere halo down, and then reveals the popup and plays the
        /// lose sound.
        /// </summary>
        IEnumerator LosingSequence()
        {
            UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false);
            Panel_NewsSmall newsSmall = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;

            if (newsSmall != null && newsSmall.gameObject.activeSelf)
            {
                newsSmall.maxLastTime = 0;
            }

            CameraControl.Instance.ReleaseCamera();

            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;

            hud.PlayFadeOut();
            // The HUD fade gets half a second, and then the loop waits frame by frame until the
            // camera reports no operation in progress.
            yield return new WaitForSeconds(0.5f);

            while (CameraControl.Instance.IsInCameraOperation)
            {
                yield return null;
            }

            bool bShowLosingCCSbar = true;

            // In scenario 5 the manager is cast to WinLoseManager_Scenario5. The bar is hidden
            // only when the loss came from a destroyed city, so every other loss shows it.
            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO5)
            {
                WinLoseManager_Scenario5 inst = (WinLoseManager.Instance as WinLoseManager_Scenario5);
                if (inst.LoseBecauseDestroyCity)
                {
                    bShowLosingCCSbar = false;
                }
            }

            if (bShowLosingCCSbar)
            {
                hud.LosingCCSbar.SetActive(true);
                hud.LosingCCSbar.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                // The bar starts at one tenth scale and grows to full size over 0.25 seconds.
                iTween.ScaleTo(hud.LosingCCSbar, new Vector3(1f, 1f, 1f), 0.25f);
            }

            // Flattens every region's source nodes into one list so the drain loop can walk them
            // each frame.
            List<SourceNode> citys = new List<SourceNode>();
            foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
            {
                foreach (SourceNode city in region.sourceNodeDictionary.Values)
                {
                    citys.Add(city);
                }
            }

            // Starting total; if every node is already at zero, the drain loop is skipped
            // entirely.
            float WorldTotalPollute = 0f;
            for (int i = 0; i < citys.Count; ++i)
            {
                WorldTotalPollute += citys[i].PollutionPoints;
            }

            // One pass per frame. The loop ends only once every node is at zero, which needs a
            // positive MaxPollutionPoints on each node that still has pollution.
            while (WorldTotalPollute > 0)
            {
                WorldTotalPollute = 0f;

                for (int i = 0; i < citys.Count; ++i)
                {
                    // Each node loses half of its own maximum per second, so a full node empties
                    // in about two seconds whatever its size. For example, with max 100 and
                    // deltaTime 0.02, it loses 1 point per frame, and 100 points take 100 frames.
                    float reduceCount = 0.5f * citys[i].MaxPollutionPoints * Time.deltaTime;
                    if (citys[i].PollutionPoints > 0)
                    {
                        citys[i].PollutionPoints -= reduceCount;
                        citys[i].UpdateFogState();
                    }

                    // Clamps the overshoot from the last step. For example, 0.3 left minus 1 gives
                    // -0.7, which is reset to 0 so the total can reach exactly zero.
                    if (citys[i].PollutionPoints < 0f)
                    {
                        citys[i].PollutionPoints = 0f;
                        citys[i].UpdateFogState();
                    }

                    // The total is rebuilt from the updated values, so the loop condition reflects
                    // this frame's drain.
                    WorldTotalPollute += citys[i].PollutionPoints;
                }
                yield return null;
            }

            // The extra two seconds apply only when the bar was shown.
            if (bShowLosingCCSbar)
            {
                yield return new WaitForSeconds(2f);
            }

            // The halo steps down one phase every 1.5 seconds: Phase3 goes to Phase2 and then
            // Phase1 (3 seconds), Phase2 goes straight to Phase1, and any other phase gets no
            // change.
            if (WorldManager.Instance.CurrentTemperaturePhase == TemperaturePhase.Phase3)
            {
                WorldManager.Instance.FakeChangeAtmosphereHalo(TemperaturePhase.Phase2);
                yield return new WaitForSeconds(1.5f);

                WorldManager.Instance.FakeChangeAtmosphereHalo(TemperaturePhase.Phase1);
                yield return new WaitForSeconds(1.5f);
            }
            else if (WorldManager.Instance.CurrentTemperaturePhase == TemperaturePhase.Phase2)
            {
                WorldManager.Instance.FakeChangeAtmosphereHalo(TemperaturePhase.Phase1);
                yield return new WaitForSeconds(1.5f);
            }

            // Wait for latest Text end
            yield return new WaitForSeconds(2f);

            // The bar is deactivated even when it was never shown, which has no effect in that
            // case.
            hud.LosingCCSbar.SetActive(false);

            // Restores the colour captured in OnShowPanel and reveals the popup body.
            BG.color = originalBgColor;
            panel.SetActive(true);

            WorldManager.Instance.IsSequenceStart = false;
            if (WorldManager.Instance.maxTutorialLayout > 0)
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialObject, false);
            }

            // One frame passes after the reveal before the lose sound plays.
            yield return null;

            SoundManager.PlaySFX("hud_lose");
        }

        /// <summary>
        /// Win animation. It releases the camera, fades the HUD, raises the halo and flashes it
        /// three times, and then reveals the popup and plays the win sound.
        /// </summary>
        IEnumerator WinningSequence()
        {
            UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false);
            Panel_NewsSmall newsSmall = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;

            if (newsSmall != null && newsSmall.gameObject.activeSelf)
            {
                newsSmall.maxLastTime = 0;
            }

            CameraControl.Instance.ReleaseCamera();

            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            hud.PlayFadeOut();

            if (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO5)
            {
                hud.CoinWinBar.SetActive(true);
                WinLoseManager_Scenario5 winlosMgr = (WinLoseManager.Instance as WinLoseManager_Scenario5);
                // The same value fills both sides of the fraction, so 50 win points display as
                // "50/50".
                hud.CoinWinText.text = string.Format("{0}/{0}", winlosMgr.WinDarkForcePoints);
            }

            yield return new WaitForSeconds(0.5f);

            while (CameraControl.Instance.IsInCameraOperation)
            {
                yield return null;
            }

            // SHOW HALO
            if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO5 &&
                WorldManager.Instance.CurrentTemperaturePhase != TemperaturePhase.Phase3)
            {
                WorldManager.Instance.FakeChangeAtmosphereHalo(TemperaturePhase.Phase3);
                yield return new WaitForSeconds(1.5f);
            }

            //暗影組織十關應該不需要晃動地球兩次
            if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO5)
            {
                // Scenario 5 skips the three flashes but still spends the waits, so the delay
                // before the reveal is 1.2 + 1.2 + 2 = 4.4 seconds either way.
                WorldManager.Instance.AtmosphereHaloFlashing();
            }
            yield return new WaitForSeconds(1.2f);

            if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO5)
            {
                WorldManager.Instance.AtmosphereHaloFlashing();
            }
            yield return new WaitForSeconds(1.2f);

            if (ScenarioManager.Instance.CurrentScenarioType != EScenarioType.SCENARIO5)
            {
                WorldManager.Instance.AtmosphereHaloFlashing();
            }
            yield return new WaitForSeconds(2f);

            BG.color = originalBgColor;
            panel.SetActive(true);

            if (WorldManager.Instance.maxTutorialLayout > 0)
            {
                UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialObject, false);
            }

            // Unlike the lose path, IsSequenceStart is cleared after the tutorial object panel is
            // hidden.
            WorldManager.Instance.IsSequenceStart = false;
            yield return null;

            SoundManager.PlaySFX("hud_win");
        }

        /// <summary>
        /// Game time resumes only for the StopGame time type; with EndGame from this class, hiding
        /// the panel leaves the state at GAME_END.
        /// </summary>
        public override void OnHidePanel()
        {
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }

        /// <summary>
        /// Each social button checks its service for null and does nothing if that service is not
        /// available.
        /// </summary>
        public void OnClickAchievement()
        {
            if (SocialManager.Instance.achievement != null)
            {
                SocialManager.Instance.achievement.ShowAchievementsUI();
            }
        }

        public void OnClickLeaderboard()
        {
            if (SocialManager.Instance.leaderboard != null)
            {
                SocialManager.Instance.leaderboard.ShowLeaderboardUI();
            }
        }

        public void OnClickShare()
        {
            if (SocialManager.Instance.facebook != null)
            {
                SocialManager.Instance.facebook.Share();
            }
        }

        /// <summary>
        /// The coroutine runs up to its first yield (the hint dialog) before tutorial step 241 is
        /// logged.
        /// </summary>
        public void EndTutorial()
        {
            StartCoroutine(OnTutorialEnd());

            if (WorldManager.Instance.maxTutorialLayout > 0)
            {
                Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
                dic.Add(DataTrack.EDataTrackType.Tutorial_Step_ID, 241);
                dic.Add(DataTrack.EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
                DataTrack.DataTrackBase.Instance.SetEventLog(DataTrack.EDataTrackType.tutorial, dic);
            }
        }

        /// <summary>
        /// A tutorial layout sends the close button through EndTutorial; otherwise the scenario is
        /// torn down here.
        /// </summary>
        public void OnClickClose()
        {
            if(WorldManager.Instance.maxTutorialLayout > 0)
            {
                //Tutorail
                if(ScenarioManager.Instance.CurrentScenarioType ==  EScenarioType.TUTORIAL && !ScenarioManager.Instance.lastRatingResult)
                {
                    // TimeSpan.Days counts whole days, so 8 days since the last rating shows the
                    // prompt, while 6 days and 23 hours does not. Returning leaves this popup
                    // open, and EndTutorial is not started.
                    if(System.DateTime.Now.Subtract(ScenarioManager.Instance.lastRatingTime).Days >= 7)
                    {
                        UIManager.Instance.ShowPanel(UIPanelType.InGame_Rating, true);
                        return;
                    }
                }

                EndTutorial();
            }
            else
            {
                //Scenario1 - 5
                //No need to click confirm button
                if(!UIGeneralManager.Instance.needShowSenario)
                {
                    UIGeneralManager.Instance.needShowSenario = true;
                }

                SoundManager.PlaySFX("ui_general_click");
                UIManager.Instance.ShowPanel(UIPanelType.InGame_HUD, false);
                UIManager.Instance.ShowPanel(UIPanelType.InGame_SourceBillboard, false);
                UIManager.Instance.ShowPanel(UIPanelType.InGame_Overview, false);
                // The save is deleted and the game ended before the rating check, so those steps
                // run even when the rating prompt returns early.
                Singleton<SaveLoadManager>.Instance.Delete(false);
                GameManager.instance.EndGame();

                // Here the check applies only when the scenario type is TUTORIAL but no tutorial
                // layout is set. Returning skips hiding this popup and QuitGame.
                if(ScenarioManager.Instance.CurrentScenarioType == EScenarioType.TUTORIAL
                    && !ScenarioManager.Instance.lastRatingResult)
                {
                    if(System.DateTime.Now.Subtract(ScenarioManager.Instance.lastRatingTime).Days >= 7)
                    {
                        UIManager.Instance.ShowPanel(UIPanelType.InGame_Rating, true);
                        return;
                    }
                }

                UIManager.Instance.ShowPanel(this.GetPanelType(), false);
                GameManager.instance.QuitGame();
            }
        }

        /// <summary>
        /// Tutorial close. It hides the popup, shows a localized win or lose hint, and waits until
        /// the hint panel is deactivated before the same teardown that OnClickClose does for
        /// scenarios.
        /// </summary>
        IEnumerator OnTutorialEnd()
        {
            SoundManager.PlaySFX("hud_ingame_dialog");
            BG.gameObject.SetActive(false);
            panel.SetActive(false);

            string content = string.Empty;
            if(WinLoseManager.Instance.IsWin)
            {
                content = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_069");
            }
            else
            {
                content = LocalizationManager.Instance.GetText("LOC_Hint_Content_Sequence_070");
            }
            // ShowPanel's result is cast to Panel_NewsHint and used without a null check, so the
            // NewsHint panel must exist with that type.
            Panel_NewsHint panelNewHint = (UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsHint, true) as Panel_NewsHint);
            panelNewHint.SetLayout("", content, 0, 0);
            // Polls once per frame; the teardown below starts only after the hint panel goes
            // inactive.
            while(panelNewHint.gameObject.activeSelf)
            {
                yield return null;
            }

            //No need to click confirm button
            if(!UIGeneralManager.Instance.needShowSenario)
            {
                UIGeneralManager.Instance.needShowSenario = true;
            }

            SoundManager.PlaySFX("ui_general_click");
            UIManager.Instance.ShowPanel(this.GetPanelType(), false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_HUD, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_SourceBillboard, false);
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Overview, false);
            Singleton<SaveLoadManager>.Instance.Delete(false);

            // Unlike the scenario path in OnClickClose, no rating check happens here, so EndGame
            // is always followed by QuitGame.
            GameManager.instance.EndGame();
            GameManager.instance.QuitGame();
        }

        /// <summary>
        /// Builds a title and a content string for one box and writes them into the win or lose
        /// list at index boxId. Both strings start empty, so a scenario type with no case here
        /// leaves the box blank.
        /// </summary>
        private List<string> _SetTileContentText(int boxId, bool isWin)
        {
            List<string> str = new List<string>();

            for(int i = 0; i < 2; ++i)
            {
                str.Add(string.Empty);
            }

            // Box 2 shows elapsed game time as whole years plus leftover months, borrowing a year
            // when the current month is earlier than the start month.
            if(boxId == 2)
            {
                float BeginTime_Mon = TimeManager.Instance.GameBeginTime.Month;
                float CurrentTime_Mon = TimeManager.Instance.GameTime.Month;

                float BeginTime_Year = TimeManager.Instance.GameBeginTime.Year;
                float CurrentTime_Year = TimeManager.Instance.GameTime.Year;

                float Year = 0;
                float Month = 0;
                if (CurrentTime_Mon >= BeginTime_Mon)
                {
                    Month = CurrentTime_Mon - BeginTime_Mon;
                    Year = CurrentTime_Year - BeginTime_Year;
                }
                else
                {
                    // Example: starting in month 3 of year 10 and ending in month 1 of year 13
                    // gives 1 - 3 + 12 = 10 months and 13 - 10 - 1 = 2 years.
                    Month = CurrentTime_Mon - BeginTime_Mon + 12;
                    Year = CurrentTime_Year - BeginTime_Year - 1;
                }

                // Years are capped at 999 for display; months need no cap because they stay
                // between 0 and 11.
                if(Year > 999)
                {
                    Year = 999;
                }

                str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_DayCount");
                str[1] = LocalizationManager.Instance.GetText("LOC_ResultPage_Year") + " " + Year;

                // A month difference of zero leaves out the month line, so only the year is shown.
                if(Month > 0)
                {
                    str[1] += "\n" + LocalizationManager.Instance.GetText("LOC_ResultPage_Month") + " " +Month;
                }
            }
            else
            {
                switch(ScenarioManager.Instance.CurrentScenarioType)
                {
                    case EScenarioType.TUTORIAL:
                        { 
                            if(boxId == 0)
                            { //Cure count
                                if (isWin)
                                {
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_KillCount");

                                    // Percentage of the research maximum reached, floored: 37 of
                                    // 50 gives 0.74, which shows as "74%".
                                    float reasearchPoint = WorldManager.Instance.BioCCSResearchPoints / WorldManager.Instance.MaxBioCCSResearchPoints;

                                    str[1] = Mathf.FloorToInt(reasearchPoint * 100f).ToString() + "%";
                                }
                                else
                                {//CityRemain
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                    str[1] = WorldManager.Instance.GetAliveCityCount().ToString();
                                }
                            }
                            else if(boxId == 1)
                            {//Temperature raise count
                                str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_TemperatureRaise");
                                // Rise above the table's initial temperature, with two decimals: a
                                // rise of 1.234 shows as "1.23°C".
                                float rate = WorldManager.Instance.WorldTemperature - WorldManager.Instance.GlobalTable.InitialTempature;
                                str[1] = rate.ToString("F2") + "°C";
                            }
                        }break;
                    case EScenarioType.SCENARIO1:
                        {
                            if (boxId == 0)
                            { //Cure count
                                if (isWin)
                                {
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_KillCount");

                                    float reasearchPoint = WorldManager.Instance.BioCCSResearchPoints / WorldManager.Instance.MaxBioCCSResearchPoints;

                                    str[1] = Mathf.FloorToInt(reasearchPoint * 100f).ToString() + "%";
                                }
                                else
                                {//CityRemain
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                    str[1] = WorldManager.Instance.GetAliveCityCount().ToString();
                                }
                            }
                            else if (boxId == 1)
                            {//Temperature raise count
                                str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_TemperatureRaise");
                                float rate = WorldManager.Instance.WorldTemperature - WorldManager.Instance.GlobalTable.InitialTempature;
                                str[1] = rate.ToString("F2") + "°C";
                            }
                        }
                        break;
                    case EScenarioType.SCENARIO2:
                        {
                            if (boxId == 0)
                            { //Cure count
                                if (isWin)
                                {
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_KillCount");
                                    float reasearchPoint = WorldManager.Instance.BioCCSResearchPoints / WorldManager.Instance.MaxBioCCSResearchPoints;
                                    str[1] = Mathf.FloorToInt(reasearchPoint * 100f).ToString() + "%";
                                }
                                else
                                {//CityRemain
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                    str[1] = WorldManager.Instance.GetAliveCityCount().ToString();
                                }
                            }
                            else if (boxId == 1)
                            {//Disaster count
                                str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_DisasterCount");
                                // Scenario 2 replaces the temperature box with the count of
                                // disasters the user created.
                                str[1] = DisasterManager.Instance.userCreatedDisaterCount.ToString();
                            }
                        }
                        break;
                    case EScenarioType.SCENARIO3:
                        {
                            if (boxId == 0)
                            { //Cure count
                                if (isWin)
                                {
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_KillCount");

                                    float reasearchPoint = WorldManager.Instance.BioCCSResearchPoints / WorldManager.Instance.MaxBioCCSResearchPoints;

                                    str[1] = Mathf.FloorToInt(reasearchPoint * 100f).ToString() + "%";
                                }
                                else
                                {//CityRemain
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                    str[1] = WorldManager.Instance.GetAliveCityCount().ToString();
                                }
                            }
                            else if (boxId == 1)
                            {//Counter EA count
                                str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CounterGACount");
                                // Shown as failed over total earth actions, for example "3/7".
                                str[1] = WorldManager.Instance.EarthActionFailTimes + "/" + WorldManager.Instance.EarthActionTotalTimes;
                            }
                        }
                        break;
                    case EScenarioType.SCENARIO4:
                        {
                            if (boxId == 0)
                            { //Cure count
                                if (isWin)
                                {
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_KillCount");

                                    float reasearchPoint = WorldManager.Instance.BioCCSResearchPoints / WorldManager.Instance.MaxBioCCSResearchPoints;

                                    str[1] = Mathf.FloorToInt(reasearchPoint * 100f).ToString() + "%";
                                }
                                else
                                {//CityRemain
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                    str[1] = WorldManager.Instance.GetAliveCityCount().ToString();
                                }
                            }
                            else if (boxId == 1)
                            {//Bribe count
                                str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_BribeCount");
                                // The cast assumes WorldManager is a WorldManager_Scenario4
                                // whenever scenario 4 is running.
                                str[1] = (WorldManager.Instance as WorldManager_Scenario4).BribeTimes.ToString();
                            }
                        }
                        break;
                    case EScenarioType.SCENARIO5:
                        {
                            // Scenario 5 reverses the usual pattern: a win shows the cities
                            // remaining, and a loss shows the current dark-force points.
                            if (boxId == 0)
                            { //CityRemain
                                if (isWin)
                                {
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CityRemain");
                                    str[1] = WorldManager.Instance.GetAliveCityCount().ToString();
                                }
                                else
                                {
                                    str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CoinCurrent");
                                    str[1] = DarkForceManager.Instance.DarkForcePoints.ToString();
                                }
                            }
                            else if (boxId == 1)
                            {
                                str[0] = LocalizationManager.Instance.GetText("LOC_ResultPage_CoinCount");
                                // Box 1 shows the total dark-force points whether the game was won
                                // or lost.
                                str[1] = DarkForceManager.Instance.TotalDarkForcePoints.ToString();
                            }
                        }
                        break;
                }
            }

            // The isWin argument, not WinLoseManager, picks the target lists, so the caller's flag
            // must match the layout being shown.
            if (isWin)
            {
                win_title_box_list[boxId].text = str[0];
                win_content_box_list[boxId].text = str[1];
            }
            else
            {
                lose_title_box_list[boxId].text = str[0];
                lose_content_box_list[boxId].text = str[1];
            }

            return str;
        }

        public void OnClickStatistics()
        {
            SoundManager.PlaySFX("ui_general_click");
            UIManager.Instance.ShowPanel(UIPanelType.InGame_Info, true);
        }

        /// <summary>
        /// Does the same as OnClickLeaderboard: it opens the leaderboard UI when that service is
        /// available.
        /// </summary>
        public void OnClickGameCenter()
        {
            if (SocialManager.Instance.leaderboard != null)
            {
                SocialManager.Instance.leaderboard.ShowLeaderboardUI();
            }
        }
    }
}
