/*
 * Runs the start menu. On show it plays menu music, enables the load button only when a save
 * exists, writes the version text and may show a notification-permission prompt. Start and load
 * clicks are blocked through isForbitClick, which Update clears after waitTime seconds. Start
 * confirms first when a save exists, then runs the tutorial if it is unfinished or opens scenario
 * selection. Both paths defer their work one frame through coroutines. The new-game path hides
 * this panel when SceneManager raises OnEndFadeOut, and the load path hides it right after
 * entering the scenario.
 */
#region
#region

using System;
using System.Collections;
using System.Collections.Generic;

#endregion

using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Localization;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Notifications;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Proto;
using Assets.Script.SaveLoad;
using Assets.Script.UI.InGame;
using Assets.ServiceSocial.Facebook;
using Assets.ServiceSocial.GameService;
using Assets.ServiceSocial;

using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

using SceneManager = Assets.Script.Manager.General.SceneManager;

#endregion

namespace Assets.Script.UI
{
    public class Panel_StartMenu : UIPanelBase
    {
        public GameObject Bt_achievement;
        public GameObject Bt_leadboard;
        public GameObject Bt_share;
        public GameObject Bt_Load;
        public GameObject Bt_Start;
        public GameObject Bt_Option;

        public Button StartButton;
        public Button LoadButton;
        public GameObject startMenuObj;
        public Animator fadeEffectAnimator;
        public Button CloseButton;
        public Button NextButton;
        public Text TutorialText;
        public Text VersionText;
        public GameObject notifyWarningPanel;
        /// <summary>
        /// True while start and load clicks are ignored; written through isForbitClick so that
        /// blocking also restarts the timer.
        /// </summary>
        private bool _isForbitClick;
        /// <summary>
        /// Seconds gathered since clicks were blocked; Update compares this with waitTime.
        /// </summary>
        private float waitTimeToEnableClick;
        /// <summary>
        /// Block length in seconds; a second start or load click within about two seconds of the
        /// first is ignored unless the message box's CANCEL branch unblocks sooner.
        /// </summary>
        private float waitTime = 2f;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.Start_Menu;
        }
        public override UITimeType GetTimeType()
        {
            return UITimeType.StartGame;
        }

        /// <summary>
        /// Setting true resets the timer to zero; setting false leaves the timer alone, since
        /// Update only counts while blocked.
        /// </summary>
        public bool isForbitClick
        {
            get { return _isForbitClick; } 

            set
            {                
                _isForbitClick = value;
                if(_isForbitClick)
                {
                    waitTimeToEnableClick = 0;
                }
            }        
        }

        /// <summary>
        /// At 60 fps deltaTime is about 0.0167, so roughly 121 frames pass before the sum is
        /// strictly greater than 2 and clicks are unblocked.
        /// </summary>
        void Update()
        {
            if(isForbitClick)
            {
                waitTimeToEnableClick += Time.deltaTime;
                if(waitTimeToEnableClick > waitTime)
                {
                    isForbitClick = false;
                }
            }
        }

        public override void OnShowPanel()
        {
            SoundManager.PlayConnection("mus_menu", false, 0);
            SoundManager.Instance.isFirstEnter = false;
            // Showing the panel clears any block left from an earlier click.
            isForbitClick = false;
            // needShowSenario is set by OnStartNewGame and cleared here, so scenario selection
            // opens only on the first show after a new game starts.
            if (UIGeneralManager.Instance.needShowSenario)
            {
                UIGeneralManager.Instance.needShowSenario = false;
                StartCoroutine(DelayShowScenarioSelect());
            }

            if (startMenuObj != null)
            {
                startMenuObj.SetActive(true);
            }

            // The label tint follows the same save check; FindChild expects a child named "Text"
            // that carries a Text component.
            bool isExisting = SaveLoadManager.Instance.IsSaveExist();

            LoadButton.interactable = isExisting;

            if (isExisting)
            {
                LoadButton.transform.FindChild("Text").GetComponent<Text>().color = Color.white;
            }
            else
            {
                LoadButton.transform.FindChild("Text").GetComponent<Text>().color = Color.grey;
            }

            if (CameraControl.Instance != null)
            {
                CameraControl.Instance.IsInGame = false;
            }

            // Shows the larger of AppVersion and PersistentVersion; on a tie AppVersion is kept.
            // The localized LOC_VersionNumber string is used as a format with the version as {0}.
            string strVersion = DynamicUpdater.Instance.AppVersion.ToString();
            if(DynamicUpdater.Instance.AppVersion < DynamicUpdater.Instance.PersistentVersion)
            {
                strVersion = DynamicUpdater.Instance.PersistentVersion.ToString();
            }

            string xPatch = LocalizationManager.Instance.GetText("LOC_VersionNumber");
            string versionString = string.Format(xPatch, strVersion);
            VersionText.text = versionString;

            // The prompt appears only when the last answer was a decline and at least 7 whole days
            // have passed; TimeSpan.Days truncates, so 6 days 23 hours does not count. Otherwise
            // the panel is hidden if active.
            if(ScenarioManager.Instance.lastNotifyWarningResult == false
               && (DateTime.Now - ScenarioManager.Instance.lastNotifyWarningTime).Days >= 7)
            {
                notifyWarningPanel.SetActive(true);
            }
            else
            {
                if(notifyWarningPanel.activeSelf)
                {
                    notifyWarningPanel.SetActive(false);
                }
            }
        }


        /// <summary>
        /// Hiding destroys the panel, so every show works on a fresh instance.
        /// </summary>
        public override void OnHidePanel()
        {
            UIGeneralManager.Instance.DestroyPanel(this.GetPanelType());
        }


        /// <summary>
        /// Stores the decline and its time so OnShowPanel asks again a week later; saves at once so
        /// the answer survives a restart.
        /// </summary>
        public void OnClickNagetiveNotify()
        {
            ScenarioManager.Instance.lastNotifyWarningResult = false;
            ScenarioManager.Instance.lastNotifyWarningTime = DateTime.Now;
            notifyWarningPanel.SetActive(false);
            SaveLoadManager.Instance.Save();
        }

        /// <summary>
        /// With lastNotifyWarningResult true, OnShowPanel no longer shows the prompt; the device is
        /// registered after saving.
        /// </summary>
        public void OnClickAllowNotify()
        {
            ScenarioManager.Instance.lastNotifyWarningResult = true;
            ScenarioManager.Instance.lastNotifyWarningTime = DateTime.Now;
            notifyWarningPanel.SetActive(false);
            SaveLoadManager.Instance.Save();
            LocalNotificationManager.Instance.RegisterDevice();
        }

        IEnumerator DelayShowScenarioSelect()
        {
            // Waits until the end of the current frame before opening the popup.
            yield return new WaitForEndOfFrame();
            UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Scenario_Select);
        }

        public void OnClickStart()
        {
            // The click sound plays even when the click is then ignored.
            SoundManager.PlaySFX("ui_general_click");
            
            if (isForbitClick)
            {
                return;
            }
            // Blocked before branching, so a double tap cannot open two message boxes or start
            // twice.
            isForbitClick = true;
            if (SaveLoadManager.Instance.IsSaveExist())
            {
                // The callback runs later, when a button is pressed. OK goes on as in the no-save
                // branches below. CANCEL unblocks at once. Any other button leaves the timer to
                // unblock.
                UIGeneralManager.MessageBox(EMBType.WARNING, LocalizationManager.Instance.GetText("LOC_Message_Box_Content_LoadExisting"),
                                     EMBButton.DEFAULT).onButtonClick = delegate (Panel_PopUpMessageBox mb, EMBButton btnEnum)
                                     {
                                         if (btnEnum == EMBButton.OK)
                                         {
                                             SoundManager.PlaySFX("ui_general_click");
                                             if (!ScenarioManager.Instance.IsTutorialFinished)
                                             {
                                                 ScenarioManager.Instance.CurrentScenarioType = EScenarioType.TUTORIAL;
                                                 ScenarioManager.Instance.Difficulty = GameDifficulty.EASY;
                                                 StartGameFadeOut();
                                             }
                                             else
                                             {
                                                 UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Scenario_Select);
                                             }
                                         }
                                         else if (btnEnum == EMBButton.CANCEL)
                                         {
                                             isForbitClick = false;
                                             SoundManager.PlaySFX("ui_click_cancel");
                                         }
                                     };
            }
            else if (!ScenarioManager.Instance.IsTutorialFinished)
            {
                ScenarioManager.Instance.CurrentScenarioType = EScenarioType.TUTORIAL;
                ScenarioManager.Instance.Difficulty = GameDifficulty.EASY;
                StartGameFadeOut();
            }
            else
            {
                UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Scenario_Select);
            }
        }

        /// <summary>
        /// There is no save check here; the button is only interactable when OnShowPanel found a
        /// save.
        /// </summary>
        public void OnClickLoad()
        {
            SoundManager.PlaySFX("ui_general_click");
            if (isForbitClick)
            {
                return;
            }
            isForbitClick = true;
            ScenarioManager.Instance.IsStartNewGame = false; //Load
            _OnLoadGameBeginFade();
        }

        public void OnClickOption()
        {
            SoundManager.PlaySFX("ui_general_click");
            UIGeneralManager.Instance.ShowPanel(UIPanelType.InGame_Settings);
        }

        /// <summary>
        /// Login is attempted only when not already connected.
        /// </summary>
        public void OnClickFBConnect()
        {
            if (!GameSettings.Instance.IsFacebookConnected)
            {
                SocialManager.Instance.facebook.Login();
            }
        }

        public void OnClickAchievement()
        {
            if (SocialManager.Instance.achievement != null   )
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

        /// <summary>
        /// Waits one frame. Then it sets needShowSenario so this menu's next show opens scenario
        /// selection, marks a new game and enters the scenario.
        /// </summary>
        public IEnumerator OnStartNewGame()
        {
            yield return null;
            
            UIGeneralManager.Instance.needShowSenario = true;
            ScenarioManager.Instance.IsStartNewGame = true;
            ScenarioManager.Instance.EnterScenario();

            // _OnEndFadeOut removes itself when called, so each new-game start hides the panel
            // once.
            SceneManager.Instance.OnEndFadeOut += _OnEndFadeOut;
        }

        public void StartGameFadeOut()
        {
            StartCoroutine(OnStartNewGame());
        }


        void _OnEndFadeOut()
        {
            // Unsubscribing first keeps later fades from hiding the panel again.
            SceneManager.Instance.OnEndFadeOut -= _OnEndFadeOut;
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }

        void _StartFadeOut()
        {
        }

        public IEnumerator ShowHideHUD(bool isShow)
        {
            yield return null;
        }

        /// <summary>
        /// Hides the menu objects when the fade-in starts.
        /// </summary>
        public void OnFadeIn()
        {
            if (startMenuObj != null)
            {
                startMenuObj.SetActive(false);
            }
        }

        public void OnClickNewsButtonOk()
        {
        }


        public void OnEndFadeProcess()
        {
     
        }

        /// <summary>
        /// Both load entry points run the same coroutine.
        /// </summary>
        void _OnLoadGameBeginFade()
        {
            StartCoroutine(_LoadGame());
        }

        public void OnLoadGameInFade()
        {
            StartCoroutine(_LoadGame());
        }

        /// <summary>
        /// Unlike the new-game path, this hides the panel right after entering the scenario,
        /// without waiting for the fade event.
        /// </summary>
        IEnumerator _LoadGame()
        {
            yield return null;
            ScenarioManager.Instance.IsStartNewGame = false; //Load
            ScenarioManager.Instance.EnterScenario();
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }

        public void OnEndLoadGameFade()
        {
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }
    }


}
