/*
 * Shows the panel for an active COP world reaction. It finds the first active reaction of a COP
 * type and fills the title, subtitle and countdown from localized text. For a vote reaction it
 * also draws one awareness bar per region, moves a red mask to the required awareness level and
 * shows the vote result. Awake caches every child widget by path once, and OnEnable and Update
 * both call UpdatePanel, which hides the whole panel when no COP reaction is active. SetBarInform
 * maps a region id to its cached widgets, and only ids 1 to 6 have widgets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Assets.Script.Manager;
using Assets.Script.Localization;
using Assets.Script.Manager.General;

namespace Assets.Script.UI
{
    /// <summary>
    /// Region widgets are kept as separate numbered fields rather than arrays, so adding a region
    /// means adding fields, adding lookups in Awake and adding a case in SetBarInform.
    /// </summary>
    public class Panel_COP : MonoBehaviour
    {
        private Text titleText;
        private Text subTitle;
        private Text resultText;
        private Text resultBgText;
        private Text timeText;
        // 区域意识条
        private Image awarenessBarProgress_1;
        /// <summary>
        /// Each numbered condition image is filled up to the lesser of the region's awareness and
        /// the required level; see UpdatePanel.
        /// </summary>
        private Image conditionBarProgress_1;
        /// <summary>
        /// Each yes marker shows when its region meets the required awareness, and the matching no
        /// marker shows otherwise; both are hidden for a destroyed region.
        /// </summary>
        private GameObject positiveText_1;
        private GameObject negtiveText_1;

        private Image awarenessBarProgress_2;
        private Image conditionBarProgress_2;
        private GameObject positiveText_2;
        private GameObject negtiveText_2;

        private Image awarenessBarProgress_3;
        private Image conditionBarProgress_3;
        private GameObject positiveText_3;
        private GameObject negtiveText_3;

        private Image awarenessBarProgress_4;
        private Image conditionBarProgress_4;
        private GameObject positiveText_4;
        private GameObject negtiveText_4;

        private Image awarenessBarProgress_5;
        private Image conditionBarProgress_5;
        private GameObject positiveText_5;
        private GameObject negtiveText_5;

        private Image awarenessBarProgress_6;
        private Image conditionBarProgress_6;
        private GameObject positiveText_6;
        private GameObject negtiveText_6;
        
        // 区域瓶子状态
        private GameObject aliveIcon_1;
        private GameObject aliveIcon_2;
        private GameObject aliveIcon_3;
        private GameObject aliveIcon_4;
        private GameObject aliveIcon_5;
        private GameObject aliveIcon_6;
        /// <summary>
        /// Dead icons replace the alive icons of the same number when that region is destroyed.
        /// </summary>
        private GameObject deadIcon_1;
        private GameObject deadIcon_2;
        private GameObject deadIcon_3;
        private GameObject deadIcon_4;
        private GameObject deadIcon_5;
        private GameObject deadIcon_6;
        /// <summary>
        /// Holds the TimeManager game time read in OnEnable; Update refreshes the panel whenever
        /// the current game time differs from it, and OnEnable is the only place that writes it.
        /// </summary>
        private int previousGameTime;

        // 色条
        // 红色背景遮罩
        private GameObject redBgObj;
        // 先固定好起始和终止的坐标位置
        public float startBgX = -37;
        /// <summary>
        /// These are the mask's local x at 0 and at 100 percent required awareness, and the mask
        /// moves linearly between them; as public fields they can be overridden in the Unity
        /// inspector.
        /// </summary>
        public float endBgX = 150;

        /// <summary>
        /// Every widget is looked up by child path once; if a child is renamed, FindChild returns
        /// null and the chained GetComponent or gameObject access throws here.
        /// </summary>
        void Awake()
        {
            // 选票结果
            titleText = transform.FindChild("Title/Text").GetComponent<Text>();
            subTitle = transform.FindChild("Subtitle/Text").GetComponent<Text>();
            resultText = transform.FindChild("Result/Text").GetComponent<Text>();
            resultBgText = transform.FindChild("Result/Text_Bg").GetComponent<Text>();
            timeText = transform.FindChild("time/Text").GetComponent<Text>();
            // 红色背景
            redBgObj = transform.FindChild("BackImg_Red_Mask/BackImg_Red").gameObject;
            // 区域投票
            awarenessBarProgress_1 = transform.FindChild("Bars/AwarenessStats_1/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_1 = transform.FindChild("Bars/AwarenessStats_1/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_1 = transform.FindChild("Bars/AwarenessStats_1/Text_yes").gameObject;
            negtiveText_1 = transform.FindChild("Bars/AwarenessStats_1/Text_no").gameObject;
            aliveIcon_1 = transform.FindChild("Bars/AwarenessStats_1/Icon/Foreground").gameObject;
            deadIcon_1 = transform.FindChild("Bars/AwarenessStats_1/Icon/DeadForground").gameObject;
            
            awarenessBarProgress_2 = transform.FindChild("Bars/AwarenessStats_2/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_2 = transform.FindChild("Bars/AwarenessStats_2/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_2 = transform.FindChild("Bars/AwarenessStats_2/Text_yes").gameObject;
            negtiveText_2 = transform.FindChild("Bars/AwarenessStats_2/Text_no").gameObject;
            aliveIcon_2 = transform.FindChild("Bars/AwarenessStats_2/Icon/Foreground").gameObject;
            deadIcon_2 = transform.FindChild("Bars/AwarenessStats_2/Icon/DeadForground").gameObject;

            awarenessBarProgress_3 = transform.FindChild("Bars/AwarenessStats_3/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_3 = transform.FindChild("Bars/AwarenessStats_3/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_3 = transform.FindChild("Bars/AwarenessStats_3/Text_yes").gameObject;
            negtiveText_3 = transform.FindChild("Bars/AwarenessStats_3/Text_no").gameObject;
            aliveIcon_3 = transform.FindChild("Bars/AwarenessStats_3/Icon/Foreground").gameObject;
            deadIcon_3 = transform.FindChild("Bars/AwarenessStats_3/Icon/DeadForground").gameObject;

            awarenessBarProgress_4 = transform.FindChild("Bars/AwarenessStats_4/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_4 = transform.FindChild("Bars/AwarenessStats_4/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_4 = transform.FindChild("Bars/AwarenessStats_4/Text_yes").gameObject;
            negtiveText_4 = transform.FindChild("Bars/AwarenessStats_4/Text_no").gameObject;
            aliveIcon_4 = transform.FindChild("Bars/AwarenessStats_4/Icon/Foreground").gameObject;
            deadIcon_4 = transform.FindChild("Bars/AwarenessStats_4/Icon/DeadForground").gameObject;

            awarenessBarProgress_5 = transform.FindChild("Bars/AwarenessStats_5/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_5 = transform.FindChild("Bars/AwarenessStats_5/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_5 = transform.FindChild("Bars/AwarenessStats_5/Text_yes").gameObject;
            negtiveText_5 = transform.FindChild("Bars/AwarenessStats_5/Text_no").gameObject;
            aliveIcon_5 = transform.FindChild("Bars/AwarenessStats_5/Icon/Foreground").gameObject;
            deadIcon_5 = transform.FindChild("Bars/AwarenessStats_5/Icon/DeadForground").gameObject;

            awarenessBarProgress_6 = transform.FindChild("Bars/AwarenessStats_6/Bar/FillAmount").GetComponent<Image>();
            conditionBarProgress_6 = transform.FindChild("Bars/AwarenessStats_6/Bar/FillAmount_condition").GetComponent<Image>();
            positiveText_6 = transform.FindChild("Bars/AwarenessStats_6/Text_yes").gameObject;
            negtiveText_6 = transform.FindChild("Bars/AwarenessStats_6/Text_no").gameObject;
            aliveIcon_6 = transform.FindChild("Bars/AwarenessStats_6/Icon/Foreground").gameObject;
            deadIcon_6 = transform.FindChild("Bars/AwarenessStats_6/Icon/DeadForground").gameObject;

            // 如果当前场景为scenario2
            if(Assets.Script.Manager.General.SceneManager.Instance.GetCurrentSceneType == ESceneType.SCENARIO2)
            {
                // In scenario 2 the vote parts (red mask, bars and result) are hidden, and the
                // title, subtitle, time and background are re-laid out for a smaller panel.
                transform.FindChild("BackImg_Red_Mask").gameObject.SetActive(false);
                transform.FindChild("Bars").gameObject.SetActive(false);
                transform.FindChild("Result").gameObject.SetActive(false);

                // 调整文本的位置
                transform.FindChild("Title").localPosition = new Vector3(5.0f, 145.0f, 0.0f);
                transform.FindChild("Subtitle").localPosition = new Vector3(5.0f, 65.0f, 0.0f);
                transform.FindChild("time").localPosition = new Vector3(0.0f, -122.0f, 0.0f);

                // Sets the background to width 420 and height 450; sizeDelta is a Vector2, so the
                // Vector3 is converted and its zero z is dropped.
                transform.FindChild("BackImg").GetComponent<RectTransform>().sizeDelta = new Vector3(420,450);
            }
        }

        void OnEnable()
        {
            // UpdatePanel runs first and may deactivate this object when no COP reaction is
            // active; the game time is recorded afterwards as the baseline that Update compares
            // against.
            UpdatePanel();
            previousGameTime = TimeManager.Instance.gameTime;
        }

        void Update()
        {
            // Refreshes only when the game time differs from the value recorded in OnEnable.
            if (previousGameTime != TimeManager.Instance.gameTime)
            {
                UpdatePanel();
            }
        }

        // 当关于cop的反应生效的时候，会出来panel 提示这些反应的后果
        private void UpdatePanel()
        {
            // Scans the active reactions in list order and keeps the first one of type COP_VOTE or
            // COP_SCENARIO3, so later COP reactions are not shown.
            WorldReactionData activeCOPReaction = null;
            for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++)
            {
                if ((WorldManager.Instance.activeReactionList[i].type == WorldReactionType.COP_VOTE) || WorldManager.Instance.activeReactionList[i].type == WorldReactionType.COP_SCENARIO3)
                {
                    activeCOPReaction = WorldManager.Instance.activeReactionList[i];
                    break;
                }
            }

            // With no COP reaction active the panel deactivates itself, which also stops Update;
            // the texts keep their last values until the next refresh.
            if (activeCOPReaction == null)
            {
                // 如果除了cop的panle则关闭此页面
                this.gameObject.SetActive(false);
                return;
            }

            // 特殊第三关
            if (activeCOPReaction.type == WorldReactionType.COP_SCENARIO3)
            {
                titleText.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_title");
                
                // A region id of 0 picks the general scenario 3 description. Any other id is
                // appended to the abbreviation key, so id 3 gives LOC_UI_Ability_Tab_Abbr_3, and
                // that text fills the description's placeholder. This branch leaves the bars, red
                // mask and result unchanged.
                if (activeCOPReaction.reduceCarbonRegionId == 0)
                {
                    subTitle.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_Description_Scenario3_2");
                }
                else
                {
                    subTitle.text = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_Description_Scenario3_1"), LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_Abbr_" + activeCOPReaction.reduceCarbonRegionId));
                }
            }
            else
            {
                // 如果有cop的panel
                if (activeCOPReaction.banFlag == 1)
                {
                    // A banFlag of 1 selects the ban agenda text and any other value selects the
                    // restrict text; both insert the localized group name.
                    titleText.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_title");
                    subTitle.text = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_agenda_ban"),
                                                  LocalizationManager.Instance.GetText(activeCOPReaction.locGroupName));
                }
                else
                {
                    titleText.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_title");
                    subTitle.text = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_agenda_restrict"),
                                                  LocalizationManager.Instance.GetText(activeCOPReaction.locGroupName));
                }

                // voteCount counts living regions at or above the required level, and totalRegion
                // counts all living regions; both are floats so the ratio below is not integer
                // division.
                float voteCount = 0;
                float totalRegion = 0;
                // completeAwareness is a percentage, so 60 becomes 0.6, which matches the 0 to 1
                // range used for fillAmount.
                float completAware = activeCOPReaction.completeAwareness / 100f;
                
                // 根据完成意识计算红色背景移动程度
                Vector3 redPos = redBgObj.transform.localPosition;
                // The mask moves linearly; with the default ends and 60 percent, x = -37 + (150 -
                // (-37)) * 0.6 = 75.2.
                redPos.x = startBgX + (endBgX - startBgX) * completAware;
                redBgObj.transform.localPosition = redPos;

                // Visits every region in the dictionary, but only living regions are counted in
                // the vote.
                foreach (Data.Region region in WorldManager.Instance.GetRegionDictionary().Values)
                {
                    // 获取区域控件
                    Image fillAmount = null;
                    Image fillAmountCondition = null;
                    GameObject yesText = null;
                    GameObject noText = null;
                    GameObject aliveIcon = null;
                    GameObject deadIcon = null;

                    // Fills the six refs with the cached widgets for this region id; an id outside
                    // 1 to 6 leaves them null.
                    SetBarInform(region.regionId, ref fillAmount, ref fillAmountCondition, ref yesText, ref noText, ref aliveIcon, ref deadIcon);
                    // 如果区域没被毁灭
                    if (!region.GetRegionDestroyed())
                    {
                        totalRegion++;
                        aliveIcon.SetActive(true);
                        deadIcon.SetActive(false);

                        // Awareness is read as a 0 to 1 fraction and drawn directly as the bar
                        // fill.
                        float regionAware = region.GetAwarenessPercent;
                        fillAmount.fillAmount = regionAware;

                        // 设置条的状态数量
                        if (completAware < regionAware)
                            fillAmountCondition.fillAmount = completAware;
                        else
                            fillAmountCondition.fillAmount = regionAware;

                        // The condition fill set just above is the smaller of the region's
                        // awareness and the required level: 0.8 against 0.6 fills 0.6, and 0.4
                        // against 0.6 fills 0.4. A region exactly at the level counts as a yes
                        // vote.
                        if (regionAware >= (activeCOPReaction.completeAwareness / 100f))
                        {
                            // 看区域有没有达到要求
                            voteCount++;
                            yesText.SetActive(true);
                            noText.SetActive(false);
                        }
                        else
                        {
                            yesText.SetActive(false);
                            noText.SetActive(true);
                        }
                    }
                    else
                    {
                        // 如果区域被摧毁了，判断区域失败
                        aliveIcon.SetActive(false);
                        deadIcon.SetActive(true);
                        // A destroyed region shows empty bars and neither marker, and it is left
                        // out of both counts.
                        fillAmount.fillAmount = 0;
                        fillAmountCondition.fillAmount = 0;
                        yesText.SetActive(false);
                        noText.SetActive(false);
                    }
                }

                // At least half of the living regions must vote yes, so 3 of 6 gives 0.5 and
                // passes, while 2 of 5 gives 0.4 and fails. If every region is destroyed, 0/0 is
                // NaN, the comparison is false and the negative result shows.
                if (voteCount / totalRegion >= 0.5f)
                {
                    resultText.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_Vote_Positive").ToUpper();
                    resultText.color = new Color(0.1f, 0.65f, 0.8f);
                }
                else
                {
                    resultText.text = LocalizationManager.Instance.GetText("LOC_WorldReaction_Vote_Negative").ToUpper();
                    resultText.color = new Color(0.79f, 0.05f, 0.05f);
                }
                // The background text copies both the text and the color of the result.
                resultBgText.text = resultText.text;
                resultBgText.color = resultText.color;
            }

            // Runs for both reaction types; the countdown turn count fills the localized
            // placeholder.
            timeText.text = string.Format(LocalizationManager.Instance.GetText("LOC_WorldReaction_COP_countdown"), activeCOPReaction.countdownTurn);
        }

        // 根据地区的块数来分区修改数值
        private void SetBarInform(int regionId, ref Image fillAmount, ref Image fillAmountCondition, ref GameObject yesText, ref GameObject noText, ref GameObject aliveIcon, ref GameObject deadIcon)
        {
            // Returns a region's cached widget set by writing through the ref parameters; an id
            // with no case leaves the caller's refs with the values passed in.
            switch (regionId)
            {
                case 1:
                    fillAmount = awarenessBarProgress_1;
                    fillAmountCondition = conditionBarProgress_1;
                    yesText = positiveText_1;
                    noText = negtiveText_1;
                    aliveIcon = aliveIcon_1;
                    deadIcon = deadIcon_1;
                    break;
                case 2:
                    fillAmount = awarenessBarProgress_2;
                    fillAmountCondition = conditionBarProgress_2;
                    yesText = positiveText_2;
                    noText = negtiveText_2;
                    aliveIcon = aliveIcon_2;
                    deadIcon = deadIcon_2;
                    break;
                case 3:
                    fillAmount = awarenessBarProgress_3;
                    fillAmountCondition = conditionBarProgress_3;
                    yesText = positiveText_3;
                    noText = negtiveText_3;
                    aliveIcon = aliveIcon_3;
                    deadIcon = deadIcon_3;
                    break;
                case 4:
                    fillAmount = awarenessBarProgress_4;
                    fillAmountCondition = conditionBarProgress_4;
                    yesText = positiveText_4;
                    noText = negtiveText_4;
                    aliveIcon = aliveIcon_4;
                    deadIcon = deadIcon_4;
                    break;
                case 5:
                    fillAmount = awarenessBarProgress_5;
                    fillAmountCondition = conditionBarProgress_5;
                    yesText = positiveText_5;
                    noText = negtiveText_5;
                    aliveIcon = aliveIcon_5;
                    deadIcon = deadIcon_5;
                    break;
                case 6:
                    fillAmount = awarenessBarProgress_6;
                    fillAmountCondition = conditionBarProgress_6;
                    yesText = positiveText_6;
                    noText = negtiveText_6;
                    aliveIcon = aliveIcon_6;
                    deadIcon = deadIcon_6;
                    break;
                default:
                    break;
            }
        }
    }
}
