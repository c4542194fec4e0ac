/*
 * Drives the single disaster-launch button on the in-game HUD. It loads the disaster table rows
 * for the current game phase, refreshes the button's progress bar, count text and highlight every
 * frame, and turns button clicks into selecting or clearing a disaster type. Selecting goes
 * through the activeType setter, which adds precast camera effects, shows the precast panel and
 * hides fog, coin and CO2 visuals; clearing undoes these. While a type is selected, an earth click
 * is checked against block highlighting and the disaster track table, and a valid click spawns a
 * disaster at the block, clears the selection and starts the cooldown. Initialize must run before
 * icon clicks reach this class, and RefreshData must have loaded a row for the icon's type before
 * RefreshUI runs with a non-null hud.
 */
using Assets.Script;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Skill;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Script.UI
{
    public class UIDisasterCreator : MonoBehaviour
    {
        /// <summary>
        /// The only icon placed in the icon list; Reset gives it the HURRICANE type, and RefreshUI
        /// looks up its table row by that type.
        /// </summary>
        [SerializeField]
        private UIDisasterCreatorIcon _hurricaneIcon;
        /// <summary>
        /// Icon sprites chosen by RefreshData: the first for Phase1 or phase value 0, the second
        /// for Phase2, the third for both Phase3 and Phase4.
        /// </summary>
        [SerializeField]
        private Sprite phase1_icon_icon;
        [SerializeField]
        private Sprite phase2_icon_icon;
        [SerializeField]
        private Sprite phase3_icon_icon;
        /// <summary>
        /// Shows the available disaster count in red, or a grey 0 while the HUD's disable image is
        /// active.
        /// </summary>
        [SerializeField]
        private Text Text_availableCount;
        [SerializeField]
        private CanvasGroup disasterIconGroup;
        public static readonly string[] layerNames = new string[] { "Region", "Sea" };
        private bool _initialized = false;
        /// <summary>
        /// Icons whose onClick is wired to OnClickButton by Initialize and which RefreshUI updates
        /// on every frame.
        /// </summary>
        private List<UIDisasterCreatorIcon> _iconList = new List<UIDisasterCreatorIcon>();
        /// <summary>
        /// Backing field of activeType; Reset writes it directly, which skips the setter's effect,
        /// panel and visibility changes.
        /// </summary>
        private EDisasterType _activeType = EDisasterType.NONE;
        /// <summary>
        /// Must be assigned from outside; while it is null, RefreshUI and OnClickButton return at
        /// once.
        /// </summary>
        [HideInInspector]
        public Panel_InGameHUD hud = null;

        /// <summary>
        /// Launch-cost rows keyed by disaster type, filled by RefreshData from the rows of the
        /// current phase; rows for types absent from a later phase are not removed.
        /// </summary>
        private Dictionary<EDisasterType, DisasterTableStatic> _tables = new Dictionary<EDisasterType, DisasterTableStatic>();

        /// <summary>
        /// Progress seen on the previous refresh; a value dropping below it is what triggers the
        /// last segment's flash.
        /// </summary>
        private float _lastProgress;

        public EDisasterType activeType
        {
            get { return _activeType; }
            // Each assignment runs one branch, NONE tearing the precast state down and any other
            // type setting it up, and only then stores the value.
            set
            {
                var panelBillboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                if (value == EDisasterType.NONE)
                {
                    panelBillboard.OnDisasterUnselect();
                    // The precast components live on the UI camera object; Destroy only takes
                    // effect at the end of the frame, so each component is still usable when
                    // DestroyManual is called right after it.
                    GameObject cameraWrapper = GameObject.Find("UI/UICamera");
                    DisasterPrecastEffect precastEffect = cameraWrapper.GetComponent<DisasterPrecastEffect>();
                    DisasterPrecastFullScreen preCastFullscreen = cameraWrapper.GetComponent<DisasterPrecastFullScreen>();
                    DisasterPrecastFullScreen_Low preCastFullscreen_low = cameraWrapper.GetComponent<DisasterPrecastFullScreen_Low>();
                    if (null != precastEffect)
                    {
                        GameObject.Destroy(precastEffect);
                        precastEffect.DestroyManual();
                    }

                    if (null != preCastFullscreen)
                    {
                        GameObject.Destroy(preCastFullscreen);
                        preCastFullscreen.DestroyManual();
                    }
                    if (null != preCastFullscreen_low)
                    {
                        GameObject.Destroy(preCastFullscreen_low);
                        preCastFullscreen_low.DestroyManual();
                    }
                    UIGeneralManager.Instance.ShowPanel(UIPanelType.Disaster_Precast, false);
                    // Visuals are restored only outside a sequence; during one, the hidden layers
                    // and CO2 alpha stay as they are.
                    if (!WorldManager.Instance.IsSequenceStart)
                    {
                        ShowHideVisualSomeElements(false);
                    }
                    DisasterManager.Instance.IsShowIllegalPlaceTip = false; //取消選取，就把illegal UI關掉
                }
                else
                {
                    panelBillboard.OnDisasterSelect();
                    GameObject cameraWrapper = GameObject.Find("UI/UICamera");
                    cameraWrapper.AddComponent<DisasterPrecastEffect>();
                    // Only one full-screen variant is added, chosen by the quality setting; the
                    // NONE branch looks for both, so whichever was added gets removed.
                    if (Singleton<GlobalSettings>.Instance.IsUseHighQuality)
                    {
                        cameraWrapper.AddComponent<DisasterPrecastFullScreen>();
                    }
                    else
                    {
                        cameraWrapper.AddComponent<DisasterPrecastFullScreen_Low>();
                    }
                    UIGeneralManager.Instance.ShowPanel(UIPanelType.Disaster_Precast, true);
                    // Selecting hides the fog, coin and CO2 visuals regardless of the sequence
                    // state.
                    ShowHideVisualSomeElements(true);
                }
                _activeType = value;
            }
        }

        /// <summary>
        /// Reports whether any disaster type is selected; IsButtonSelected gives the same answer
        /// from the field instead of the property.
        /// </summary>
        public bool IsButtonActive()
        {
            return activeType != EDisasterType.NONE;
        }

        /// <summary>
        /// Clears the selection through the setter, so the precast effects, panel and tip flag are
        /// reset as well.
        /// </summary>
        public void InactiveButton()
        {
            activeType = EDisasterType.NONE;
        }

        /// <summary>
        /// Applies one hide or show state to three things: the PollutionFog and Coin layers on the
        /// earth camera, the CO2Bubble layer on the earth UI camera, and the alpha of every source
        /// node's CO2 VFX canvas group. When hiding, each layer mask is inverted before it goes to
        /// UpdateCameraCullingMask, which also receives isHide.
        /// </summary>
        public void ShowHideVisualSomeElements(bool isHide)
        {
            //for Pollution fog
            var mask = 1 << LayerMask.NameToLayer("PollutionFog") | 1 << LayerMask.NameToLayer("Coin");
            // Shift binds tighter than |, so the mask holds just the two layer bits; e.g. layers 8
            // and 9 give 256 | 512 = 768, and hiding inverts that to every bit except those two.
            if (isHide)
            {
                mask = ~mask;
            }

            CameraControl.Instance.UpdateCameraCullingMask(
                mask
                , CameraControl.ECameraType.EarthCamera
                , isHide
            );

            //CO2Bubble
            mask = 1 << LayerMask.NameToLayer("CO2Bubble");
            if (isHide)
            {
                mask = ~mask;
            }
            
            CameraControl.Instance.UpdateCameraCullingMask(
                mask,
                CameraControl.ECameraType.EarthUICamera,
                isHide
            );

            // Walks every source node in every region; nodes without a CO2 effect or VFX are
            // skipped, and alpha 0 hides the VFX while 1 shows it.
            Region region;
            var collection = WorldManager.Instance.GetRegionDictionary().Values;
            SourceNode sourceNode;
            foreach (var _region in collection)
            {
                region = _region as Region;
                foreach (var item in region.sourceNodeDictionary.Values)
                {
                    sourceNode = (SourceNode)item;
                    if (sourceNode.CO2EffectBehaviour != null)
                    {
                        if (sourceNode.CO2EffectBehaviour.CO2VFX != null)
                        {
                            sourceNode.CO2EffectBehaviour.CO2VFX.canvasGroup.alpha = isHide ? 0 : 1;
                        }
                    }
                }
            }
        }

        // Use this for initialization
        public void Initialize()
        {
            // The guard keeps OnClickButton from being subscribed a second time, which would make
            // each click run it twice.
            if (_initialized)
            {
                return;
            }

            _iconList.Clear();
            // Only the hurricane icon is registered, so every loop over this list handles that
            // single icon.
            _iconList.Add(_hurricaneIcon);

            UIDisasterCreatorIcon icon = null;
            for (var i = 0; i < _iconList.Count; i++)
            {
                icon = _iconList[i] as UIDisasterCreatorIcon;
                icon.onClick += OnClickButton;
            }
            _initialized = true;
        }

        /// <summary>
        /// Earth clicks and phase changes are handled only while this component is enabled;
        /// OnDisable removes the same two handlers.
        /// </summary>
        void OnEnable()
        {
            EventManager.Instance.OnClickEarth += OnClickedEarth;
            EventManager.Instance.OnGamePhaseChange += OnGamePhaseChanged;
        }

        public void OnDisable()
        {
            EventManager.Instance.OnClickEarth -= OnClickedEarth;
            EventManager.Instance.OnGamePhaseChange -= OnGamePhaseChanged;
        }

        /// <summary>
        /// Sets the icon type and clears the selection without the setter, then loads this phase's
        /// rows and sprite before the first UI refresh, which needs a row for HURRICANE.
        /// </summary>
        public void Reset()
        {
            _hurricaneIcon.type = EDisasterType.HURRICANE;

            _activeType = EDisasterType.NONE;
            RefreshData();
            RefreshUI();
        }

        public bool IsButtonSelected()
        {
            return (_activeType != EDisasterType.NONE);
        }

        /// <summary>
        /// RefreshUI runs every frame, so progress, count and highlight follow the managers without
        /// any events.
        /// </summary>
        void Update()
        {
            RefreshUI();
            CheckRayCastForPutDisaster();
        }

        private void RefreshData()
        {
            // Game phase as an integer, compared against each row's DisasterStage.
            var stage = (int)WorldManager.Instance.CurrentGamePhase;
            var _sTable = null as DisasterTableStatic;
            var disasterID = EDisasterType.NONE;
            // If several rows share a DisasterId, the later one overwrites the earlier in _tables.
            var tableList = Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>((tb) =>
            {
                return tb.DisasterStage == stage;
            });

            for (var i = 0; i < tableList.Count; i++)
            {
                _sTable = tableList[i];
                disasterID = (EDisasterType)_sTable.DisasterId;

                _tables[disasterID] = _sTable;
            }

            UIDisasterCreatorIcon icon = null;
            for (var i = 0; i < _iconList.Count; i++)
            {
                icon = _iconList[i] as UIDisasterCreatorIcon;
                // Phase value 0 falls back to the first sprite; a phase outside these cases keeps
                // whatever sprite is already set.
                if (WorldManager.Instance.CurrentGamePhase == GamePhase.Phase1 || (int)WorldManager.Instance.CurrentGamePhase == 0)
                {
                    icon.imgIcon.GetComponent<Image>().sprite = phase1_icon_icon;
                } else if (WorldManager.Instance.CurrentGamePhase == GamePhase.Phase2)
                {
                    icon.imgIcon.GetComponent<Image>().sprite = phase2_icon_icon;
                } else if (WorldManager.Instance.CurrentGamePhase == GamePhase.Phase3 || WorldManager.Instance.CurrentGamePhase == GamePhase.Phase4)
                {
                    icon.imgIcon.GetComponent<Image>().sprite = phase3_icon_icon;
                }
            }
        }

        private void RefreshUI()
        {
            if(hud == null)
            {
                return;
            }
            // While the HUD's disable image shows, the count reads a grey 0 and the icons are left
            // as they were; colours are written only when they change.
            if (hud.disableButtonImage.activeSelf)
            {
                if(Text_availableCount.color != Color.grey)
                {
                    Text_availableCount.color = Color.grey;
                }
                Text_availableCount.text = 0.ToString();
                return;
            } else
            {
                if (Text_availableCount.color != Color.red)
                {
                    Text_availableCount.color = Color.red;
                }
            }
            UIDisasterCreatorIcon icon = null;
            for (var i = 0; i < _iconList.Count; i++)
            {
                icon = _iconList[i] as UIDisasterCreatorIcon;
                var disasterType = icon.type;
                // Throws if no row for this type was loaded by RefreshData in the current or an
                // earlier phase.
                var table = _tables[disasterType];
                var currentNeedDarkForce = table.LaunchCost;
                var disasterCount = (DisasterManager.Instance.disasterPointManager.userAvailableDisasterCount);
                // A launch needs at least one available disaster and no running cooldown; the dark
                // force cost is checked separately below.
                var canAffordDisaster = disasterCount > 0 && !DisasterManager.Instance.IsDuringCoolDown;
                var progress = DisasterManager.Instance.disasterPointManager.userDisasterPointProgress;
                var hasEnoughDarkForce = DarkForceManager.Instance.DarkForcePoints >= currentNeedDarkForce;

                icon.imgProgress.fillAmount = progress;

                // Progress falling below last refresh's value flashes the last bar, index segment
                // count minus one.
                if (_lastProgress > progress)
                {
                    icon.OnFlashBar(WorldManager.Instance.DisasterIconSegmentCount - 1);
                }
                _lastProgress = progress;
                // Index of the last completed segment; e.g. with 4 segments, progress 0.6 gives
                // floor(2.4) - 1 = 1, 0.2 gives -1 which flashes nothing, and 1.0 gives 3.
                // OnFlashBar ignores an index equal to its previous one, so a bar is not
                // retriggered every frame.
                var currentFlashId = Mathf.FloorToInt(progress * WorldManager.Instance.DisasterIconSegmentCount) - 1;
                icon.OnFlashBar(currentFlashId);

                // The icon takes clicks only when a disaster is available, no cooldown runs and
                // the dark force covers the launch cost.
                icon.imgBg.raycastTarget = canAffordDisaster && hasEnoughDarkForce;

                // Written once per icon; with the single icon in the list this is its count.
                Text_availableCount.text = disasterCount.ToString();

                bool isActive = activeType == disasterType;

                // A selected icon shows its selected image and hides the full VFX; an unselected
                // one shows the VFX whenever a disaster could be launched.
                if (isActive)
                {
                    icon.vfxFull.gameObject.SetActive(false);
                    icon.imgSelected.gameObject.SetActive(true);
                }
                else
                {
                    icon.vfxFull.gameObject.SetActive(canAffordDisaster);
                    icon.imgSelected.gameObject.SetActive(false);
                }
            }
        }

        private void CheckRayCastForPutDisaster()
        {
        }

        /// <summary>
        /// Checks a click in this order: no HUD, cooldown, disabled HUD button, UI processing,
        /// tutorial block and no available disaster each stop it, with the wrong-area sound only
        /// for cooldown and no disaster. A passing click plays the disaster sound and then toggles
        /// the clicked icon's type as the selection.
        /// </summary>
        private void OnClickButton(object sender, PointerEventData data)
        {
            if (hud == null)
            {
                return;
            }
            if (DisasterManager.Instance.IsDuringCoolDown)
            {
                //Attach Click SFX
                SoundManager.PlaySFX("ui_ingame_area_wrong", false, 0, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck);
                return;
            }
            
            if (hud.disableButtonImage.activeSelf)
            {
                return;
            }
            
            if(UIManager.Instance.IsProcessing)
            {
                return;
            }
            if(WorldManager.Instance.FobitDisasterButtonForTutorial)
            {
                return;
            }
            
            var disasterCount = DisasterManager.Instance.disasterPointManager.userAvailableDisasterCount;
            if (disasterCount < 1)
            {
                //Attach Click SFX
                SoundManager.PlaySFX("ui_ingame_area_wrong", false, 0, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck);
                return;
            }

            SoundManager.PlaySFX("ui_ingame_disaster", false, 0, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck);

            var icon = sender as UIDisasterCreatorIcon;
            // During a sequence, clicking the selected icon again does not clear it, though the
            // disaster sound has already played.
            if (icon.type == activeType && WorldManager.Instance.IsSequenceStart)
            {
                return;
            }
            if (icon.type == activeType)
            {
                activeType = EDisasterType.NONE;
            }
            else
            {
                //Is in tutorial mode, performed tutorial_step_id: 232
                activeType = icon.type;
                // Tutorial step 232 is logged only when a tutorial layout exists and no sequence
                // runs; the hint panel is shown on every selection.
                if (WorldManager.Instance.maxTutorialLayout > 0)
                {
                    if (!WorldManager.Instance.IsSequenceStart)
                    {
                        var _trackParam = new Dictionary<DataTrack.EDataTrackType, object>();
                        _trackParam.Add(DataTrack.EDataTrackType.Tutorial_Step_ID, 232);
                        _trackParam.Add(DataTrack.EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
                        DataTrack.DataTrackBase.Instance.SetEventLog(DataTrack.EDataTrackType.tutorial, _trackParam);
                    }
                }
                UIManager.Instance.ShowPanel(UIPanelType.InGame_TutorialHint);

            }

            RefreshUI();
        }

        /// <summary>
        /// Places the selected disaster where the earth was clicked, or flags the spot as illegal
        /// and keeps the selection.
        /// </summary>
        private void OnClickedEarth(object sender, EarthClickEventArgs args)
        {
            if (activeType == EDisasterType.NONE)
            {
                return;
            }
            
            // Without a region, a click is legal only on a highlighted block that has an entry in
            // the disaster track table; with a region, block highlighting alone decides, and
            // args.block must be set in that case.
            if (args.region == null)
            {
                if(args.block == null)
                {
                    DisasterManager.Instance.IsShowIllegalPlaceTip = true;
                } else
                {
                    if (!DisasterManager.Instance.GetDisasterTrackDictionary().ContainsKey(args.block.blockId) || !args.block.IsHighlighted)
                    {
                        DisasterManager.Instance.IsShowIllegalPlaceTip = true;
                    }
                    else
                    {
                        DisasterManager.Instance.IsShowIllegalPlaceTip = false;
                    }
                }
            } else
            {                
                if (!args.block.IsHighlighted)
                {
                    DisasterManager.Instance.IsShowIllegalPlaceTip = true;
                }
                else
                {
                    DisasterManager.Instance.IsShowIllegalPlaceTip = false;
                }
            }

            // An illegal spot leaves the selection active, so another spot can be clicked; the tip
            // flag stays set until the next click or a deselection.
            if(DisasterManager.Instance.IsShowIllegalPlaceTip)
            {
                //Attach Click SFX
                SoundManager.PlaySFX("ui_ingame_area_wrong", false, 0, float.MaxValue, float.MaxValue, new Vector3(), null, SoundDuckingSetting.DoNotDuck);
                return;
            }
            
            SoundManager.PlaySFXOnCap("item_thermal", "Disaster");
            //Is in tutorial mode, performed tutorial_step_id: 233
            if (WorldManager.Instance.maxTutorialLayout > 0)
            {
                if(!WorldManager.Instance.IsSequenceStart)
                {
                    var _trackParam = new Dictionary<DataTrack.EDataTrackType, object>();
                    _trackParam.Add(DataTrack.EDataTrackType.Tutorial_Step_ID, 233);
                    _trackParam.Add(DataTrack.EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
                    DataTrack.DataTrackBase.Instance.SetEventLog(DataTrack.EDataTrackType.tutorial, _trackParam);
                }
            }
            

            // The block's position is passed as both position arguments, and the disaster is
            // created as HOTAIR whatever type is selected.
            var position = args.block.transform.position;
            
            DisasterManager.Instance.CreateUserDisaster(EDisasterType.HOTAIR, position, position, false);

            // Clearing goes through the setter, removing the precast effects before the cooldown
            // starts; the refresh then shows the new state in the same frame.
            activeType = EDisasterType.NONE;
            DisasterManager.Instance.StartCoolDown();
            RefreshUI();
        }

        /// <summary>
        /// A new phase can change both the launch-cost rows and the icon sprite, so both are
        /// reloaded before redrawing.
        /// </summary>
        private void OnGamePhaseChanged(object sender, GamePhaseChangeEventArgs e)
        {
            RefreshData();
            RefreshUI();
        }
    }
}
