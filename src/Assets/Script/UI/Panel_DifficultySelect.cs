/*
 * Runs the difficulty pop-up for the current scenario. On show it fills each difficulty's
 * description and marks each button as passed, enterable or locked. The click handlers then start
 * the game at the chosen difficulty, or show a warning when the button is locked. A button's grey
 * color is the lock state: OnShowPanel writes it and the click handlers read it back. A two-second
 * click lock, set by each accepted click and cleared in Update, stops repeated clicks from
 * starting the game or navigating twice. Starting the game logs a tracking event, saves, fades out
 * the start menu and destroys this panel when the fade ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Manager.General;
using Assets.Script.SaveLoad;
using Assets.Script.Localization;
using DataTrack;

namespace Assets.Script.UI
{
    public class Panel_DifficultySelect : UIPanelBase
    {
        public Text casualDescription;
        public Text normalDescription;
        public Text hardDescription;
        public List<Button> DifficultyButtonList;
        /// <summary>
        /// Setting the lock to true restarts its timer, and Update clears the lock once more than
        /// waitTime seconds have passed.
        /// </summary>
        private bool _isForbitClick = false;
        public bool isForbitClick
        {
            get
            {
                return _isForbitClick;
            }
            set
            {
                _isForbitClick = value;
                if (_isForbitClick)
                {
                    waitTimeToEnableClick = 0f;
                }
            }
        }

        /// <summary>
        /// This is how many seconds the click lock holds: after a click at t=0, clicks work again
        /// from the first frame where the summed deltaTime exceeds 2.
        /// </summary>
        private float waitTime = 2f;
        private float waitTimeToEnableClick;

        private void Update()
        {
            if (isForbitClick)
            {
                waitTimeToEnableClick += Time.deltaTime;
                if (waitTimeToEnableClick > waitTime)
                {
                    isForbitClick = false;
                }
            }
        }

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.PopUp_Difficulty;
        }

        /// <summary>
        /// Keep matches none of the cases in OnShowPanel or OnHidePanel, so this panel leaves the
        /// game state unchanged.
        /// </summary>
        public override UITimeType GetTimeType()
        {
            return UITimeType.Keep;
        }

        public override void OnShowPanel()
        {
            // Clears any lock left from an earlier showing, so the buttons respond at once.
            isForbitClick = false;
            // Each key ends with "_0" followed by the scenario enum value plus one; for example,
            // an enum value of 2 gives the suffix _03.
            casualDescription.text = LocalizationManager.Instance.GetText("LOC_UI_Difficulty_Easy_Description_0" + ((int)ScenarioManager.Instance.CurrentScenarioType + 1));
            normalDescription.text = LocalizationManager.Instance.GetText("LOC_UI_Difficulty_Normal_Description_0" + ((int)ScenarioManager.Instance.CurrentScenarioType + 1));
            hardDescription.text = LocalizationManager.Instance.GetText("LOC_UI_Difficulty_Hard_Description_0" + ((int)ScenarioManager.Instance.CurrentScenarioType + 1));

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

                default:
                    break;
            }

            // The button index is the difficulty's enum value minus one, which matches the click
            // handlers, which read indexes 0, 1 and 2 for easy, normal and hard.
            for (GameDifficulty difficulty = GameDifficulty.EASY; difficulty <= GameDifficulty.HARD; difficulty++)
            {
                int buttonIndex = (int)difficulty - 1;
                Button difficultyButton = DifficultyButtonList[buttonIndex];
                // A null pass list is treated as meaning no difficulty has been passed.
                List<GameDifficulty> passDifficultyList = ScenarioManager.Instance.GetPassDifficulty(ScenarioManager.Instance.CurrentScenarioType);
                Transform lockTrans = difficultyButton.transform.FindChild("lockAbout");
                // A passed difficulty shows the destroyed image, hides the lock and the unlock
                // amount, and stays white and clickable.
                if (passDifficultyList != null && passDifficultyList.Contains(difficulty))
                {
                    // 如果已经通关
                    lockTrans.FindChild("Image_destroyed").gameObject.SetActive(true);
                    lockTrans.FindChild("icoAbout").gameObject.SetActive(false);
                    lockTrans.FindChild("lockPic").gameObject.SetActive(false);
                    difficultyButton.interactable = true;
                    difficultyButton.transform.FindChild("img_bg").GetComponent<Image>().color = Color.white;
                    difficultyButton.transform.GetComponent<Image>().color = Color.white;
                }
                else
                {
                    lockTrans.FindChild("Image_destroyed").gameObject.SetActive(false);
                    lockTrans.FindChild("icoAbout").gameObject.SetActive(true);
                    // For a difficulty not yet passed, the unlock amount text shows the config
                    // entry's value at this button's index.
                    ScenarioRedPlanetItem item = Singleton<ScenarioRedPlanetConfig>.Instance.GetItem((int)ScenarioManager.Instance.CurrentScenarioType);
                    string lockShow = string.Format(LocalizationManager.Instance.GetText("LOC_UI_Scenario_Unlock_Amount"), item.Earn_Red_Planet_Number[buttonIndex]);
                    lockTrans.FindChild("icoAbout/ico_star_count").GetComponent<Text>().text = lockShow;
                    bool canEnter = false;
                    // Easy can always be entered, and each harder level needs the level below it
                    // passed. For example, with only EASY passed, NORMAL is white without a lock
                    // and HARD is grey with the lock picture.
                    if (difficulty == GameDifficulty.EASY || (passDifficultyList != null && passDifficultyList.Contains(difficulty - 1)))
                    {
                        canEnter = true;
                    }
                    // The click handlers test for this grey to reject a click; this branch does
                    // not change interactable.
                    difficultyButton.transform.GetComponent<Image>().color = canEnter ? Color.white : Color.grey;
                    difficultyButton.transform.FindChild("img_bg").GetComponent<Image>().color = canEnter ? Color.white : Color.grey;
                    lockTrans.FindChild("lockPic").gameObject.SetActive(!canEnter);
                }
            }
        }

        public override void OnHidePanel()
        {
            // Resumes the game only for a time type that paused it on show.
            if (GetTimeType() == UITimeType.StopGame)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }

        public void OnClickNormal()
        {
            SoundManager.PlaySFX("ui_general_click");
            Button button = DifficultyButtonList[1];
            // A grey button is locked, so a warning box opens, the difficulty is not applied and
            // no click lock is set.
            if (button.transform.GetComponent<Image>().color == Color.grey)
            {
                UIGeneralManager.MessageBox(EMBType.WARNING, LocalizationManager.Instance.GetText("LOC_Difficulty_Warning"), EMBButton.OK).onButtonClick = delegate(Panel_PopUpMessageBox mb, EMBButton btn)
                {
                    if (btn == EMBButton.OK)
                    {
                        SoundManager.PlaySFX("ui_general_click");
                    }
                };
            }
            else
            {
                // Ignores clicks while the lock runs, and sets the lock before entering, so a
                // second click within two seconds cannot start the game again.
                if (isForbitClick)
                {
                    return;
                }
                isForbitClick = true;
                ScenarioManager.Instance.Difficulty = GameDifficulty.NORMAL;
                EnterGame();
            }
        }

        /// <summary>
        /// Follows the same flow as OnClickNormal, using button 0 and EASY.
        /// </summary>
        public void OnClickEasy()
        {
            SoundManager.PlaySFX("ui_general_click");
            Button button = DifficultyButtonList[0];
            if (button.transform.GetComponent<Image>().color == Color.grey)
            {
                UIGeneralManager.MessageBox(EMBType.WARNING, LocalizationManager.Instance.GetText("LOC_Difficulty_Warning"), EMBButton.OK).onButtonClick = delegate(Panel_PopUpMessageBox mb, EMBButton btn)
                {
                    if (btn == EMBButton.OK)
                    {
                        SoundManager.PlaySFX("ui_general_click");
                    }
                };
            }
            else
            {
                if (isForbitClick)
                {
                    return;
                }
                isForbitClick = true;
                ScenarioManager.Instance.Difficulty = GameDifficulty.EASY;
                EnterGame();
            }
        }

        /// <summary>
        /// Follows the same flow as OnClickNormal, using button 2 and HARD.
        /// </summary>
        public void OnClickHard()
        {
            SoundManager.PlaySFX("ui_general_click");
            Button button = DifficultyButtonList[2];
            if (button.transform.GetComponent<Image>().color == Color.grey)
            {
                UIGeneralManager.MessageBox(EMBType.WARNING, LocalizationManager.Instance.GetText("LOC_Difficulty_Warning"), EMBButton.OK).onButtonClick = delegate(Panel_PopUpMessageBox mb, EMBButton btn)
                {
                    if (btn == EMBButton.OK)
                    {
                        SoundManager.PlaySFX("ui_general_click");
                    }
                };
            }
            else
            {
                if (isForbitClick)
                {
                    return;
                }
                isForbitClick = true;
                ScenarioManager.Instance.Difficulty = GameDifficulty.HARD;
                EnterGame();
            }
        }

        public void OnClickBack()
        {
            // The cancel sound plays even when the lock swallows the click.
            SoundManager.PlaySFX("ui_click_cancel");
            if (isForbitClick)
            {
                return;
            }
            isForbitClick = true;
            // Hides this panel, then shows the scenario selection.
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false, false);
            UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Scenario_Select, true, false);
        }

        public void OnClickUserManual()
        {
            SoundManager.PlaySFX("ui_general_click");
            // Opens the manual without checking or setting the click lock.
            UIGeneralManager.Instance.ShowPanel(UIPanelType.User_Manual, true, false);
        }

        private void EnterGame()
        {
            // A scenario outside SCENARIO1 to SCENARIO7 leaves NONE as the event key.
            EDataTrackType startNewScenarioType = EDataTrackType.NONE;
            switch (ScenarioManager.Instance.CurrentScenarioType)
            {
                case EScenarioType.SCENARIO1:
                    startNewScenarioType = EDataTrackType.startNewScenario_1;
                    break;
                case EScenarioType.SCENARIO2:
                    startNewScenarioType = EDataTrackType.startNewScenario_2;
                    break;
                case EScenarioType.SCENARIO3:
                    startNewScenarioType = EDataTrackType.startNewScenario_3;
                    break;
                case EScenarioType.SCENARIO4:
                    startNewScenarioType = EDataTrackType.startNewScenario_4;
                    break;
                case EScenarioType.SCENARIO5:
                    startNewScenarioType = EDataTrackType.startNewScenario_5;
                    break;
                case EScenarioType.SCENARIO6:
                    startNewScenarioType = EDataTrackType.startNewScenario_6;
                    break;
                case EScenarioType.SCENARIO7:
                    startNewScenarioType = EDataTrackType.startNewScenario_7;
                    break;
                default:
                    break;
            }
            Dictionary<EDataTrackType, object> startNewScenarioDictionary = new Dictionary<EDataTrackType, object>();
            // The difficulty is logged as its enum integer under the scenario's key.
            startNewScenarioDictionary.Add(startNewScenarioType, (int)ScenarioManager.Instance.Difficulty);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.StartNewScenario, (IDictionary<EDataTrackType, object>)startNewScenarioDictionary);
            // Saves first, then starts the start menu's fade-out.
            Singleton<SaveLoadManager>.Instance.Save(true);

            Panel_StartMenu startMenu = UIGeneralManager.Instance.GetPanel(UIPanelType.Start_Menu) as Panel_StartMenu;
            startMenu.StartGameFadeOut();
            // Subscribes after starting the fade; _OnEndFadeOut removes itself, so it runs once
            // for each EnterGame call.
            Assets.Script.Manager.General.SceneManager.Instance.OnEndFadeOut += _OnEndFadeOut;
        }

        private void _OnEndFadeOut()
        {
            // Unsubscribes before destroying the panel, so the scene manager keeps no handler
            // pointing at a destroyed panel.
            Assets.Script.Manager.General.SceneManager.Instance.OnEndFadeOut -= _OnEndFadeOut;
            UIGeneralManager.Instance.DestroyPanel(GetPanelType());
        }
    }
}
