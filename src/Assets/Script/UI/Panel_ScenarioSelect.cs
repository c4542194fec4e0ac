/*
 * Drives the scenario selection screen, where each entry in scenarioButtonList is matched to the
 * EScenarioType with the same index, so list order must follow the enum. OnShowPanel reads the red
 * planet balance, pass records and two config tables, then sets each button to playable, locked
 * (with a cloned lock overlay showing its cost), completed, or coming soon. Unlocking runs through
 * OnClickUnLockBtn, which fills and opens a popup, then DoUnLock, which spends the balance,
 * records the unlock and starts the unlock animation. m_eScenarioToBeUnLocked carries the chosen
 * scenario between these steps. ClickAvoid is switched on while a popup, message box or effect is
 * pending and switched off when it ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Localization;
using DataTrack;

namespace Assets.Script.UI
{
    /// <summary>
    /// Panel registered as PopUp_Scenario_Select with Keep time type, so showing or hiding it
    /// leaves the game state alone.
    /// </summary>
    public class Panel_ScenarioSelect : UIPanelBase
    {
        /// <summary>
        /// Order is important
        /// </summary>
        public List<Button> scenarioButtonList;
        /// <summary>
        /// Turned on by scenario clicks, unlock clicks and both coroutines, and turned off on
        /// cancel or when an effect finishes.
        /// </summary>
        public GameObject ClickAvoid;

        //Debug
        public GameObject BtnDebugAddRP;
        /// <summary>
        /// Template for the lock overlay; each button gets its own clone the first time the panel
        /// is shown.
        /// </summary>
        public GameObject LockSample;
        public Text RPNumber;
        public Button BtnRPShop;
        public RectTransform RPGetEffect;
        public RectTransform RPGetEffectTarget;
        /// <summary>
        /// Distance per second the get-effect travels; each frame it moves Time.deltaTime times
        /// this amount.
        /// </summary>
        public float RPGetEffectSpeed;
        public GameObject UnLockPopup;
        public Button UnLockPopupCancelBtn;
        public Button UnLockPopupShopBtn;
        public Button UnLockPopupConsumeBtn;
        public Text UnLockPopupDesc;

        /// <summary>
        /// Written by OnClickUnLockBtn and read later by DoUnLock and PlayUnLockEffect, so it must
        /// be set before either runs.
        /// </summary>
        private EScenarioType m_eScenarioToBeUnLocked;

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.PopUp_Scenario_Select;
        }

        public override UITimeType GetTimeType() 
        {
            // Keep matches no case in the OnShowPanel switch and fails the StopGame test in
            // OnHidePanel, so this panel changes no game state.
            return UITimeType.Keep;
        }

        void Update() 
        {
        }

        public override void OnShowPanel()
        {
            // Effect and blocker are reset first, because the coroutine started just below turns
            // them back on.
            RPGetEffect.gameObject.SetActive(false);
            ClickAvoid.SetActive(false);
            
            // The balance is shown at once; PlayGetRPEffect reads it again and redraws it when its
            // flight finishes.
            int nRPNumber = ScenarioManager.Instance.CurrentRedPlanetsNum;
            RPNumber.text = nRPNumber.ToString();
            if (ScenarioManager.Instance.PrevPassedScenario.Count > 0)
            {
                // StartCoroutine runs PlayGetRPEffect up to its first yield right away, so it
                // reads the first passed scenario index before TranslatePrevStar below is called.
                ApplicationMgr.Instance.StartCoroutine(PlayGetRPEffect());
            }

            ScenarioManager.Instance.TranslatePrevStar();
            for (int i = 0; i < scenarioButtonList.Count; ++i)
            {
                bool bInteractable = false;
                // The button index doubles as the scenario id, and the same index is used to look
                // up both config tables.
                EScenarioType eScenarioType = (EScenarioType)i;
                ScenarioRedPlanetItem item = Singleton<ScenarioRedPlanetConfig>.Instance.GetItem(i);
                // A scenario with no red planet config row counts as free, which makes it
                // interactable and skips the lock overlay.
                int nNeedRP = item == null ? 0 : item.Require_Red_Planet_Number;
                //TUTORIAL默认开启，有通关记录的开启
                //0红星的话，不用点解锁
                if (eScenarioType == EScenarioType.TUTORIAL ||
                    ScenarioManager.Instance.ScenarioPassRecord.ContainsKey(eScenarioType) ||
                    nNeedRP == 0)
                {
                    // Example: a scenario needing 3 red planets with no pass record stays disabled
                    // and grey even if the balance is 10; the player must unlock it through the
                    // lock overlay.
                    bInteractable = true;
                }
                
                Button button = scenarioButtonList[i];
                Image img = button.transform.FindChild("scenario_image").GetComponent<Image>();
                button.interactable = bInteractable;
                img.color = bInteractable ? Color.white : Color.grey;
                
                //add LockSample
                if (null == button.transform.FindChild("LockSample"))
                {
                    // The clone is named "LockSample", so on later shows the FindChild check above
                    // finds it and this block is skipped.
                    GameObject lockSample=  GameObject.Instantiate(LockSample);
                    lockSample.transform.SetParent(LockSample.transform.parent);
                    lockSample.transform.localScale = LockSample.transform.localScale;
                    lockSample.transform.SetParent(button.transform);
                    lockSample.transform.localPosition = new Vector3(0, -40, 0);
                    lockSample.transform.localScale = Vector3.one;
                    // The animator stays off so the lock stays still until PlayUnLockEffect
                    // switches it on.
                    lockSample.GetComponent<Animator>().enabled = false;
                    lockSample.name = "LockSample";
                    // The localized pattern gets the required count inserted, and the text is
                    // written only when the clone is created.
                    string localizedText = string.Format(LocalizationManager.Instance.GetText("LOC_UI_Scenario_Unlock_Amount"), nNeedRP);
                    lockSample.transform.FindChild("ico_star/need_count").GetComponent<Text>().text = localizedText;
                }
                
                //是否显示已通关
                List<GameDifficulty> listDifficulty = ScenarioManager.Instance.GetPassDifficulty(eScenarioType);
                // Tutorial always shows as complete; any other scenario needs at least three
                // passed difficulties, and a null list counts as none.
                if (eScenarioType == EScenarioType.TUTORIAL ||
                    (listDifficulty != null && listDifficulty.Count >= 3))
                {
                    button.transform.FindChild("img_complete").gameObject.SetActive(true);
                }
                else 
                {
                    button.transform.FindChild("img_complete").gameObject.SetActive(false);
                }
                
                //是否显示红星数
                button.transform.FindChild("LockSample").gameObject.SetActive(!bInteractable);
                button.transform.FindChild("Image_bg").gameObject.SetActive(bInteractable);
                button.transform.FindChild("Text_Description").gameObject.SetActive(bInteractable);

                //绑定解锁按钮
                button.transform.FindChild("LockSample/Btn_UnlockNow").GetComponent<Button>().onClick.RemoveAllListeners();
                button.transform.FindChild("LockSample/Btn_UnlockNow").GetComponent<Button>().onClick.AddListener(
                    delegate () 
                    {
                        OnClickUnLockBtn(eScenarioType);
                    }
                );

                // 判断是否开启
                ScenarioOpenItem item2 = Singleton<ScenarioOpenConfig>.Instance.GetItem(i);
                // Is_Open == 0 overrides everything set above: the button is disabled and greyed,
                // all overlays and the title are hidden, and ComeSoon is shown. A missing row
                // counts as open.
                if (item2 != null && item2.Is_Open == 0)
                {
                    button.interactable = false;
                    img.color = Color.grey;
                    
                    button.transform.FindChild("LockSample").gameObject.SetActive(false);
                    button.transform.FindChild("Image_bg").gameObject.SetActive(false);
                    button.transform.FindChild("Text_Description").gameObject.SetActive(false);
                    button.transform.FindChild("Text_title").gameObject.SetActive(false);
                    button.transform.FindChild("ComeSoon").gameObject.SetActive(true);
                } 
                else 
                {
                    button.transform.FindChild("ComeSoon").gameObject.SetActive(false);
                }
            }

            // Colours every cost label against the balance read at the start of this method.
            RefreshRPNumberColor(nRPNumber);

            // The debug add button is always hidden here, so OnClickAddRP can only be reached
            // through other wiring.
            BtnDebugAddRP.gameObject.SetActive(false);
            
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

        public override void OnHidePanel()
        {
            // Only a StopGame panel paused the game on show, so only then is it set back to
            // GAME_ON.
            if (GetTimeType() == UITimeType.StopGame)
            {
                //当是pause状态下才可以看到这个界面(暂停 调出关卡选择界面)， 将时间设置回正常状态
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }

        private void RefreshRPNumberColor(int nRPNumber)
        {
            // Runs over all buttons, including ones already unlocked, whose cost labels are hidden
            // but still recoloured.
            for (int i = 0; i < scenarioButtonList.Count; ++i)
            {
                EScenarioType eScenarioType = (EScenarioType)i;
                ScenarioRedPlanetItem item = Singleton<ScenarioRedPlanetConfig>.Instance.GetItem(i);
                int nNeedRP = item == null ? 0 : item.Require_Red_Planet_Number;
                Button button = scenarioButtonList[i];
                Text needRPText = button.transform.FindChild("LockSample/ico_star/need_count").GetComponent<Text>();

                // Affordable costs are white and others red; for example, need 5 with a balance of
                // 3 gives red, and need 3 with 3 gives white.
                needRPText.color = nNeedRP <= nRPNumber ? Color.white : new Color(1f,49f/255,49f/255);
            }
        }

        //关卡选择界面点击某个关卡后, 会弹出提示框,
        //这个提示框会进一步提示难度
        public void OnClickScenario(int index)
        {
            // The blocker is turned on before any branch; only the tutorial cancel path turns it
            // off again, because the other paths end by destroying this panel.
            ClickAvoid.SetActive(true);
            SoundManager.PlaySFX("ui_general_click");
            switch ((EScenarioType)index)
            {
                case EScenarioType.TUTORIAL:
                    // Tutorial asks for confirmation through a message box instead of the
                    // difficulty popup, and its result is handled in the callback.
                    UIGeneralManager.MessageBox(EMBType.WARNING, LocalizationManager.Instance.GetText("LOC_Message_Box_Tutorial"), EMBButton.DEFAULT)
                    .onButtonClick = delegate(Panel_PopUpMessageBox mb, EMBButton btn)
                    {
                        if (btn == EMBButton.OK)
                        {
                            SoundManager.PlaySFX("ui_general_click");
                            ScenarioManager.Instance.CurrentScenarioType = EScenarioType.TUTORIAL;
                            // Tutorial skips the difficulty choice and always runs on EASY.
                            ScenarioManager.Instance.Difficulty = GameDifficulty.EASY;
                            Panel_StartMenu panelStartMenu = UIGeneralManager.Instance.GetPanel(UIPanelType.Start_Menu) as Panel_StartMenu;
                            panelStartMenu.StartGameFadeOut();
                            // The panel is destroyed only when the scene fade-out ends, through
                            // _OnEndFadeOut, not right away.
                            SceneManager.Instance.OnEndFadeOut += _OnEndFadeOut;
                        }
                        else if (btn == EMBButton.CANCEL)
                        {
                            SoundManager.PlaySFX("ui_click_cancel");
                            ClickAvoid.SetActive(false);
                        }
                    };
                    break;
                case EScenarioType.SCENARIO1:
                    ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO1;
                    // Every scenario case shows the difficulty popup and then destroys this panel;
                    // the chosen type stays in ScenarioManager for that popup.
                    UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
                    UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    break;
                case EScenarioType.SCENARIO2:
                    ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO2;
                    UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
                    UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    break;
                case EScenarioType.SCENARIO3:
                    ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO3;
                    UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
                    UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    break;
                case EScenarioType.SCENARIO4:
                    ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO4;
                    UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
                    UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    break;
                case EScenarioType.SCENARIO5:
                    ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO5;
                    UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
                    UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    break;
                case EScenarioType.SCENARIO6:
                    ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO6;
                    UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
                    UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    break;
                case EScenarioType.SCENARIO7:
                    ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO7;
                    UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
                    UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    break;
                default:
                    // Any index outside the listed cases falls back to SCENARIO1.
                    ScenarioManager.Instance.CurrentScenarioType = EScenarioType.SCENARIO1;
                    UIGeneralManager.Instance.ShowPanel(UIPanelType.PopUp_Difficulty, true);
                    UIGeneralManager.Instance.DestroyPanel(GetPanelType());
                    break;
            }
        }

        public void OnClickBack()
        {
            SoundManager.PlaySFX("ui_click_cancel");
            Panel_StartMenu panelStartMenu = UIGeneralManager.Instance.GetPanel(UIPanelType.Start_Menu) as Panel_StartMenu;
            if (panelStartMenu != null)
            {
                // Lets the start menu take clicks again; the null check covers the case where that
                // panel is absent.
                panelStartMenu.isForbitClick = false;
            }
            // Back hides this panel instead of destroying it, unlike scenario selection.
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
        }

        public void OnClickAddRP()
        {
            // Adds a flat 5, then redraws the count and the cost colours so locked labels can turn
            // white.
            ScenarioManager.Instance.CurrentRedPlanetsNum += 5;
            RPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
            RefreshRPNumberColor(ScenarioManager.Instance.CurrentRedPlanetsNum);
        }

        public void OnClickUnLockBtn(EScenarioType eScenarioType)
        {
            SoundManager.PlaySFX("ui_general_click");
            ClickAvoid.SetActive(true);
            // The popup opens before the cost check; in the free case DoUnLock closes it again at
            // once.
            UnLockPopup.SetActive(true);
            m_eScenarioToBeUnLocked = eScenarioType;
            ScenarioRedPlanetItem item = Singleton<ScenarioRedPlanetConfig>.Instance.GetItem((int)eScenarioType);
            // A missing config row again means a cost of 0.
            int nNeedRP = item == null ? 0 : item.Require_Red_Planet_Number;
            
            if (nNeedRP == 0)
            {
                DoUnLock();
            }
            else if (nNeedRP <= ScenarioManager.Instance.CurrentRedPlanetsNum) 
            {
                Button relatedButton = scenarioButtonList[(int)m_eScenarioToBeUnLocked];
                Text Description = UnLockPopup.transform.FindChild("Description").GetComponent<Text>();
                // The popup copies its description, picture and title from the scenario's own
                // button children, so those children must exist on every button.
                Description.text = relatedButton.transform.FindChild("Text_Description").GetComponent<Text>().text;
                Image Image = UnLockPopup.transform.FindChild("Image").GetComponent<Image>();
                Image.sprite = relatedButton.transform.FindChild("scenario_image").GetComponent<Image>().sprite;
                Text Title = UnLockPopup.transform.FindChild("Text_title").GetComponent<Text>();
                Title.text = relatedButton.transform.FindChild("Text_title").GetComponent<Text>().text;
                Title = UnLockPopupConsumeBtn.transform.GetComponentInChildren<Text>(true);
                Title.text = nNeedRP.ToString();
                UnLockPopupConsumeBtn.gameObject.SetActive(true);
                UnLockPopupShopBtn.gameObject.SetActive(false);

            } 
            else
            {
                Button relatedButton = scenarioButtonList[(int)m_eScenarioToBeUnLocked];
                Text Description = UnLockPopup.transform.FindChild("Description").GetComponent<Text>();
                Description.text = relatedButton.transform.FindChild("Text_Description").GetComponent<Text>().text;
                Image Image = UnLockPopup.transform.FindChild("Image").GetComponent<Image>();
                Image.sprite = relatedButton.transform.FindChild("scenario_image").GetComponent<Image>().sprite;
                Text Title = UnLockPopup.transform.FindChild("Text_title").GetComponent<Text>();
                Title.text = relatedButton.transform.FindChild("Text_title").GetComponent<Text>().text;
                Title = UnLockPopupConsumeBtn.transform.GetComponentInChildren<Text>(true);
                // In the shortage branch this text goes onto the consume button, which is hidden
                // on the next line.
                Title.text = LocalizationManager.Instance.GetText("LOC_IAP_Purchase_Page_Btn_Goto");
                UnLockPopupConsumeBtn.gameObject.SetActive(false);
                UnLockPopupShopBtn.gameObject.SetActive(true); 
            }
        }

        public void OnClickPopupCancelBtn()
        {
            SoundManager.PlaySFX("ui_click_cancel");
            UnLockPopup.SetActive(false);
            // Closing the popup also releases the blocker set in OnClickUnLockBtn.
            ClickAvoid.SetActive(false);
        }

        public void OnClickPopupUnLockBtn()
        {
            SoundManager.PlaySFX("ui_general_click");
            DoUnLock();
        }

        public void OnClickPopupShopBtn()
        {
            SoundManager.PlaySFX("ui_general_click");
            UIGeneralManager.Instance.ShowPanel(UIPanelType.RedPlanetShop, true);
            // The shop opens and this panel is hidden, not destroyed.
            UIGeneralManager.Instance.ShowPanel(GetPanelType(), false);
            UnLockPopup.SetActive(false);
        }

        /// <summary>
        /// DoUnLock does not check the balance itself; the consume button that leads here is shown
        /// only when the balance covers the cost, and the other caller handles the free case.
        /// </summary>
        public void DoUnLock() 
        {
            UnLockPopup.SetActive(false);
            ScenarioRedPlanetItem item = Singleton<ScenarioRedPlanetConfig>.Instance.GetItem((int)m_eScenarioToBeUnLocked);
            int nNeedRP = item == null ? 0 : item.Require_Red_Planet_Number;
            // The cost is read again from config instead of being passed in, so it matches the
            // amount shown in the popup.
            ScenarioManager.Instance.CurrentRedPlanetsNum -= nNeedRP;
            ScenarioManager.Instance.UnLockScenario(m_eScenarioToBeUnLocked);
            RPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
            // The lock animation runs as a coroutine on ApplicationMgr, and the button becomes
            // usable only when it finishes.
            ApplicationMgr.Instance.StartCoroutine(PlayUnLockEffect());
            
            // Logs the unlock with the scenario name and the amount spent; a free unlock logs 0.
            Dictionary<EDataTrackType, object> parameters = new Dictionary<EDataTrackType, object>();
            parameters.Add(EDataTrackType.scenarioId, m_eScenarioToBeUnLocked.ToString());
            parameters.Add(EDataTrackType.scenarioCurrencySpent, nNeedRP);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.ScenarioCurrency, parameters);
        }

        IEnumerator PlayGetRPEffect()
        {
            // Takes the first key of PrevPassedScenario as the button the effect flies from; the
            // caller starts this only when that collection is non-empty.
            int nIndex = (int)ScenarioManager.Instance.PrevPassedScenario.Keys.ToList()[0];
            RPGetEffect.gameObject.SetActive(false);
            ClickAvoid.SetActive(true);

            // A fixed 1.5 second delay passes before the effect appears.
            yield return new WaitForSeconds(1.5f);
            RPGetEffect.gameObject.SetActive(true);
            //动态设置目标点
            RectTransform btnRect = scenarioButtonList[nIndex].GetComponent<RectTransform>();
            RPGetEffect.position = btnRect.position;
            //目标方向
            while (true)
            {
                float disantce = Vector3.Distance(RPGetEffectTarget.position, RPGetEffect.position);
                Vector3 direction = (RPGetEffectTarget.position - RPGetEffect.position).normalized;
                // One frame's step toward the target; for example, speed 500 at deltaTime 0.02
                // moves 10 units per frame.
                Vector3 delta = direction * Time.deltaTime * RPGetEffectSpeed;
                float deltaDistance = delta.magnitude;
                // When one step would reach or pass the target, the effect is hidden instead of
                // overshooting, and the balance text is updated at that moment.
                if (deltaDistance >= disantce)
                {
                    RPGetEffect.gameObject.SetActive(false);
                    ClickAvoid.SetActive(false);
                    RPNumber.text = ScenarioManager.Instance.CurrentRedPlanetsNum.ToString();
                    break;
                }
                RPGetEffect.position += delta;
                yield return null;
            }

            // Cost colours are refreshed only after arrival, so they change together with the
            // displayed count.
            RefreshRPNumberColor(ScenarioManager.Instance.CurrentRedPlanetsNum);
        }

        IEnumerator PlayUnLockEffect()
        {
            int nIndex = (int)m_eScenarioToBeUnLocked;
            Button button = scenarioButtonList[nIndex];
            var tran = button.transform.FindChild("LockSample");
            // The unlock button is hidden at once so the lock cannot be clicked again during the
            // animation.
            tran.FindChild("Btn_UnlockNow").gameObject.SetActive(false);
            tran.GetComponent<Animator>().enabled = true;

            // The 3.5 second wait must cover the lock animation; until it ends the button stays
            // disabled and the blocker stays on.
            yield return new WaitForSeconds(3.5f);//等待动画完全播放完毕
            
            tran.gameObject.SetActive(false);
            // Restores the same playable look that OnShowPanel gives an unlocked scenario.
            button.interactable = true;
            button.transform.FindChild("scenario_image").GetComponent<Image>().color = Color.white;

            ClickAvoid.SetActive(false);

            RefreshRPNumberColor(ScenarioManager.Instance.CurrentRedPlanetsNum);
            
            button.transform.FindChild("Image_bg").gameObject.SetActive(true);
            button.transform.FindChild("Text_Description").gameObject.SetActive(true);
        }

        private void _OnEndFadeOut()
        {
            // It unsubscribes before acting, so the handler runs only once per tutorial start.
            SceneManager.Instance.OnEndFadeOut -= _OnEndFadeOut;
            UIGeneralManager.Instance.DestroyPanel(GetPanelType());
        }
    }
}
