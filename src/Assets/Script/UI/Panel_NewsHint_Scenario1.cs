/*
 * Drives the scenario-one tutorial steps that a news-hint panel can trigger. RealizeTutorialType
 * picks a path by tutorialType: some types open a tutorial hint at once, and others start a
 * coroutine that first waits for the player. Each of those coroutines resets the inherited
 * tutorialFlowStep to 0 and polls it every frame. For the tutorial types it lists, OnClickOk adds
 * one to that step, so a click ends the current wait. Several waits end by raising
 * maxTutorialLayout around a single ShowPanel call for InGame_TutorialHint and then aiming the
 * camera at a world point, and the Leo rumor flow also reparents HUD controls and raises this
 * canvas's sorting order, restoring both before it finishes.
 */
using LumenWorks.Framework.IO.Csv;
using System.Collections;
using System.Collections.Generic;
using Assets.Script.Data;
using UnityEngine;
using UnityEngine.Internal;
using Assets.Script.Manager;
using Assets.Script.Cameras;
using Assets.Script.Localization;
using Assets.Script.Achievements;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    /// <summary>
    /// Scenario-specific subclass of Panel_NewsHint whose overrides change how a tutorial type is
    /// acted on and how the OK click is handled.
    /// </summary>
    public class Panel_NewsHint_Scenario1 : Panel_NewsHint
    {
        private int _sequenceIndex;
        /// <summary>
        /// Anchor whose position the tutorial box takes for the first step of the Leo rumor flow.
        /// </summary>
        public Transform centerTrans;

        /// <summary>
        /// Continue button
        /// </summary>
        public Button continueButton;

        /// <summary>
        /// close Button
        /// </summary>
        public Button closeButton;

        /// <summary>
        /// Pointer shown next to the selected ability icon while the rumor flow waits for its last
        /// click.
        /// </summary>
        public GameObject abilityArrow;

        /// <summary>
        /// The game object of default tutorial
        /// </summary>
        public GameObject leoDefaultPanel;

        /// <summary>
        /// Shown after the camera move in LeoLabTutorialFlow and hidden again after the click.
        /// </summary>
        public GameObject leoLabPanel;

        /// <summary>
        /// Turned on while dialogue steps run with BG made fully transparent, and turned off when
        /// BG gets originalBgColor back.
        /// </summary>
        public Image centerMask;

        /// <summary>
        /// Runs with tutorialType already set. Each case decides which sub-panels stay visible and
        /// whether the work finishes now or in a coroutine that waits for OnClickOk.
        /// </summary>
        protected override void RealizeTutorialType()
        {
            switch (tutorialType)
            {
                // Hint-panel types hide both of this panel's sub-panels. They then open one
                // tutorial hint entry and close this panel.
                case TutorialType.AUTO_DISASTER:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    // The raise lasts only across the ShowPanel call below, so code that reads
                    // maxTutorialLayout while the hint opens sees it one higher, and the next
                    // decrement puts it back. The order list is cleared first so the hint gets
                    // only the one index added here.
                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Clear();
                    WorldManager.Instance.tutorialLayoutOrder.Add(8);
                    Panel_TutorialHint ath = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
                    WorldManager.Instance.maxTutorialLayout--;
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                    break;

                case TutorialType.LEO_APPEAR:
                    // Only the news sub-panel stays up; LeoTutorialFlow waits on it for the OK
                    // click before the hint and camera move follow.
                    SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
                    HintPanel.SetActive(false);
                    if (!NewsPanel.activeSelf) { NewsPanel.SetActive(true); }
                    StartCoroutine(LeoTutorialFlow());
                    break;

                case TutorialType.LEO_RUMOR:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Clear();
                    WorldManager.Instance.tutorialLayoutOrder.Add(12);
                    Panel_TutorialHint lrh = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
                    WorldManager.Instance.maxTutorialLayout--;
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                    // The camera is aimed 13 units above Leo's current city along world up, at the
                    // camera's minimum size. GetSourceNode's result is used without a null check,
                    // so Leo must be staying at a known node.
                    SourceNode LeoStayCity = WorldManager.Instance.GetSourceNode(CharacterManager.Instance.Leo.StaySourceId);
                    CameraControl.Instance.SetCameraLookAt(LeoStayCity.transform.position + 13f * Vector3.up, CameraControl.Instance.MinSize);
                    break;

                case TutorialType.LEO_BUILD_LAB:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.maxTutorialLayout++;
                    WorldManager.Instance.tutorialLayoutOrder.Clear();
                    WorldManager.Instance.tutorialLayoutOrder.Add(13);
                    Panel_TutorialHint lbh = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
                    WorldManager.Instance.maxTutorialLayout--;
                    UIManager.Instance.ShowPanel(GetPanelType(), false, false);
                    // Index 0 requires PM_GetLeoLabList to hold at least one lab, and the first
                    // one becomes the camera target.
                    SourceNode LeoLabCity = WorldManager.Instance.GetSourceNode(WorldManager.Instance.PM_GetLeoLabList()[0]);
                    CameraControl.Instance.SetCameraLookAt(LeoLabCity.transform.position + 13f * Vector3.up, CameraControl.Instance.MinSize);
                    break;

                case TutorialType.COP_APPEAR:
                    SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
                    HintPanel.SetActive(false);
                    if (!NewsPanel.activeSelf) { NewsPanel.SetActive(true); }
                    StartCoroutine(COPTutorialFlow());
                    break;

                // Unlike LEO_APPEAR and COP_APPEAR, this case and the next use PlaySFX and set
                // NewsPanel active without checking it first.
                case TutorialType.GOVERNMENT_ACTION_APPEAR:
                    SoundManager.PlaySFX("hud_ingame_popup");
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(true);
                    StartCoroutine(GATutorialFlow());
                    break;

                case TutorialType.REGION_REQUIREMENT_APPEAR:
                    SoundManager.PlaySFX("hud_ingame_popup");
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(true);
                    StartCoroutine(RRTutorialFlow());
                    break;

                case TutorialType.CCS_FIRST_APPEAR:
                    // IsSequenceStart is raised and BG gets alpha 0 before CCSTutorialFlow starts,
                    // so BG draws nothing visible while both sub-panels are hidden.
                    WorldManager.Instance.IsSequenceStart = true;
                    BG.color = new Color(0, 0, 0, 0);
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(CCSTutorialFlow());
                    break;

                case TutorialType.SHOW_DISASTER_BUTTON:
                    WorldManager.Instance.IsSequenceStart = true;
                    BG.color = new Color(0, 0, 0, 0);
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    StartCoroutine(DisasterTutorialFlow());
                    break;

                case TutorialType.ICEMELT_GREENLAND:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    // The flag is set before the sea-level coroutine starts. These two types are
                    // also in OnClickOk's list, so clicks advance tutorialFlowStep instead of
                    // hiding the panel.
                    WorldManager.Instance.FobitDisasterButtonForTutorial = true;
                    StartCoroutine(SeaLevelRising1()); // 海平面上升相關
                    break;

                case TutorialType.ICELMELT_SOUTHPOLE:
                    HintPanel.SetActive(false);
                    NewsPanel.SetActive(false);
                    WorldManager.Instance.FobitDisasterButtonForTutorial = true;
                    StartCoroutine(SeaLevelRising2()); // 海平面上升相關
                    break;

                default:
                    // Types without a tutorial step only get a sound: the dialog cue for hint
                    // news, and the big-news popup cue otherwise.
                    if (isHintNews)
                        SoundManager.PlaySFX("hud_ingame_dialog");
                    else
                        SoundManager.PlaySFXForBigNewsUp("hud_ingame_popup");
                    break;
            }
        }

        /// <summary>
        /// LEO出現教學對話的流程
        /// </summary>
        protected IEnumerator LeoTutorialFlow()
        {
            // 對話提示
            tutorialFlowStep = 0;
            // Polls once a frame, and the loop exits on the first frame after OnClickOk raises
            // tutorialFlowStep for LEO_APPEAR. Resetting it to 0 first keeps an earlier click from
            // skipping this wait.
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }
            //玩法提示
            SoundManager.PlaySFX("hud_ingame_popdown");
            // Index 11 is the only entry in the order list for this hint.
            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Clear();
            WorldManager.Instance.tutorialLayoutOrder.Add(11);
            Panel_TutorialHint leoHint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
            WorldManager.Instance.maxTutorialLayout--;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
            // Camera control
            SourceNode LeoStayCity = WorldManager.Instance.GetSourceNode(CharacterManager.Instance.Leo.StaySourceId);
            CameraControl.Instance.SetCameraLookAt(LeoStayCity.transform.position + 13f * Vector3.up, CameraControl.Instance.MinSize);
        }

        /// <summary>
        /// LEO LAB教學對話的流程
        /// </summary>
        protected IEnumerator LeoLabTutorialFlow()
        {
            // Camera control
            Assets.Script.Data.SourceNode labCity = WorldManager.Instance.GetSourceNode(WorldManager.Instance.PM_GetLeoLabList()[0]);
            // The lab list must be non-empty. The first lab's city becomes the camera target, 13
            // units up along world up.
            CameraControl.Instance.SetCameraLookAt(labCity.transform.position + 13f * Vector3.up, CameraControl.Instance.MinSize);
            // 通知面板 - fade out
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description);
            Panel_NewsSmall lt = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;

            // maxLastTime is zeroed only when the small news panel exists and is active; a missing
            // or hidden panel is left alone.
            if (lt != null && lt.gameObject.activeSelf)
            {
                lt.maxLastTime = 0;
            }

            // 等待白幕消失
            while (CameraControl.Instance.IsInTutorialMoving)
            {
                yield return null;
            }

            // Reached only once IsInTutorialMoving is false, so the mask and lab panel appear
            // after the camera move has ended.
            SoundManager.PlaySFX("hud_ingame_hint");
            BG.color = new Color(0, 0, 0, 0);
            centerMask.gameObject.SetActive(true);
            leoLabPanel.SetActive(true);

            tutorialFlowStep = 0;
            // Same click wait as LeoTutorialFlow, reset first so only a new click ends it.
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }

            //LEO LAB教學部份結束
            BG.color = originalBgColor;
            centerMask.gameObject.SetActive(false);

            leoLabPanel.SetActive(false);
            // IsSequenceStart is cleared before ShowPanel, which gets only the panel type here,
            // unlike the immediate cases that pass two false flags.
            WorldManager.Instance.IsSequenceStart = false;
            UIManager.Instance.ShowPanel(GetPanelType());
        }

        /// <summary>
        /// LEO RUMOR教學對話的流程
        /// </summary>
        protected IEnumerator LeoRumorTutorialFlow()
        {
            #region 確認應該顯示的技能
            // Leo's region comes from the node he stays at. The loop keeps the first unlocked
            // RUMOR_LEO ability in that region; if none matches, chooseAbilityId stays 0 and the
            // short ending below is taken.
            int choosedRegionId = WorldManager.Instance.GetSourceNode(CharacterManager.Instance.Leo.StaySourceId).GetBelongRegionId();
            int chooseAbilityId = 0;
            foreach (int id in AbilityManager.Instance.UnlockedAbilities)
            {
                LearntAbility la = AbilityManager.Instance.AbilityDictionary[id];
                if (la.skillType == SkillType.RUMOR_LEO && la.belongRegionId == choosedRegionId)
                {
                    chooseAbilityId = id;
                    break;
                }
            }
            #endregion

            // 移開Camera 至 LEO 所在城市
            SourceNode LeoStayCity = WorldManager.Instance.GetSourceNode(CharacterManager.Instance.Leo.StaySourceId);
            CameraControl.Instance.SetCameraLookAt(LeoStayCity.transform.position + 13f * Vector3.up, CameraControl.Instance.MinSize);

            // Saved so the sorting order can be put back after it is raised to highestOrderIndex
            // for the ability-panel step.
            int originalPanelSortingOrder = GetComponent<Canvas>().sortingOrder;
            // The HUD is looked up now but used only in the ability branch; the as-cast yields
            // null if the panel is not a Panel_InGameHUD.
            Panel_InGameHUD hud = (UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD);
            #region 通知面板FadeOut
            UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description);
            Panel_NewsSmall lt = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            if (lt != null && lt.gameObject.activeSelf)
            {
                lt.maxLastTime = 0;
            }
            #endregion

            // 等待白幕消失
            while (CameraControl.Instance.IsInTutorialMoving)
            {
                yield return null;
            }
            // 在能力教學開始前最後蓋住的黑幕
            SoundManager.PlaySFX("hud_ingame_hint");
            BG.color = new Color(0, 0, 0, 0);
            #region 最後蓋住黑幕(centerMask)
            centerMask.gameObject.SetActive(true);
            // The tutorial box is moved to centerTrans before it is shown together with the first
            // localized text and the continue button.
            TutorialPanel.transform.position = centerTrans.transform.position;
            TutorialPanel.SetActive(true);
            TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Leo_Appear_Tutorial_1");
            continueButton.gameObject.SetActive(true);
            #endregion
            #region 等待第一個繼續按鈕點擊
            tutorialFlowStep = 0;
            // First of up to three click waits in this flow. Each one resets tutorialFlowStep, so
            // every step needs its own click.
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }
            #endregion

            #region 第一個繼續按鈕按完後
            SoundManager.PlaySFX("hud_ingame_hint");
            TutorialPanel.SetActive(false);
            continueButton.gameObject.SetActive(false);
            // 顯示LEO教學
            leoDefaultPanel.SetActive(true);
            #endregion
            #region 等第二個繼續按鈕按完
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }
            #endregion

            #region 第二個繼續按鈕按完
            // After the second click the mask is lifted and BG gets its original color back before
            // the branch below decides what follows.
            leoDefaultPanel.SetActive(false);
            BG.color = originalBgColor;
            centerMask.gameObject.SetActive(false);
            #endregion

            #region 這裡必須要依據是否有能力可學決定教學
            // Nonzero means the loop at the top found a matching ability.
            if (chooseAbilityId != 0)
            {
                // inAbilityTutorial stays true until the HUD controls are moved back further down.
                WorldManager.Instance.inAbilityTutorial = true;
                // The button is found by path under the HUD transform. Its parent is saved before
                // reparenting so that both the button and the hints can be returned to it.
                _abilityButton = hud.transform.Find("RightContainer/AbilityButton").gameObject;

                _abilityHints = hud.AbilityHint;
                _abilityButtonParent = _abilityButton.transform.parent.GetComponent<RectTransform>();
                #region 將Ability的提示和按鈕設定為Layer1, 否則會被擋住
                // One-argument SetParent keeps world positions, so the hints and button stay in
                // place while becoming children of this panel.
                _abilityHints.transform.SetParent(base.transform.GetComponent<RectTransform>());
                _abilityButton.transform.SetParent(base.transform.GetComponent<RectTransform>());
                #endregion

                SoundManager.PlaySFX("hud_ingame_hint");
                _abilityHints.SetActive(true);
                _abilityHints.transform.Find("arrow").gameObject.SetActive(true);
                // abilityTrans is not declared in this class; the box is placed at it before the
                // third text is shown.
                TutorialPanel.transform.position = abilityTrans.position;
                TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Leo_Appear_Tutorial_3");
                TutorialPanel.SetActive(true);

                // 教學需停止流程推動
                WorldManager.Instance.IsSequenceStart = false;
                // 開啟技能選單
                #region 等待開啟技能
                // if no Panel => wait
                // if has Panel => check active => wait for active
                while (UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) == null)
                {
                    yield return null;
                }

                // The as-cast gives null if the registered panel is not a Panel_AbilityMap, and
                // the activeSelf loop below would then throw.
                Panel_AbilityMap abilityPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_Ability) as Panel_AbilityMap;
                while (!abilityPanel.gameObject.activeSelf)
                {
                    yield return null;
                }
                #endregion

                BG.color = new Color(0, 0, 0, 0);
                // Raising this canvas to highestOrderIndex keeps the tutorial box and arrow drawn
                // above the ability panel that has just opened.
                GetComponent<Canvas>().sortingOrder = highestOrderIndex;

                // One frame passes before the box is hidden and the HUD controls are returned.
                yield return null;
                TutorialPanel.SetActive(false);
                // Text 4 is set while the box is hidden and becomes visible when the box reappears
                // next to the ability icon.
                TextTutorialContent.text = LocalizationManager.Instance.GetText("LOC_Leo_Appear_Tutorial_4");
                #region 改layer回去
                // Passing true keeps world positions, matching the one-argument SetParent used
                // when they were moved to this panel.
                _abilityHints.transform.SetParent(_abilityButtonParent, true);
                _abilityButton.transform.SetParent(_abilityButtonParent, true);
                _abilityHints.transform.Find("arrow").gameObject.SetActive(false);
                #endregion
                WorldManager.Instance.inAbilityTutorial = false;

                #region 等讀取資料的動畫播完
                while (abilityPanel.IsAnimPlaying())
                {
                    yield return null;
                }
                #endregion

                yield return null;
                // The tab for Leo's region opens only after the loading animation ends, and the
                // next loop waits for the tab animation before the ability is selected.
                abilityPanel.OnChooseTab(choosedRegionId, true);
                // 等待動畫
                while (abilityPanel.IsAnimPlaying())
                {
                    yield return null;
                }

                // OnSelectAbility returns the icon that the box is placed beside.
                AbilityIcon abilityIcon = abilityPanel.OnSelectAbility(chooseAbilityId);
                Vector3 newPos = abilityIcon.transform.position;
                SoundManager.PlaySFX("hud_ingame_hint");
                TutorialPanel.transform.position = abilityIcon.transform.position;
                // The box first takes the icon's world position and is then shifted in its
                // parent's space by 345 right and 70 up; an icon at local (100, 50) puts the box
                // at (445, 120).
                TutorialPanel.transform.localPosition += Vector3.right * 345f + Vector3.up * 70f;
                closeButton.gameObject.SetActive(true);
                TutorialPanel.SetActive(true);
                abilityArrow.SetActive(true);

                #region 等能力教學對話按鈕被按下
                tutorialFlowStep = 0;
                // Third wait, made while the close button and arrow are showing; the loop exits
                // once tutorialFlowStep is raised.
                while (tutorialFlowStep == 0)
                {
                    yield return null;
                }
                #endregion

                abilityArrow.SetActive(false);
                TutorialPanel.SetActive(false);
                BG.color = originalBgColor;
                closeButton.gameObject.SetActive(false);
                // The sorting order goes back to the value saved at the start, one frame before
                // ShowPanel is called for this panel's type.
                GetComponent<Canvas>().sortingOrder = originalPanelSortingOrder;
                yield return null;
                UIManager.Instance.ShowPanel(GetPanelType());
                // GAME_PAUSE is set after this panel's ShowPanel call, and only in the branch
                // where the ability step ran.
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
            } // 這裡必須要依據是否有能力可學決定教學
            else // Leo already learns all ability tree.
            {
                // With no matching ability, only IsSequenceStart is cleared and ShowPanel is
                // called, and the game state is not changed.
                WorldManager.Instance.IsSequenceStart = false;
                // 繼續劇情
                UIManager.Instance.ShowPanel(GetPanelType());
            }
            #endregion
        }


        /// <summary>
        /// 教學對話的流程
        /// </summary>
        protected IEnumerator COPTutorialFlow()
        {
            // 適應各個版本視角上的差異
            float xOffset = -5.5f;
            // xOffset is a sideways shift and yOffset a height above the helper point, both in
            // world units. The loop looks only at the first COP_VOTE reaction in
            // activeReactionList and stops there.
            float yOffset = 5.3f;
            for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; ++i)
            {
                WorldReactionData reactiondata = WorldManager.Instance.activeReactionList[i];

                if (reactiondata.type == WorldReactionType.COP_VOTE)
                {
                    if (CharacterManager.Instance.Leo.StaySourceId == reactiondata.holdCityId)
                    {
                        xOffset = -5.5f;
                        yOffset = 5.3f;
                    }
                    break;
                }
            }

            // A temporary GameObject computes the camera target. It sits at flowTransform, turns
            // to face EarthCenterPosition, then moves xOffset along its own x axis, so with -5.5
            // it ends 5.5 units to its left while facing the earth center.
            GameObject newPos = new GameObject();
            newPos.transform.position = flowTransform.position;
            newPos.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
            newPos.transform.Translate(new Vector3(xOffset, 0, 0), Space.Self);


            // The helper lives across this click wait and is destroyed only after the camera call
            // below.
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }
            SoundManager.PlaySFX("hud_ingame_popdown");
            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Clear();
            WorldManager.Instance.tutorialLayoutOrder.Add(15);
            Panel_TutorialHint hint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
            WorldManager.Instance.maxTutorialLayout--;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);

            // Vector3.up is world up, not the helper's own up, so yOffset raises the target along
            // the world y axis.
            CameraControl.Instance.SetCameraLookAt(newPos.transform.position + Vector3.up * yOffset, CameraControl.Instance.MinSize);
            GameObject.Destroy(newPos.gameObject);
        }

        /// <summary>
        /// 教學對話的流程
        /// </summary>
        protected IEnumerator GATutorialFlow()
        {
            // Same click-then-hint pattern as COPTutorialFlow, with order index 10 and no helper
            // object.
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }
            SoundManager.PlaySFX("hud_ingame_popdown");
            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Clear();
            WorldManager.Instance.tutorialLayoutOrder.Add(10);
            Panel_TutorialHint hint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
            WorldManager.Instance.maxTutorialLayout--;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);

            // The camera aims 5.5 units above flowTransform along world up, at minimum size.
            CameraControl.Instance.SetCameraLookAt(flowTransform.position + Vector3.up * 5.5f, CameraControl.Instance.MinSize);
        }

        /// <summary>
        /// 教學對話的流程
        /// </summary>
        protected IEnumerator RRTutorialFlow()
        {
            // Matches GATutorialFlow except that order index 9 is added.
            tutorialFlowStep = 0;
            while (tutorialFlowStep == 0)
            {
                yield return null;
            }
            SoundManager.PlaySFX("hud_ingame_popdown");
            WorldManager.Instance.maxTutorialLayout++;
            WorldManager.Instance.tutorialLayoutOrder.Clear();
            WorldManager.Instance.tutorialLayoutOrder.Add(9);
            Panel_TutorialHint hint = UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint, true, true) as Panel_TutorialHint;
            WorldManager.Instance.maxTutorialLayout--;
            UIManager.Instance.ShowPanel(GetPanelType(), false, false);

            CameraControl.Instance.SetCameraLookAt(flowTransform.position + Vector3.up * 5.5f, CameraControl.Instance.MinSize);
        }

        public override void OnClickOk()
        {
            // For the listed types the click only plays a sound and adds one to tutorialFlowStep,
            // so a waiting coroutine resumes next frame and the panel is not hidden here. Any
            // other type, including AUTO_DISASTER, CCS_FIRST_APPEAR and SHOW_DISASTER_BUTTON, goes
            // to HidePanelNormally.
            switch (tutorialType)
            {
                // 這邊暫時讓海水高漲的部份可以保持在時間暫停的狀態
                case TutorialType.ICEMELT_GREENLAND:
                case TutorialType.ICELMELT_SOUTHPOLE:
                case TutorialType.COP_APPEAR:
                case TutorialType.GOVERNMENT_ACTION_APPEAR:
                case TutorialType.REGION_REQUIREMENT_APPEAR:
                case TutorialType.LEO_APPEAR:
                case TutorialType.LEO_RUMOR:
                case TutorialType.LEO_BUILD_LAB:
                    SoundManager.PlaySFX("ui_general_click");
                    // This is an increment, not a set to 1. The waits only test for 0, so two
                    // clicks in one frame still end just one wait, because the next wait resets
                    // the step first.
                    tutorialFlowStep++;
                    break;
                default:
                    HidePanelNormally();
                    break;
            }
        }
    }
}
