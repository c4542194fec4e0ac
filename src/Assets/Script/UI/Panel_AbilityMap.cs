/*
 * Shows the ability tree as a draggable map of icons split into six tabs, lets the player select
 * an ability, previews its effect on gauge bars, and learns or unlearns it through AbilityManager.
 * OnShowPanel first rebuilds a per-region awareness snapshot in regionAwarenessDic. On the first
 * open it then builds icons, lines, arrows, tab markers and bars through _initialize. It then
 * picks a tab from the selected region and refreshes everything. Selecting an icon stores
 * _selectedIcon, and _UpdateActiveButton reads it together with the snapshot to fill the bars and
 * set up the learn button. OnClickActiveButton changes the ability, adjusts the snapshot locally
 * and refreshes. While an iTween runs on MainPanel, IsAnimPlaying makes the click handlers return
 * early. On hide, time may resume and the camera may turn to the region of an ability learnt
 * during the visit.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Manager;
using AssemblyCSharp;
using Assets.Script.Data;
using Assets.Script.Utilities;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync.JsonManager;
using Assets.Script.Localization;
using Assets.Script.Cameras;

namespace Assets.Script.UI
{
    /// <summary>
    /// Most members are protected or virtual so a derived panel can change how the tab is chosen,
    /// how the map is built and how bars are filled. The state that ties the methods together is
    /// _selectedIcon, currentIndex and regionAwarenessDic.
    /// </summary>
    public class Panel_AbilityMap : UIPanelBase
    {
        public int defaultAbilityId = 107;
        /// <summary>
        /// _initialize instantiates one copy for each ability that has a numbered layout child
        /// under IconNode.
        /// </summary>
        public AbilityIcon PrefabIcon;
        /// <summary>
        /// Each icon gets one line copy with the same ability id, kept in _LineDic.
        /// </summary>
        public AbilityLine PrefabLine;
        /// <summary>
        /// Icon animation containers are reparented here. Update copies MainPanel's local position
        /// onto it each frame so the effects follow the map while it is dragged or tweened.
        /// </summary>
        public GameObject VfxContainer;
        /// <summary>
        /// Template for the map background. _initialize places a copy inside MainPanel, and only
        /// that copy receives the background drag events.
        /// </summary>
        public GameObject abilityTableBg;
        /// <summary>
        /// Templates for the tab centre markers. Element i belongs to tab i + 1, and the inactive
        /// copies are what the drag code tests against centerObj.
        /// </summary>
        public List<GameObject> tab_center_points;
        /// <summary>
        /// Its rectangle is the target area during a drag: the first other tab whose centre falls
        /// inside it becomes the current tab.
        /// </summary>
        public GameObject centerObj;
        /// <summary>
        /// Each child is a layout slot. Its child named "text" holds an ability id written as
        /// digits, and that id decides which icon is placed at the slot.
        /// </summary>
        public GameObject IconNode;
        /// <summary>
        /// Read only for abilities that have no numbered slot under IconNode, where it is indexed
        /// by the ability's UiPosition.
        /// </summary>
        public List<Transform> IconTrans;
        /// <summary>
        /// Templates for arrows. They are copied into MainPanel inactive, and the list may be null.
        /// </summary>
        public List<Transform> ArrowTrans;
        [HideInInspector]
        public Dictionary<int, Transform> iconTransDic = new Dictionary<int, Transform>();
        public Material GreyMaterial;
        public GameObject NerfWarningText;
        public GameObject MediaWarningText;
        public GameObject buffDebuffWarningObj;
        public Text buffDebuffWarningText;
        public GameObject requirementHintText;
        public Button ActiveButton;

        /// <summary>
        /// Highlight images for tabs 1 to 6. InitialButtonState hides all six, and
        /// _SetPageDefaultDisplay then shows the one for currentIndex.
        /// </summary>
        public Image FirstSelected;
        public Image SecondSelected;
        public Image ThirdSelected;
        public Image FourthSelected;
        public Image FifthSelected;
        public Image SixthSelected;
        public GameObject MainPanel;

        //Images
        public Image ContinentImg;
        /// <summary>
        /// Shown only for IMPORT_EXPORT abilities, using the sprite for the import region.
        /// ContinentImg and this image are both hidden on every tab change.
        /// </summary>
        public Image ExportContinentImg;

        //Positions
        [SerializeField]
        private List<Vector3> PanelPositions;
        [SerializeField]
        protected List<Sprite> ContinentSprites;

        //texts
        public Text TitleText;
        public Text DescriptionText;
        public Text DescriptionText2;
        /// <summary>
        /// Shows DarkForcePoints as text and is refreshed by _RefreshAllDisplay.
        /// </summary>
        public Text DFPText;
        public Text ButtonText_First;
        public Text ButtonText_Second;
        public Text ButtonText_Third;
        public Text ButtonText_Fourth;
        public Text ButtonText_Fifth;
        public Text ButtonText_Sixth;

        //Bars
        [HideInInspector]
        public bool CanShowLeo;
        [HideInInspector]
        public bool CanShowAwareness;
        /// <summary>
        /// The three bar backgrounds are found by path in _initialize and stay null if absent. One
        /// serves bars 0–1, one bars 2–4 and one bars 5–7.
        /// </summary>
        protected GameObject BarBackground_0_2;
        protected GameObject BarBackground_3_4;
        protected GameObject BarBackground_5_7;
        [HideInInspector]
        public List<Transform> BarTransList;
        /// <summary>
        /// The value and preview lists only receive entries for bars that exist, so their indices
        /// match BarTransList only while every Bar_n child is present.
        /// </summary>
        protected List<Image> BarValueList;
        protected List<Image> BarPValueList;
        /// <summary>
        /// The gray overlay lists get a null entry wherever a bar lacks the overlay child, which
        /// keeps them the same length as the existing bars.
        /// </summary>
        protected List<Transform> BarAwarenessGrayTransList;
        protected List<Image> BarAwarenessGrayIconList;
        protected List<Image> BarAwarenessGrayFillAmountList;

        /// <summary>
        /// Markers on the profit bar, the carbon bar and the button's price. They are turned on
        /// when the current world reaction modifies the selected ability.
        /// </summary>
        private GameObject nerf_bar_1;
        private GameObject nerf_bar_2;
        protected GameObject nerf_price;

        /// <summary>
        /// True only while OnShowPanel is choosing the opening tab. OnClickTab checks it to skip
        /// the tab sound.
        /// </summary>
        private bool firstEnterPanel = false;

        /// <summary>
        /// The drag anchors: the map's local position and the mouse position captured at drag
        /// start. Each drag step measures from them, not from the previous step.
        /// </summary>
        protected Vector3 panelStartPosition;
        private Vector3 mouseStartPosition;

        [SerializeField]
        public Color deselectColor;
        [SerializeField]
        public Color normalColor;

        public Text PageNameText;

        /// <summary>
        /// Null means nothing is selected. _UpdateActiveButton, _ShowPageBars and SelectedAbilityId
        /// each branch on that.
        /// </summary>
        protected AbilityIcon _selectedIcon;
        /// <summary>
        /// Keyed by ability id, the same value as each icon's ID.
        /// </summary>
        protected Dictionary<int, AbilityIcon> _viewDic = new Dictionary<int, AbilityIcon>();
        protected Dictionary<int, AbilityLine> _LineDic = new Dictionary<int, AbilityLine>();
        protected List<AbilityArrow> _arrowList = new List<AbilityArrow>();
        /// <summary>
        /// Region ids in the order they were first added by _InsertLastLearnAbilityByRegionId
        /// during one visit. OnShowPanel clears it, and OnHidePanel reads its last entry.
        /// </summary>
        private List<int> _lastLearnAbilityBelongRegionList = new List<int>();
        /// <summary>
        /// The current tab, 1 to 6, and -1 before any tab is chosen. Code that reads
        /// PanelPositions[currentIndex - 1] needs a value of at least 1.
        /// </summary>
        protected int currentIndex = -1;

        /// <summary>
        /// Inactive tab centre copies inside MainPanel, so they move with the map. Element i is tab
        /// i + 1.
        /// </summary>
        protected List<GameObject> tab_center_list;
        protected int maxBarCount = 8;


        /// <summary>
        /// Drag bounds: the bounding box of PanelPositions widened by X_offset and Y_offset. For
        /// example, x positions from -500 to 300 with an offset of 20 clamp x to the range -520 to
        /// 320.
        /// </summary>
        private float minLocalX;
        private float maxLocalX;
        private float minLocalY;
        private float maxLocalY;
        public float X_offset = 20;
        public float Y_offset = 20;

        /// <summary>
        /// Awareness per region used for previews. OnShowPanel rebuilds it from the world, and
        /// learning an ability adjusts it at once without waiting for the world to update.
        /// </summary>
        protected Dictionary<int, float> regionAwarenessDic = new Dictionary<int, float>();

        /// <summary>
        /// Markers and the condition fill on bar 2. The _rumor copies are the same parts on bar 3,
        /// and UpdateWorldReactionMark sets both.
        /// </summary>
        private GameObject worldReactionMark;
        private GameObject copMark;
        private Image wCondtion;
        private GameObject worldReactionMark_rumor;
        private GameObject copMark_rumor;
        private Image wCondtion_rumor;

        /// <summary>
        /// Returns the same list instance, not a copy, so callers see later changes.
        /// </summary>
        public List<int> LastLearnAbilityBelongRegionList
        {
            get
            {
                return _lastLearnAbilityBelongRegionList;
            }
        }

        /// <summary>
        /// The values of the two flags as last seen. _PlayAnimation compares the current flags
        /// against them to detect a change, and OnHidePanel saves them.
        /// </summary>
        private bool originalShowLeo;
        private bool originalShowAwareness;
        [SerializeField]
        protected List<int> initUnlockAbilityList;

        /// <summary>
        /// Keeps VfxContainer aligned with MainPanel; the position is written only when it differs.
        /// </summary>
        private void Update()
        {
            if(VfxContainer.transform.localPosition != MainPanel.transform.localPosition)
                VfxContainer.transform.localPosition = MainPanel.transform.localPosition;
        }

        private void FixedUpdate()
        {
            // Popup replays are checked on the fixed timestep.
            _PlayAnimation();
        }

        public override UIPanelType GetPanelType()
        {
            return UIPanelType.InGame_Ability;
        }

        public override UITimeType GetTimeType()
        {
            return UITimeType.StopGame;
        }

        /// <summary>
        /// Rebuilds the awareness snapshot, builds the map on the first open, chooses a tab,
        /// refreshes the icons, lines, arrows and button, and then sets the game state from
        /// GetTimeType.
        /// </summary>
        public override void OnShowPanel()
        {
            firstEnterPanel = true;
            regionAwarenessDic.Clear();
            foreach (KeyValuePair<int, Region> item in WorldManager.Instance.GetRegionDictionary())
            {
                // Awareness is the region's research awareness plus its potential awareness, or 0
                // once the region is destroyed. For example, 30 + 5 gives 35. Add would throw if
                // the dictionary returned the same key twice.
                float awareness = item.Value.GetRegionResearchAwarenessPoints();
                if (item.Value.GetRegionDestroyed())
                    awareness = 0f;
                else
                    awareness += item.Value.PotentialAwareness;
               
                regionAwarenessDic.Add(item.Key, awareness);
            }

            int selectIndex = -1; ;
            // _viewDic is empty only before the first build, so _initialize runs once for the
            // panel's lifetime. The first open starts on tab 1 unless a region is selected.
            if (_viewDic.Count == 0)
            {
                _initialize();
                _UpdateShowIconLimitation();
                selectIndex = 1;
            }
            // Region ids double as tab numbers. The selected region picks the tab; 0 (nothing
            // selected) keeps tab 1 on the first open; otherwise it, like any value outside 1..6,
            // falls to default and leaves the tab and panel position as they were.
            int chosenIndex = ChooseIndex();
            if (chosenIndex != 0) selectIndex = chosenIndex;

            // -1 means this is not the first open and no region is selected, so the map stays
            // where it was left.
            if (selectIndex != -1)
            {
                switch (selectIndex)
                {
                    case 1:
                        this.MainPanel.transform.localPosition = PanelPositions[0];
                        OnChooseTab(1);
                        break;
                    case 2:
                        this.MainPanel.transform.localPosition = PanelPositions[1];
                        OnChooseTab(2);
                        break;
                    case 3:
                        this.MainPanel.transform.localPosition = PanelPositions[2];
                        OnChooseTab(3);
                        break;
                    case 4:
                        this.MainPanel.transform.localPosition = PanelPositions[3];
                        OnChooseTab(4);
                        break;
                    case 5:
                        this.MainPanel.transform.localPosition = PanelPositions[4];
                        OnChooseTab(5);
                        break;
                    case 6:
                        this.MainPanel.transform.localPosition = PanelPositions[5];
                        OnChooseTab(6);
                        break;
                    default:
                        break;
                }
            }
            // Cleared before the refresh so that later tab clicks play their sound.
            firstEnterPanel = false;
            // Run again on every open, because Leo's moving time and the tutorial state can change
            // between visits.
            _UpdateShowIconLimitation();
            _RefreshAllDisplay();
            _UpdateActiveButton();

            // Cleared after _initialize, so the regions that _InitDefaultUnlockAbility registers
            // on the first build are dropped and only abilities learnt during this visit count on
            // hide.
            _lastLearnAbilityBelongRegionList.Clear();

            // This class returns StopGame, so opening the panel pauses the game. The other cases
            // serve an override of GetTimeType.
            UITimeType timetype = GetTimeType();
            switch (timetype)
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

        /// <summary>
        /// Saves the flags, may resume time, and points the camera at the last region added to
        /// _lastLearnAbilityBelongRegionList.
        /// </summary>
        public override void OnHidePanel()
        {
            // Saving the flags here means the next open replays popups only if
            // _UpdateShowIconLimitation changes a flag.
            originalShowLeo = CanShowLeo;
            originalShowAwareness = CanShowAwareness;

            UITimeType timetype = GetTimeType();
            // Time resumes only if UIManager does not report that time must stay stopped.
            if (timetype == UITimeType.StopGame && !UIManager.Instance.NeedStopTime())
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }

            // The list keeps first-insertion order, so the last entry is the most recently added
            // new region. For example, learning in regions 2, 3 and then 2 again leaves [2, 3],
            // and the camera targets region 3.
            if (_lastLearnAbilityBelongRegionList.Count > 0)
            {
                Region lastLearnAbilityRegion = WorldManager.Instance.GetRegionDictionary()[_lastLearnAbilityBelongRegionList[_lastLearnAbilityBelongRegionList.Count - 1]];
                var pos = lastLearnAbilityRegion.linkPointObject.transform.position;
                Vector2 pos2 = (Vector2)CameraControl.Instance.targetCamera.WorldToScreenPoint(pos);
                var centerToLocation = lastLearnAbilityRegion.linkPointObject.transform.position - CameraControl.Instance.EarthCenterPosition;
                var centerToCamera = CameraControl.Instance.cameraContainer.transform.position - CameraControl.Instance.EarthCenterPosition;
                var angle = Vector3.Angle(centerToCamera, centerToLocation);
                // The angle limit shrinks as the field of view grows. It is 82 at MinSize and 67
                // at MaxSize, so the recentre threshold of s × 0.6 runs from 49.2 down to 40.2
                // degrees.
                var s = 82 - (CameraControl.Instance.targetCamera.fieldOfView - CameraControl.Instance.MinSize) / (CameraControl.Instance.MaxSize - CameraControl.Instance.MinSize) * 15;

                // The camera is moved when the region's link point is too far round the globe from
                // the camera, more than 40 px past either side of the screen, or more than 60 px
                // below it.
                if (angle > s * 0.6f || pos2.x > Screen.width + 40f || pos2.x < -40f || pos2.y < -60f)
                {
                    CameraControl.Instance.SetCameraLookEarthPosition(lastLearnAbilityRegion.linkPointObject.transform.position, CameraControl.Instance.targetCamera.fieldOfView);
                }
                // Selecting the region also makes ChooseIndex open that region's tab next time.
                WorldManager.Instance.SetCurrentSelectRegion(lastLearnAbilityRegion.regionId);
                WorldManager.Instance.WaitRoundForCalcUpLimitTemperature = true;
            }
        }

        /// <summary>
        /// Drag handlers are virtual and are registered on the background copy and on every icon.
        /// </summary>
        protected virtual void OnPanelBgOnBeginDrag(PointerEventData data)
        {
            panelStartPosition = MainPanel.transform.localPosition;
            mouseStartPosition = Input.mousePosition;
        }

        protected virtual void OnPanelBgOnDrag(PointerEventData data)
        {
            // The mouse delta in screen pixels is added directly to the local position and then
            // clamped to the bounds from _initialize.
            Vector3 newPosition = panelStartPosition + (Input.mousePosition - mouseStartPosition);
            if (newPosition.x < minLocalX)
                newPosition.x = minLocalX;
            if (newPosition.x > maxLocalX)
                newPosition.x = maxLocalX;
            if (newPosition.y < minLocalY)
                newPosition.y = minLocalY;
            if (newPosition.y > maxLocalY)
                newPosition.y = maxLocalY;


            MainPanel.transform.localPosition = newPosition;
            // Any tab other than the current one whose centre lands inside centerObj becomes
            // current. PlayAnimation is false, so no tween pulls the map away from the cursor
            // mid-drag.
            for (int i = 0; i < tab_center_list.Count; i++)
            {
                if (i == currentIndex - 1)
                    continue;

                
                Vector2 TabScreenPosition = (Vector2)UIManager.Instance.UICamera.WorldToScreenPoint(tab_center_list[i].transform.position);

                if (RectTransformUtility.RectangleContainsScreenPoint(centerObj.GetComponent<RectTransform>(), TabScreenPosition, UIManager.Instance.UICamera))
                {
                    OnChooseTab(i + 1, false);
                }
            }
        }

        protected virtual void OnPanelBgOnEndDrag(PointerEventData data)
        {
            // Re-choosing the current tab with animation makes the map glide back to that tab's
            // PanelPositions entry when the drag ends.
            OnChooseTab(currentIndex);
        }

        /// <summary>
        /// The close sound plays even when the click is then ignored because a tween is running.
        /// </summary>
        public void OnClickClose()
        {
            SoundManager.PlaySFX("ui_close", false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
            if (IsAnimPlaying())
                return;

            UIManager.Instance.ShowPanel(GetPanelType(), false, false);
        }

        /// <summary>
        /// The tab sound is skipped while firstEnterPanel is set. Clicks during a tween are
        /// ignored.
        /// </summary>
        public virtual void OnClickTab(int tabId)
        {
            if (IsAnimPlaying())
                return;

            if (!firstEnterPanel)
                SoundManager.PlaySFX("ui_tab", false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

            OnChooseTab(tabId);
        }

        /// <summary>
        /// Sets currentIndex and redraws the page. PlayAnimation decides whether the map tweens to
        /// the tab's position.
        /// </summary>
        public void OnChooseTab(int tabId, bool PlayAnimation = true)
        {
            // Any running tween is removed so the new move does not compete with the old one.
            if (MainPanel.GetComponent<iTween>() != null)
            {
                Destroy(MainPanel.GetComponent<iTween>());
            }

            currentIndex = tabId;

            _SetPageDefaultDisplay(PlayAnimation);
        }

        /// <summary>
        /// Called from _initialize after the bars exist. It learns each listed ability that is not
        /// yet learnt, with GenerateAbility's second argument false, and applies its awareness
        /// effect to the snapshot. Ids missing from AbilityDictionary or regions missing from
        /// regionAwarenessDic make the indexers throw.
        /// </summary>
        protected virtual void _InitDefaultUnlockAbility()
        {
            for (int i = 0; i < initUnlockAbilityList.Count; i++)
            {
                int abilityId = initUnlockAbilityList[i];
                LearntAbility ability = AbilityManager.Instance.AbilityDictionary[abilityId];
                if (!_HasLearnt(abilityId))
                {
                    AbilityManager.Instance.GenerateAbility(abilityId, false);
                }
                // Only abilities with an icon on the map register their region.
                if (_viewDic.ContainsKey(abilityId))
                {
                    _InsertLastLearnAbilityByRegionId(abilityId);
                }
                
                // The rules match OnClickActiveButton, but rise prevention is read from
                // LearntAwarenessPreventRise and counts as active while stopAwarenessTurn is above
                // 0.
                switch (ability.skillType)
                {
                    case SkillType.PRODUCT:
                        if (!AbilityManager.Instance.LearntAwarenessPreventRise.ContainsKey(ability.belongRegionId) || AbilityManager.Instance.LearntAwarenessPreventRise[ability.belongRegionId].stopAwarenessTurn <= 0)//当前因素在起效中，忽略增加的公众舆论
                            regionAwarenessDic[ability.belongRegionId] += ability.awarenessTotal;
                        break;
                    case SkillType.IMPORT_EXPORT:
                        if (!AbilityManager.Instance.LearntAwarenessPreventRise.ContainsKey(ability.ImportRegionId) || AbilityManager.Instance.LearntAwarenessPreventRise[ability.ImportRegionId].stopAwarenessTurn <= 0)
                            regionAwarenessDic[ability.ImportRegionId] += ability.awarenessTotal;
                        break;
                    case SkillType.RUMOR_AWARENESS:
                        // Rumor abilities lower awareness by the absolute value and clamp at zero.
                        // For example, 20 with an awarenessTotal of -35 gives 0, not -15.
                        regionAwarenessDic[ability.belongRegionId] -= Mathf.Abs(ability.awarenessTotal);
                        if (regionAwarenessDic[ability.belongRegionId] < 0f)
                            regionAwarenessDic[ability.belongRegionId] = 0f;
                        break;
                }
            }

            // The refresh is skipped when there is nothing to unlock.
            if (initUnlockAbilityList.Count > 0)
            {
                _RefreshAllDisplay();
                _UpdateActiveButton();
            }
        }

        /// <summary>
        /// Learns the selected ability if it is not learnt and calls DegenerateAbility if it is.
        /// Then it updates the awareness snapshot and redraws. The button is hidden while nothing
        /// is selected, so _selectedIcon is expected to be non-null here.
        /// </summary>
        public virtual void OnClickActiveButton()
        {
            SoundManager.PlaySFX("ui_ingame_learn", false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
            if (IsAnimPlaying())
                return;

            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[_selectedIcon.ID];
            InternalSoundManager.Instance.AddSkill(ability.ID);

            if (!_HasLearnt(_selectedIcon.ID))
            {
                AbilityManager.Instance.GenerateAbility(_selectedIcon.ID, true);
            }
            else
            {
                AbilityManager.Instance.DegenerateAbility(_selectedIcon.ID);
            }

            // The learn animation and region tracking apply only to abilities that have an icon.
            if (_viewDic.ContainsKey(_selectedIcon.ID))
            {
                _viewDic[_selectedIcon.ID].PlayAbilityLearnAnim();
                _InsertLastLearnAbilityByRegionId(_selectedIcon.ID);
            }

            // PRODUCT adds awareness to its own region and IMPORT_EXPORT to its import region,
            // unless that region is in the prevention countdown. RUMOR_AWARENESS subtracts from
            // its region and clamps at 0.
            switch (ability.skillType)
            {
                case SkillType.PRODUCT:

                    if (!WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))//在认知预防期间，忽略增加的公众舆论
                    {
                        regionAwarenessDic[ability.belongRegionId] += ability.awarenessTotal;
                    }
                    break;

                case SkillType.IMPORT_EXPORT:

                    if (!WorldManager.Instance.IsInAwarenessPreventCountDown(ability.ImportRegionId))//在认知预防期间，忽略增加的公众舆论
                    {
                        regionAwarenessDic[ability.ImportRegionId] += ability.awarenessTotal;
                    }
                    break;

                case SkillType.RUMOR_AWARENESS:
                    regionAwarenessDic[ability.belongRegionId] -= Mathf.Abs(ability.awarenessTotal);
                    if (regionAwarenessDic[ability.belongRegionId] < 0f)
                        regionAwarenessDic[ability.belongRegionId] = 0f;
                    break;

                // The snapshot is not changed. Instead the region's countdown starts, which
                // IsInAwarenessPreventCountDown and the gray overlays then reflect.
                case SkillType.AWARENESS_PREVENT_RISE:
                    WorldManager.Instance.CountDownAwarenessPrevent(ability.belongRegionId);
                    EventManager.Instance.DispatchEvent(new AwarenessCountDownBeginEventArgs(ability.belongRegionId));
                    break;

                case SkillType.AWARENESS_PREVENT_DISASTER:
                    break;

                case SkillType.AWARENESS_REDUCE:
                    break;
            }
            
            // The button and bars are recomputed after the learnt state changes, so a freshly
            // learnt ability shows its learnt view.
            _RefreshAllDisplay();
            _UpdateActiveButton();
        }

        /// <summary>
        /// Selects a clicked icon. The clear-then-set order matters because _DeselectAllAbilities
        /// nulls _selectedIcon and hides every SelectedImg.
        /// </summary>
        public virtual void OnSelectAbility(AbilityIcon abilityIcon)
        {
            if (IsAnimPlaying())
                return;

            // The selection sound plays only when the map rests within 0.01 units of the current
            // tab's position.
            if ((this.MainPanel.transform.localPosition - PanelPositions[currentIndex - 1]).magnitude < 0.01f)
                SoundManager.PlaySFX("ui_ingame_skill", false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);

            _DeselectAllAbilities();
            abilityIcon.SelectedImg.gameObject.SetActive(true);
            _selectedIcon = abilityIcon;
            _UpdateActiveButton();

            // The three texts come from the ability's AbilityUIStatic row through localization.
            TitleText.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocName); 
            DescriptionText.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocExplain); 
            DescriptionText2.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocDescription);
        }

        /// <summary>
        /// Finds an icon by scanning the values; null when no icon has that id.
        /// </summary>
        public AbilityIcon OnGetAbilityIcon(int abilityId)
        {
            AbilityIcon icon = null;
            foreach(var i in _viewDic.Values)
            {
                if (i.ID == abilityId)
                {
                    icon = i;
                    break;
                }
            }
            return icon;
        }

        /// <summary>
        /// Selects by id, for example from outside the panel. It returns null while a tween runs,
        /// before anything changes, although the sound has already played. The id must have an
        /// icon, because the code uses it without a null check.
        /// </summary>
        public AbilityIcon OnSelectAbility(int abilityId)
        {
            SoundManager.PlaySFX("ui_ingame_skill", false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
            if (IsAnimPlaying())
                return null;

            AbilityIcon icon = null;
            foreach (var i in _viewDic.Values)
            {
                if (i.ID == abilityId)
                {
                    icon = i;
                    break;
                }
            }

            _DeselectAllAbilities();
            icon.SelectedImg.gameObject.SetActive(true);
            _selectedIcon = icon;
            _UpdateActiveButton();

            TitleText.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocName);
            DescriptionText.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocExplain);
            DescriptionText2.text = LocalizationManager.Instance.GetText(StaticDataManager.GetInstance().Get<AbilityUIStatic>(_selectedIcon.ID).LocDescription);
            return _selectedIcon;
        }

        /// <summary>
        /// Returns the selected region id, which doubles as the tab number, or 0 when no region is
        /// selected. It also records that the ability panel has been opened.
        /// </summary>
        protected virtual int ChooseIndex()
        {
            int index = 0;
            
            if(!WorldManager.Instance.hasOpenedAbility)
                WorldManager.Instance.hasOpenedAbility = true;

            if (WorldManager.Instance.GetCurrentSelectRegion() != -1)
            {
                index = WorldManager.Instance.GetCurrentSelectRegion();
            }
            return index;
        }

        /// <summary>
        /// Replays the popup once on icons of the matching types when CanShowLeo or
        /// CanShowAwareness turns from false to true. Fully transparent icons and icons already
        /// playing are skipped.
        /// </summary>
        private void _PlayAnimation()
        {
            if (CanShowLeo == originalShowLeo && CanShowAwareness == originalShowAwareness)
                return;

            foreach(AbilityIcon item in _viewDic.Values)
            {
                // The popup component on every icon is turned off and on again before any type
                // check.
                item.ShowPopup.enabled = false;
                item.ShowPopup.enabled = true;
                if (CanShowLeo && CanShowLeo != originalShowLeo)
                {
                    if (AbilityManager.Instance.AbilityDictionary[item.ID].skillType == SkillType.RUMOR_LEO ||
                        AbilityManager.Instance.AbilityDictionary[item.ID].skillType == SkillType.RUMOR_SLOWDOWN_LEO )
                    {
                        if (item.iconImg.GetComponent<CanvasGroup>().alpha == 0 || item.ShowPopup.isPlaying)
                            continue;

                        item.ShowPopup.Play();
                        // Every clip state is rewound to time 0 so the popup starts from its
                        // beginning.
                        foreach (AnimationState state in item.ShowPopup)
                        {
                            state.time = 0f;
                        }
                    }
                }

                if (CanShowAwareness && CanShowAwareness != originalShowAwareness)
                {
                    if(AbilityManager.Instance.AbilityDictionary[item.ID].skillType == SkillType.RUMOR_AWARENESS)
                    {
                        if (item.iconImg.GetComponent<CanvasGroup>().alpha == 0 || item.ShowPopup.isPlaying)
                            continue;

                        item.ShowPopup.Play();
                        foreach (AnimationState state in item.ShowPopup)
                        {
                            state.time = 0f;
                        }
                    }
                }
            }
            // The new values are stored so the same change does not trigger again on the next
            // fixed step.
            originalShowLeo = CanShowLeo;
            originalShowAwareness = CanShowAwareness;
        }

        private void _UpdateShowIconLimitation()
        {
            // LEO icons stay hidden only while Leo's moving time left equals the limit.
            if(CharacterManager.Instance.Leo.MovingTimeLeft == CharacterManager.Instance.LeoMovingLimit)
            {
                CanShowLeo = false;
            }
            else
            {
                CanShowLeo = true;
            }

            // Awareness icons are hidden only when all three conditions hold: the media skill is
            // not unlocked at the start, the CCS tutorial has not happened, and InitialBioccs is
            // 0.
            if (!WorldManager.Instance.IsMedialSkillUnlockAtBegin() &&
                !SequenceManager.Instance.IsCcsTutorialHappened &&
                StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine).InitialBioccs == 0)
            {
                CanShowAwareness = false;
            }
            else
            {
                CanShowAwareness = true;
            }
        }

        /// <summary>
        /// Builds the map once: the background copy, drag bounds, arrows, the layout slot table,
        /// tab markers, icons and lines, and the bar references. It then applies the default
        /// unlocks and hooks the background drag.
        /// </summary>
        protected virtual void _initialize()
        {
            //Instantiate BG bk
            GameObject backGround = Instantiate(abilityTableBg);
            backGround.transform.SetParent(MainPanel.transform);
            backGround.transform.localPosition = abilityTableBg.transform.localPosition;
            backGround.transform.localScale = abilityTableBg.transform.localScale;
            backGround.SetActive(true);

            //Instantiate Tab center
            tab_center_list = new List<GameObject>();
            // The bounds start from the first position and grow to cover the rest. The offsets
            // then leave some slack past the outermost tab.
            minLocalX = maxLocalX = PanelPositions[0].x;
            minLocalY = maxLocalY = PanelPositions[0].y;
            foreach(Vector3 pos in PanelPositions)
            {
                if (pos.x < minLocalX)
                    minLocalX = pos.x;
                if (pos.x > maxLocalX)
                    maxLocalX = pos.x;
                if (pos.y < minLocalY)
                    minLocalY = pos.y;
                if (pos.y > maxLocalY)
                    maxLocalY = pos.y;
            }
            minLocalX -= X_offset;
            maxLocalX += X_offset;
            minLocalY -= Y_offset;
            maxLocalY += Y_offset;

            iconTransDic.Clear();
            if (ArrowTrans != null)
            {
                foreach (Transform item in ArrowTrans)
                {
                    GameObject arrow = Instantiate(item.gameObject);
                    arrow.transform.SetParent(MainPanel.transform);
                    arrow.transform.localPosition = item.localPosition;
                    arrow.transform.localScale = item.localScale;
                    arrow.SetActive(false);
                    _arrowList.Add(arrow.transform.GetComponent<AbilityArrow>());
                }
            }

            int amountOfTransChild = IconNode.transform.childCount;
            for (int i = 0; i < amountOfTransChild; ++i)
            {
                // Children without a "text" child, with empty text, or with text that does not
                // parse as an integer are skipped. For example, "107" maps to id 107.
                Transform txt = IconNode.transform.GetChild(i).FindChild("text");
                if (txt != null)
                {
                    Text txtCom = txt.GetComponent<Text>();
                    if (txtCom.text != string.Empty)
                    {
                        int findId = -1;
                        if (int.TryParse(txtCom.text, out findId))
                        {
                            iconTransDic.Add(findId, IconNode.transform.GetChild(i));
                        }
                    }
                }
            }

            for (int i = 0; i < tab_center_points.Count; ++i)
            {
                GameObject tabGo = Instantiate(tab_center_points[i]);
                tabGo.transform.SetParent(MainPanel.transform);
                tabGo.transform.localPosition = tab_center_points[i].transform.localPosition;
                tabGo.transform.localScale = tab_center_points[i].transform.localScale;
                tabGo.SetActive(false);
                tab_center_list.Add(tabGo);
            }

            //Instantiate ability icons and add in Dictionary<ability_index, AbilityIcon>.
            Transform createTrans = null;
            int uiPositionIndex = 0;
            // An ability gets an icon and a line only when a layout slot carries its id. Otherwise
            // only a warning is logged and no icon exists for it.
            foreach (BaseAbility item in AbilityManager.Instance.AbilityDictionary.Values)
            {
                if (this.iconTransDic.ContainsKey(item.ID))
                {
                    createTrans = this.iconTransDic[item.ID];

                    AbilityIcon abIcon = (Instantiate(PrefabIcon));
                    abIcon.name = ("AbilityIcon_" + item.ID);
                    abIcon.ID = item.ID;
                    abIcon.transform.SetParent(MainPanel.transform);
                    abIcon.transform.localPosition = createTrans.localPosition;
                    abIcon.transform.localScale = createTrans.localScale;

                    // Icons forward drag events, so dragging from an icon moves the map just like
                    // dragging the background.
                    InputListener.Get(abIcon.gameObject).onBeginDrag += OnPanelBgOnBeginDrag;
                    InputListener.Get(abIcon.gameObject).onDrag += OnPanelBgOnDrag;
                    InputListener.Get(abIcon.gameObject).onEndDrag += OnPanelBgOnEndDrag;

                    AbilityLine abLine = (Instantiate(PrefabLine));
                    abLine.ID = item.ID;
                    abLine.transform.SetParent(MainPanel.transform);
                    abLine.transform.localPosition = createTrans.localPosition;
                    abLine.transform.localScale = Vector3.one;
                    // Sibling index 0 renders the line behind MainPanel's other children.
                    abLine.transform.SetSiblingIndex(0);

                    // Each icon's animation container leaves the icon for VfxContainer, which
                    // Update keeps aligned with MainPanel.
                    abIcon.AnimationContainer.transform.SetParent(VfxContainer.transform);
                    abIcon.Parent = this;
                    abLine.Parent = this;
                    abLine.Initialize();
                    _viewDic.Add(abIcon.ID, abIcon);
                    _LineDic.Add(abLine.ID, abLine);
                }
                else
                {
                    uiPositionIndex = StaticDataManager.GetInstance().Get<AbilityUIStatic>(item.ID).UiPosition;
                    createTrans = IconTrans[uiPositionIndex];
                    Debug.LogWarningFormat("---this might cause something wrong with Transform Analyzing---ability id = {0}", item.ID);
                }
            }

            // The bar parts are found by fixed paths under RightContainer/BarContainer, and a
            // missing part leaves its field null.
            Transform t1 = this.transform.FindChild("RightContainer/BarContainer/img_bg_red");
            if (t1 != null)
                BarBackground_0_2 = t1.gameObject;
            Transform t2 = this.transform.FindChild("RightContainer/BarContainer/img_bg_blue");
            if (t2 != null)
                BarBackground_3_4 = t2.gameObject;
            Transform t3 = this.transform.FindChild("RightContainer/BarContainer/img_bg_blue2");
            if (t3 != null)
                BarBackground_5_7 = t3.gameObject;

            BarTransList = new List<Transform>();
            BarValueList = new List<Image>();
            BarPValueList = new List<Image>();
            BarAwarenessGrayTransList = new List<Transform>();
            BarAwarenessGrayIconList = new List<Image>();
            BarAwarenessGrayFillAmountList = new List<Image>();
            for (int i = 0; i < maxBarCount; i++)
            {
                // Bar_1 to Bar_8 are stored at indices 0 to 7, with null kept for any missing bar.
                BarTransList.Add(this.transform.FindChild("RightContainer/BarContainer/Bar_" + (i + 1).ToString()));
                if (BarTransList[i] != null)
                {
                    BarValueList.Add(BarTransList[i].FindChild("barValue").GetComponent<Image>());
                    BarPValueList.Add(BarTransList[i].FindChild("barPValue").GetComponent<Image>());
                    Transform awaGray = BarTransList[i].FindChild("prgsbar_stop_awa_gray");
                    BarAwarenessGrayTransList.Add(awaGray);
                    if (awaGray != null)
                    {
                        BarAwarenessGrayFillAmountList.Add(awaGray.FindChild("barValue").GetComponent<Image>());
                        BarAwarenessGrayIconList.Add(awaGray.FindChild("ico_awa_gray").GetComponent<Image>());
                    }
                    else
                    {
                        BarAwarenessGrayFillAmountList.Add(null);
                        BarAwarenessGrayIconList.Add(null);
                    }
                }
            }

            // These lookups dereference bars 0 to 3 and the button's nerfObj directly, so those
            // parts must exist.
            nerf_bar_1 = BarTransList[0].FindChild("nerfObj").gameObject;
            nerf_bar_2 = BarTransList[1].FindChild("nerfObj").gameObject;
            nerf_price = ActiveButton.transform.FindChild("nerfObj").gameObject;


            worldReactionMark = BarTransList[2].FindChild("WdReaction").gameObject;
            copMark = BarTransList[2].FindChild("COP").gameObject;
            wCondtion = BarTransList[2].FindChild("barValueCondition").GetComponent<Image>();

            worldReactionMark_rumor = BarTransList[3].FindChild("WdReaction").gameObject;
            copMark_rumor = BarTransList[3].FindChild("COP").gameObject;
            wCondtion_rumor = BarTransList[3].FindChild("barValueCondition").GetComponent<Image>();

            // Runs last because it refreshes the display and button, which need the icons and bars
            // built above.
            _InitDefaultUnlockAbility();

            //Initialize this panel
            InputListener.Get(backGround).onBeginDrag += OnPanelBgOnBeginDrag;
            InputListener.Get(backGround).onDrag += OnPanelBgOnDrag;
            InputListener.Get(backGround).onEndDrag += OnPanelBgOnEndDrag;
        }

        /// <summary>
        /// Resets all six tab highlights and label colours before _SetPageDefaultDisplay lights up
        /// the current one.
        /// </summary>
        protected virtual void InitialButtonState()
        {
            FirstSelected.gameObject.SetActive(false);
            SecondSelected.gameObject.SetActive(false);
            ThirdSelected.gameObject.SetActive(false);
            FourthSelected.gameObject.SetActive(false);
            FifthSelected.gameObject.SetActive(false);
            SixthSelected.gameObject.SetActive(false);

            ButtonText_First.color = deselectColor;
            ButtonText_Second.color = deselectColor;
            ButtonText_Third.color = deselectColor;
            ButtonText_Fourth.color = deselectColor;
            ButtonText_Fifth.color = deselectColor;
            ButtonText_Sixth.color = deselectColor;
            ButtonText_First.GetComponent<Shadow>().enabled = false;
            ButtonText_Second.GetComponent<Shadow>().enabled = false;
            ButtonText_Third.GetComponent<Shadow>().enabled = false;
            ButtonText_Fourth.GetComponent<Shadow>().enabled = false;
            ButtonText_Fifth.GetComponent<Shadow>().enabled = false;
            ButtonText_Sixth.GetComponent<Shadow>().enabled = false;
        }

        /// <summary>
        /// Fills the info area with the current tab's localized texts, built from currentIndex (for
        /// example tab 3), and clears the second description.
        /// </summary>
        protected virtual void _SetPageDefaultInfo()
        {
            //需要在Local中添加tag，格式PanelType_TabIndex: Ability_Tab_Explain_1
            TitleText.text = LocalizationManager.Instance.GetText("LOC_Ability_Tab_Explain_" + currentIndex);
            DescriptionText.text = LocalizationManager.Instance.GetText("LOC_Ability_Tab_Description_" + currentIndex);
            PageNameText.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Tab_" + currentIndex);
            DescriptionText2.text = string.Empty;
        }

        /// <summary>
        /// Clears the selection first. That also runs _UpdateActiveButton, which hides the button
        /// and bars. It then shows the tab texts and highlight, tweens the map, hides the continent
        /// images and redraws the bars.
        /// </summary>
        private void _SetPageDefaultDisplay(bool PlayAnimation = true)
        {
            _DeselectAllAbilities();
            _SetPageDefaultInfo();
            InitialButtonState();

            switch (currentIndex)
            {
                case 1:
                    FirstSelected.gameObject.SetActive(true);
                    ButtonText_First.color = Color.white;
                    ButtonText_First.GetComponent<Shadow>().enabled = true;
                    break;
                case 2:
                    SecondSelected.gameObject.SetActive(true);
                    ButtonText_Second.color = Color.white;
                    ButtonText_Second.GetComponent<Shadow>().enabled = true;
                    break;
                case 3:
                    ThirdSelected.gameObject.SetActive(true);
                    ButtonText_Third.color = Color.white;
                    ButtonText_Third.GetComponent<Shadow>().enabled = true;
                    break;
                case 4:
                    FourthSelected.gameObject.SetActive(true);
                    ButtonText_Fourth.color = Color.white;
                    ButtonText_Fourth.GetComponent<Shadow>().enabled = true;
                    break;
                case 5:
                    FifthSelected.gameObject.SetActive(true);
                    ButtonText_Fifth.color = Color.white;
                    ButtonText_Fifth.GetComponent<Shadow>().enabled = true;
                    break;
                case 6:
                    SixthSelected.gameObject.SetActive(true);
                    ButtonText_Sixth.color = Color.white;
                    ButtonText_Sixth.GetComponent<Shadow>().enabled = true;
                    break;
            }
            // The tween moves at 3000 units per second with linear easing, so a 1500-unit move
            // takes 0.5 s. The tween component it adds is what IsAnimPlaying detects.
            if (PlayAnimation && this.MainPanel.transform.localPosition != PanelPositions[currentIndex - 1])
                iTween.MoveTo(MainPanel, iTween.Hash("position", PanelPositions[currentIndex - 1], "isLocal", true, "speed", 3000f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.none));

            ContinentImg.gameObject.SetActive(false);
            ExportContinentImg.gameObject.SetActive(false);
            // currentIndex is passed as the region id, since tab numbers equal region ids.
            _UpdateBuffDebuffWarning(currentIndex);
            _ShowPageBars(currentIndex);
        }

        /// <summary>
        /// Only hides the buff/debuff warning when it is active.
        /// </summary>
        private void _UpdateBuffDebuffWarning(int regionId)
        {
            if (buffDebuffWarningObj.activeSelf)
            {
                buffDebuffWarningObj.SetActive(false);
            }
        }

        /// <summary>
        /// True while any iTween component sits on MainPanel. The click handlers use it to ignore
        /// input during tab moves.
        /// </summary>
        public bool IsAnimPlaying()
        {
            if (MainPanel.GetComponent<iTween>() != null)
                return true;

            return false;
        }

        /// <summary>
        /// Learnt means the id is in AbilityManager's LearntAbilities collection.
        /// </summary>
        protected bool _HasLearnt(int abilityId)
        {
            return AbilityManager.Instance.LearntAbilities.Contains(abilityId);
        }

        /// <summary>
        /// With no selection it hides every bar and returns. With a selection it shows bars 0–2 for
        /// the region, with profit and carbon from the learnt product and import/export totals, and
        /// awareness from the snapshot.
        /// </summary>
        protected virtual void _ShowPageBars(int regionId)
        {
            if (_selectedIcon == null)
            {
                _ShowBarByIndex(null);
                return;
            }

            float carbon = 0f;
            float profit = 0f;

            if (AbilityManager.Instance.LearntProductAbilities.ContainsKey(regionId))
            {
                carbon = AbilityManager.Instance.LearntProductAbilities[regionId].UICarbonShow;
                profit = AbilityManager.Instance.LearntProductAbilities[regionId].UIProfitShow;
            }
            if (AbilityManager.Instance.LearntImpExpAbilities.ContainsKey(regionId))
            {
                carbon += AbilityManager.Instance.LearntImpExpAbilities[regionId].UICarbonShow;
                profit += AbilityManager.Instance.LearntImpExpAbilities[regionId].UIProfitShow;
            }

            
            _ShowBarByIndex(new List<int>() { 0, 1, 2 });
            // Fill is the value over the bar maximum. For example, a profit of 40 with
            // AbilityMenuBarMax 100 gives 0.4.
            BarValueList[0].fillAmount = profit / WorldManager.Instance.AbilityMenuBarMax;
            BarValueList[1].fillAmount = carbon / WorldManager.Instance.AbilityMenuBarMax;
            BarValueList[2].fillAmount = regionAwarenessDic[regionId] / WorldManager.Instance.MaxRegionAwareness;

            // Preview fills are zeroed because the tab view shows no pending change.
            BarPValueList[0].fillAmount = 0f;
            BarPValueList[1].fillAmount = 0f;
            BarPValueList[2].fillAmount = 0f;

            UpdateWorldReactionMark(regionId);
        }

        /// <summary>
        /// Hides the reaction markers, resets the condition fills, and for live regions applies
        /// each active reaction's progress. COP_VOTE applies to every region, and GOVERNMENT_ACTION
        /// only to its affected region. A later reaction in the list overwrites an earlier one.
        /// </summary>
        protected virtual void UpdateWorldReactionMark(int regionId)
        {
            Region region = WorldManager.Instance.GetRegionDictionary()[regionId];

            if (region.GetRegionDestroyed())
            {
                worldReactionMark.SetActive(false);
                copMark.SetActive(false);
                worldReactionMark_rumor.SetActive(false);
                copMark_rumor.SetActive(false);
                wCondtion.fillAmount = 0f;
                wCondtion_rumor.fillAmount = 0f;
            }
            else
            {
                worldReactionMark.SetActive(false);
                copMark.SetActive(false);
                worldReactionMark_rumor.SetActive(false);
                copMark_rumor.SetActive(false);
                wCondtion.fillAmount = 0f;
                wCondtion_rumor.fillAmount = 0f;
                for (int i = 0; i < WorldManager.Instance.activeReactionList.Count; i++)
                {
                    WorldReactionData wR = WorldManager.Instance.activeReactionList[i];
                    // Progress is a percentage turned into a fraction and capped at the bar's
                    // current fill. For example, 60 becomes 0.6, but a bar filled to 0.45 caps it
                    // at 0.45.
                    float displayValue = wR.completeAwareness / 100f;
                    float rumordisplayValue = wR.completeAwareness / 100f;
                    if (displayValue > BarValueList[2].fillAmount)
                        displayValue = BarValueList[2].fillAmount;
                    if (rumordisplayValue > BarValueList[3].fillAmount)
                        rumordisplayValue = BarValueList[3].fillAmount;

                    switch (wR.type)
                    {
                        case WorldReactionType.COP_VOTE:
                            wCondtion.fillAmount = displayValue;
                            wCondtion_rumor.fillAmount = rumordisplayValue;
                            break;
                        case WorldReactionType.GOVERNMENT_ACTION:
                            if (regionId == wR.affectRegionId)
                            {
                                wCondtion.fillAmount = displayValue;
                                wCondtion_rumor.fillAmount = rumordisplayValue;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 when nothing is selected, otherwise the selected icon's id.
        /// </summary>
        public int SelectedAbilityId()
        {
            if (_selectedIcon == null)
                return 0;

            return _selectedIcon.ID;
        }

        /// <summary>
        /// Drives the detail area for the selection: it fills the bars for the ability's type, then
        /// sets up the learn button, its cost and the warning texts. With no selection it hides
        /// them all and redraws the bars empty.
        /// </summary>
        protected virtual void _UpdateActiveButton()
        {
            if (_selectedIcon == null)
            {
                ActiveButton.gameObject.SetActive(false);
                MediaWarningText.SetActive(false);
                NerfWarningText.SetActive(false);
                requirementHintText.SetActive(false);
                _ShowPageBars(currentIndex);
                return;
            }
            bool isActive = false;
            LearntAbility ability = AbilityManager.Instance.AbilityDictionary[_selectedIcon.ID];
            AbilityCollectionStatic row = StaticDataManager.Instance.Get<AbilityCollectionStatic>(_selectedIcon.ID);

            // The owning region is used for the destroyed check and for RUMOR_LEO. IMPORT_EXPORT
            // reads its figures from ImportRegionId below.
            Region region = WorldManager.Instance.GetRegionDictionary()[ability.belongRegionId];

            float carbon = 0f;
            float awareness = 0f;
            float profit = 0f;

            if (ability.skillType != SkillType.IMPORT_EXPORT)
            {
                ExportContinentImg.gameObject.SetActive(false);
            }
            else
            {
                ExportContinentImg.gameObject.SetActive(true);
                Sprite sprite = ContinentSprites[ability.ImportRegionId - 1];
                ExportContinentImg.sprite = sprite;
            }

            // IMPORT_EXPORT abilities read totals and awareness from the import region, and all
            // others from their own region. awareness becomes a fraction, for example 35 / 100 =
            // 0.35.
            if (ability.skillType == SkillType.IMPORT_EXPORT)
            {
                if (AbilityManager.Instance.LearntProductAbilities.ContainsKey(ability.ImportRegionId))
                {
                    carbon = AbilityManager.Instance.LearntProductAbilities[ability.ImportRegionId].UICarbonShow;
                    profit = AbilityManager.Instance.LearntProductAbilities[ability.ImportRegionId].UIProfitShow;
                }
                if (AbilityManager.Instance.LearntImpExpAbilities.ContainsKey(ability.ImportRegionId))
                {
                    carbon += AbilityManager.Instance.LearntImpExpAbilities[ability.ImportRegionId].UICarbonShow;
                    profit += AbilityManager.Instance.LearntImpExpAbilities[ability.ImportRegionId].UIProfitShow;
                }
                awareness = regionAwarenessDic[ability.ImportRegionId] / WorldManager.Instance.MaxRegionAwareness;
            }
            else
            {
                if (AbilityManager.Instance.LearntProductAbilities.ContainsKey(ability.belongRegionId))
                {
                    carbon = AbilityManager.Instance.LearntProductAbilities[ability.belongRegionId].UICarbonShow;
                    profit = AbilityManager.Instance.LearntProductAbilities[ability.belongRegionId].UIProfitShow;
                }
                if (AbilityManager.Instance.LearntImpExpAbilities.ContainsKey(ability.belongRegionId))
                {
                    carbon += AbilityManager.Instance.LearntImpExpAbilities[ability.belongRegionId].UICarbonShow;
                    profit += AbilityManager.Instance.LearntImpExpAbilities[ability.belongRegionId].UIProfitShow;
                }
                awareness = regionAwarenessDic[ability.belongRegionId] / WorldManager.Instance.MaxRegionAwareness;
            }

            switch (ability.skillType)
            {
                // Bar 5 gray overlay. Before learning, the overlay plays its animation from the
                // start with a full icon. After learning, it shows the countdown share while the
                // region's prevention is running and is hidden otherwise.
                case SkillType.AWARENESS_PREVENT_RISE:
                    int i = 5;
                    _ShowBarByIndex(new List<int>() { i });
                    BarValueList[i].fillAmount = awareness;
                    BarPValueList[i].fillAmount = 0f;
                    BarAwarenessGrayFillAmountList[i].fillAmount = awareness;

                    if (!_HasLearnt(_selectedIcon.ID))
                    {
                        BarAwarenessGrayTransList[i].gameObject.SetActive(true);
                        BarAwarenessGrayTransList[i].GetComponent<CanvasGroup>().alpha = 1f;
                        BarAwarenessGrayTransList[i].GetComponent<Animator>().enabled = true;
                        BarAwarenessGrayTransList[i].GetComponent<Animator>().Play(0, -1, 0f);
                        BarAwarenessGrayIconList[i].fillAmount = 1f;
                        BarAwarenessGrayFillAmountList[i].fillAmount = 0f;
                    }
                    else
                    {
                        if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
                        {
                            BarAwarenessGrayTransList[i].gameObject.SetActive(true);
                            BarAwarenessGrayTransList[i].GetComponent<CanvasGroup>().alpha = 1f;
                            BarAwarenessGrayTransList[i].GetComponent<Animator>().enabled = false;
                            BarAwarenessGrayIconList[i].fillAmount = WorldManager.Instance.GetCountDownPercentForAwareness(ability.belongRegionId);
                            BarAwarenessGrayFillAmountList[i].fillAmount = 0f;
                        }
                        else
                        {
                            BarAwarenessGrayTransList[i].gameObject.SetActive(false);
                        }
                    }

                    break;

                // Bar 6 shows 1 minus the disaster awareness reduction. Before learning, the
                // preview keeps the current level and the main fill shows the level after adding
                // this ability's reduction. For example, 0.1 existing and 0.15 from the row give a
                // preview of 0.9 and a fill of 0.75.
                case SkillType.AWARENESS_PREVENT_DISASTER:
                    int i2 = 6;
                    _ShowBarByIndex(new List<int>() { i2 });
                    float awarenessReduce = 0f;
                    if (AbilityManager.Instance.LearntAwarenessPreventDisaster.ContainsKey(ability.belongRegionId))
                    {                        
                        awarenessReduce = AbilityManager.Instance.LearntAwarenessPreventDisaster[ability.belongRegionId].disasterAwarenessReduce;
                    }
                    if (!_HasLearnt(_selectedIcon.ID))
                    {
                        float totalReduce = awarenessReduce + row.ReduceDisasterAwareness;
                        BarPValueList[i2].fillAmount = 1f - awarenessReduce;
                        awarenessReduce = totalReduce;
                    }
                    else
                    {
                        BarPValueList[i2].fillAmount = 0f;
                    }
                    BarValueList[i2].fillAmount = 1f - awarenessReduce;
                    break;

                // Bar 7 follows the same pattern as bar 6, using research reduction. For example,
                // 0.2 existing and 0.1 from the row give a preview of 0.8 and a fill of 0.7.
                case SkillType.AWARENESS_REDUCE:
                    int i3 = 7;
                    _ShowBarByIndex(new List<int>() { i3 });
                    float reducePercent = 0f;
                    if (AbilityManager.Instance.LearntAwarenessReduce.ContainsKey(ability.belongRegionId))
                    {
                        reducePercent = AbilityManager.Instance.LearntAwarenessReduce[ability.belongRegionId].researchAwarenessReduce;
                    }

                    if (!_HasLearnt(_selectedIcon.ID))
                    {
                        float reduceTotal = reducePercent + row.ResearchReduce;
                        BarPValueList[i3].fillAmount = 1f - reducePercent;
                        reducePercent = reduceTotal;
                    }
                    else
                    {
                        BarPValueList[i3].fillAmount = 0f;
                    }
                    BarValueList[i3].fillAmount = 1f - reducePercent;
                    break;

                // Bars 0–2 show the region's current profit, carbon and awareness. Before
                // learning, the previews add this ability's row values. For example, profit 30
                // plus ProfitShow 10 with a maximum of 100 gives a fill of 0.3 and a preview of
                // 0.4.
                case SkillType.PRODUCT:
                    _ShowBarByIndex(new List<int>() { 0, 1, 2 });
                    BarValueList[0].fillAmount = profit / WorldManager.Instance.AbilityMenuBarMax;
                    BarValueList[1].fillAmount = carbon / WorldManager.Instance.AbilityMenuBarMax;
                    BarValueList[2].fillAmount = awareness;
                    if (WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic.ContainsKey(_selectedIcon.ID))
                    {
                        nerf_bar_1.SetActive(true);
                    }
                    else
                    {
                        nerf_bar_1.SetActive(false);
                    }
                    if (WorldManager.Instance.currentWorldReaction.abilityCarbonModifierDic.ContainsKey(_selectedIcon.ID))
                    {
                        nerf_bar_2.SetActive(true);
                    }
                    else
                    {
                        nerf_bar_2.SetActive(false);
                    }
                    if (!_HasLearnt(_selectedIcon.ID))
                    {
                        BarPValueList[0].fillAmount = (BarValueList[0].fillAmount + row.ProfitShow / WorldManager.Instance.AbilityMenuBarMax);
                        BarPValueList[1].fillAmount = (BarValueList[1].fillAmount + row.CarbonShow / WorldManager.Instance.AbilityMenuBarMax);
                        BarPValueList[2].fillAmount = (BarValueList[2].fillAmount + row.AwarenessTotal / WorldManager.Instance.MaxRegionAwareness);
                    }
                    else
                    {
                        BarPValueList[0].fillAmount = 0f;
                        BarPValueList[1].fillAmount = 0f;
                        BarPValueList[2].fillAmount = 0f;
                    }

                    // During the prevention countdown, bar 2 gets the gray overlay with the
                    // countdown share. The awareness argument is left at 0, so the overlay fill is
                    // 0.
                    if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
                    {
                        _DisplayGrayAwarnessBar(true, 2, ability.belongRegionId);
                    }
                    else
                    {
                        _DisplayGrayAwarnessBar(false, 2);
                    }

                    UpdateWorldReactionMark(ability.belongRegionId);
                    break;

                // Same as PRODUCT, but every figure, the overlay and the reaction marks use the
                // import region.
                case SkillType.IMPORT_EXPORT:
                    _ShowBarByIndex(new List<int>() { 0, 1, 2 });
                    
                    BarValueList[0].fillAmount = profit / WorldManager.Instance.AbilityMenuBarMax;
                    BarValueList[1].fillAmount = carbon / WorldManager.Instance.AbilityMenuBarMax;
                    BarValueList[2].fillAmount = awareness;
                    if (WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic.ContainsKey(_selectedIcon.ID))
                    {
                        nerf_bar_1.SetActive(true);
                    }
                    else
                    {
                        nerf_bar_1.SetActive(false);
                    }
                    if (WorldManager.Instance.currentWorldReaction.abilityCarbonModifierDic.ContainsKey(_selectedIcon.ID))
                    {
                        nerf_bar_2.SetActive(true);
                    }
                    else
                    {
                        nerf_bar_2.SetActive(false);
                    }
                    if (!_HasLearnt(_selectedIcon.ID))
                    {
                        BarPValueList[0].fillAmount = (BarValueList[0].fillAmount + row.ProfitShow / WorldManager.Instance.AbilityMenuBarMax);
                        BarPValueList[1].fillAmount = (BarValueList[1].fillAmount + row.CarbonShow / WorldManager.Instance.AbilityMenuBarMax);
                        BarPValueList[2].fillAmount = (BarValueList[2].fillAmount + row.AwarenessTotal / WorldManager.Instance.MaxRegionAwareness);
                    }
                    else
                    {
                        BarPValueList[0].fillAmount = 0f;
                        BarPValueList[1].fillAmount = 0f;
                        BarPValueList[2].fillAmount = 0f;
                    }

                    if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.ImportRegionId))
                    {
                        _DisplayGrayAwarnessBar(true, 2, ability.ImportRegionId);
                    }
                    else
                    {
                        _DisplayGrayAwarnessBar(false, 2);
                    }

                    UpdateWorldReactionMark(ability.ImportRegionId);
                    break;

                // Bar 3 shows awareness before and after the rumor. For example, 50 of 100 with an
                // awarenessTotal of -20 gives a preview of 0.5 and a fill of 0.3. A destroyed
                // region shows 0 for both.
                case SkillType.RUMOR_AWARENESS:
                    _ShowBarByIndex(new List<int>() { 3 });
                    
                    if (region.GetRegionDestroyed())
                    {
                        BarPValueList[3].fillAmount = 0f;
                        BarValueList[3].fillAmount = 0f;
                    }
                    else
                    {
                        if (!_HasLearnt(_selectedIcon.ID))
                        {
                            BarPValueList[3].fillAmount = awareness;
                            BarValueList[3].fillAmount = (regionAwarenessDic[ability.belongRegionId] - Mathf.Abs(ability.awarenessTotal)) / WorldManager.Instance.MaxRegionAwareness;
                        }
                        else
                        {
                            BarPValueList[3].fillAmount = 0f;
                            BarValueList[3].fillAmount = awareness;
                        }
                    }

                    if (WorldManager.Instance.IsInAwarenessPreventCountDown(ability.belongRegionId))
                    {
                        _DisplayGrayAwarnessBar(true, 3, ability.belongRegionId);
                    }
                    else
                    {
                        _DisplayGrayAwarnessBar(false, 3);
                    }

                    UpdateWorldReactionMark(ability.belongRegionId);
                    break;

                // Bar 4 combines Leo's carbon and awareness effect for the current phase, scaled
                // by the speed news modifier and lowered by the learnt LEO reduction for the
                // region.
                case SkillType.RUMOR_LEO:
                    _ShowBarByIndex(new List<int>() { 4 });
                    
                    float reduce = 0f;
                    if (AbilityManager.Instance.LearntRumorLeoAbilities.ContainsKey(region.regionId))
                    {
                        reduce = AbilityManager.Instance.LearntRumorLeoAbilities[region.regionId].leoReduce;
                    }
                    
                    GlobalTableStatic global = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);

                    float showCarbon = 0f;
                    float showAwareness = 0f;

                    int phase = WorldManager.Instance.PM_LeoCurrentPhase;

                    switch (phase)
                    {
                        // Phase 0 and any phase outside 1 to 3 show no effect.
                        case 0 :
                        default:
                            showCarbon = 0f;
                            showAwareness = 0f;
                            break;
                        case 1:
                            showCarbon = (global.LeoDecreaseCarbonP1 * WorldManager.Instance.PM_LeoSpeedNewsModifier) - (reduce * global.LeoCarbonUiShow);
                            showAwareness = (global.LeoIncreaseResearchAwarenessP1 * WorldManager.Instance.PM_LeoSpeedNewsModifier) - (reduce * global.LeoAwarenessUiShow);
                            break;
                        case 2:
                            showCarbon = (global.LeoDecreaseCarbonP2 * WorldManager.Instance.PM_LeoSpeedNewsModifier) - (reduce * global.LeoCarbonUiShow);
                            showAwareness = (global.LeoIncreaseResearchAwarenessP2 * WorldManager.Instance.PM_LeoSpeedNewsModifier) - (reduce * global.LeoAwarenessUiShow);
                            break;
                        case 3:
                            showCarbon = (global.LeoDecreaseCarbonP3 * WorldManager.Instance.PM_LeoSpeedNewsModifier) - (reduce * global.LeoCarbonUiShow);
                            showAwareness = (global.LeoIncreaseResearchAwarenessP3 * WorldManager.Instance.PM_LeoSpeedNewsModifier) - (reduce * global.LeoAwarenessUiShow);
                            break;
                    }
                    
                    // pValue is the mean of the two normalised figures. For example, awareness 4
                    // over an awareness UI value of 8 gives 0.5, and carbon 2 over 10 gives 0.2,
                    // so pValue is 0.35.
                    float pValue = ((showAwareness / global.LeoAwarenessUiShow) + (showCarbon/global.LeoCarbonUiShow)) / 2f;
                        
                    if (!_HasLearnt(_selectedIcon.ID))
                    {
                        BarPValueList[4].fillAmount = pValue;
                        // Before learning, the main fill shows the effect after this ability's own
                        // leoReduce is taken off.
                        BarValueList[4].fillAmount = (pValue - ability.leoReduce);
                    }
                    else
                    {
                        BarPValueList[4].fillAmount = 0f;
                        BarValueList[4].fillAmount = pValue;
                    }

                    if (WorldManager.Instance.IsInAwarenessPreventCountDown(region.regionId))
                    {
                        _DisplayGrayAwarnessBar(true, 4, region.regionId);
                    }
                    else
                    {
                        _DisplayGrayAwarnessBar(false, 4);
                    }
                    break;

                case SkillType.RUMOR_SLOWDOWN_LEO:
                    _ShowBarByIndex(null);
                    break;
            }

            // The button is interactable when the ability can be learnt, or when a learnt ability
            // can be unlearnt.
            if (!_HasLearnt(_selectedIcon.ID))
            {
                isActive = AbilityManager.Instance.CanGenerate(_selectedIcon.ID);
            }
            else
            {
                isActive = AbilityManager.Instance.CanDegenerate(_selectedIcon.ID);
            }
            //Set active button 
            ActiveButton.interactable = isActive;
            // ActiveButton must be a UIActiveButton, because the cast result is used without a
            // null check.
            UIActiveButton uiAB = ActiveButton as UIActiveButton;
            if (isActive)
            {
                uiAB.CostText.color = Color.white;
                uiAB.Text.color = Color.white;
                uiAB.DarkForceIcon.color = Color.white;
            }
            else
            {
                uiAB.CostText.color = new Color(256f, 0f, 0f, 0.5f);
                uiAB.Text.color = Color.grey;
                uiAB.DarkForceIcon.color = Color.grey;
            }

            // The learn label is set only for unlearnt abilities. For learnt ones the button is
            // hidden further down anyway.
            if(!_HasLearnt(_selectedIcon.ID))
                uiAB.Text.text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Btn_Learn");

            //Show cost
            int cost = AbilityManager.Instance.GetCost(_selectedIcon.ID);
            uiAB.CostText.text = Mathf.Abs(cost).ToString();
            ActiveButton.gameObject.SetActive(true);    //按钮

            // The first matching case wins: already learnt, not unlocked, owning region destroyed,
            // or banned. Each hides the button, sets its own hints, and returns before the nerf
            // checks.
            if (_HasLearnt(_selectedIcon.ID))
            {
                NerfWarningText.SetActive(false);
                ActiveButton.gameObject.SetActive(false);
                requirementHintText.SetActive(false);
                MediaWarningText.SetActive(true);
                MediaWarningText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_UI_Ability_Already_Invested");
                return;
            }
            else if(!AbilityManager.Instance.UnlockedAbilities.Contains(_selectedIcon.ID))
            {
                NerfWarningText.SetActive(false);
                ActiveButton.gameObject.SetActive(false);
                requirementHintText.SetActive(true);
                MediaWarningText.SetActive(true);
                MediaWarningText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_WorldReaction_RR_News_Investment_NotUnlock");
                return;
            }
            else if (AbilityManager.Instance.UnlockedAbilities.Contains(_selectedIcon.ID) && WorldManager.Instance.GetRegionDictionary()[row.BelongRegion].GetRegionDestroyed()) {
                NerfWarningText.SetActive(false);
                ActiveButton.gameObject.SetActive(false);
                requirementHintText.SetActive(false);
                MediaWarningText.SetActive(false);
                return;
            }
            else if (ability.IsBan)
            {
                NerfWarningText.SetActive(false);
                ActiveButton.gameObject.SetActive(false);
                requirementHintText.SetActive(false);
                MediaWarningText.SetActive(true);
                MediaWarningText.GetComponent<Text>().text = LocalizationManager.Instance.GetText("LOC_WorldReaction_Invest_Ban");
                return;
            }
            // The requirement hint appears when the current world reaction requires this ability.
            requirementHintText.SetActive(WorldManager.Instance.currentWorldReaction.requireAbilities.Contains(_selectedIcon.ID));
            // Any price, carbon or profit modifier from the current world reaction shows the nerf
            // warning. The price marker appears only when the cost went up, for example from 10 to
            // 15.
            if (WorldManager.Instance.currentWorldReaction.abilityPriceModifierDic.ContainsKey(_selectedIcon.ID) ||
                WorldManager.Instance.currentWorldReaction.abilityCarbonModifierDic.ContainsKey(_selectedIcon.ID) ||
                WorldManager.Instance.currentWorldReaction.abilityProfitModifierDic.ContainsKey(_selectedIcon.ID))
            {
                NerfWarningText.SetActive(true);
                int originalCost = AbilityManager.Instance.GetOriginalCost(_selectedIcon.ID);
                if (originalCost < cost)
                {
                    nerf_price.SetActive(true);
                }
                else
                {
                    nerf_price.SetActive(false);
                }
            }
            else
            {
                NerfWarningText.SetActive(false);
                nerf_price.SetActive(false);
            }
            // No blocking case matched, so the media warning stays off.
            MediaWarningText.SetActive(false);
        }

        /// <summary>
        /// Stops the flashing and hides the selection frame on every icon, clears _selectedIcon,
        /// and runs _UpdateActiveButton, which then hides the button and bars.
        /// </summary>
        private void _DeselectAllAbilities()
        {
            foreach (var ab in _viewDic.Values)
            {
                ab.SetFlashAbilityIcon(0f);
                ab.SelectedImg.gameObject.SetActive(false);
            }
            _selectedIcon = null;
            _UpdateActiveButton();
        }

        /// <summary>
        /// Bars without an overlay, or with an index past the list, are ignored. When shown, the
        /// overlay fill takes the awareness argument and the icon fill takes the region's countdown
        /// share.
        /// </summary>
        protected void _DisplayGrayAwarnessBar(bool isShow, int barIndex, int regionId = 0, float awareness = 0f)
        {
            if (BarAwarenessGrayTransList.Count > barIndex && BarAwarenessGrayTransList[barIndex] != null)
            {
                if (isShow)
                {
                    BarAwarenessGrayFillAmountList[barIndex].fillAmount = awareness;
                    BarAwarenessGrayIconList[barIndex].fillAmount = WorldManager.Instance.GetCountDownPercentForAwareness(regionId);
                }
                BarAwarenessGrayTransList[barIndex].gameObject.SetActive(isShow);
            }
        }

        /// <summary>
        /// Hides every bar and background, then shows only the listed bars that exist. A null or
        /// empty list leaves everything hidden. Each background is shown when any bar in its group
        /// (0–1, 2–4, 5–7) is listed.
        /// </summary>
        protected void _ShowBarByIndex(List<int> indexList)
        {
            _HideAllBars();
            _HideAllBarBackground();
            if (indexList != null && indexList.Count > 0)
            {
                for (int i = 0; i < indexList.Count; ++i)
                {
                    if (BarTransList.Count > indexList[i] && BarTransList[indexList[i]] != null)
                    {
                        BarTransList[indexList[i]].gameObject.SetActive(true);
                    }
                }

                if (indexList.Contains(0) || indexList.Contains(1))
                {
                    BarBackground_0_2.SetActive(true);
                }
                if (indexList.Contains(2) || indexList.Contains(3) || indexList.Contains(4))
                {
                    BarBackground_3_4.SetActive(true);
                }
                if (indexList.Contains(5) || indexList.Contains(6) || indexList.Contains(7))
                {
                    BarBackground_5_7.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Expects BarTransList to hold maxBarCount entries, as _initialize builds it, with null
        /// for missing bars.
        /// </summary>
        protected void _HideAllBars()
        {
            for (int i = 0; i < maxBarCount; ++i)
            {
                if (BarTransList[i] != null)
                    BarTransList[i].gameObject.SetActive(false);
            }
        }

        protected void _HideAllBarBackground()
        {
            if (BarBackground_0_2 != null)
                BarBackground_0_2.SetActive(false);
            if (BarBackground_3_4 != null)
                BarBackground_3_4.SetActive(false);
            if (BarBackground_5_7 != null)
                BarBackground_5_7.SetActive(false);
        }

        /// <summary>
        /// Redraws icons, arrows and lines from the learnt state and updates the points text.
        /// </summary>
        protected virtual void _RefreshAllDisplay()
        {
            _RefreshIconDisplay();
            _RefreshArrowDisplay();
            _RefreshLineDisplay();
            DFPText.text = DarkForceManager.Instance.DarkForcePoints.ToString();
        }

        protected virtual void _RefreshIconDisplay()
        {
            foreach (AbilityIcon icon in _viewDic.Values)
            {
                icon.RefreshDisplay();
            }
        }

        protected void _RefreshLineDisplay()
        {
            foreach (AbilityLine line in _LineDic.Values)
            {
                line.RefreshDisplay();                
            }
        }

        protected void _RefreshArrowDisplay()
        {
            foreach (AbilityArrow arrow in _arrowList)
            {
                arrow.RefreshDisplay();
            }
        }

        /// <summary>
        /// Records the owning region of an ability once, in first-learn order. Repeat regions keep
        /// their first position.
        /// </summary>
        protected virtual void _InsertLastLearnAbilityByRegionId(int iconId)
        {
            int belongRegionId = AbilityManager.Instance.AbilityDictionary[iconId].belongRegionId;
            if (!_lastLearnAbilityBelongRegionList.Contains(belongRegionId))
                _lastLearnAbilityBelongRegionList.Add(belongRegionId);
        }
    }
}
