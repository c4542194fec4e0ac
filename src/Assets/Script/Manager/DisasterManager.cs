/*
 * Runs the lifecycle of disasters on the planet. It creates them through one factory per disaster
 * type, keeps the list of active ones, answers per-type questions from the static disaster table
 * for the current game phase, adds disaster points over time, runs a cooldown timer and saves and
 * loads its own state. Initialize must run first: it builds the root transforms, the factory
 * dictionary, the point manager, the VFX managers and the cluster data, and then calls Reset,
 * which depends on those managers. The creation path goes from CreateUserDisaster to
 * CreateDisaster to CreateDisasterInternal, which asks the type's factory for the object.
 * CreateDisaster then adds the disaster to the active list, registers it on the affected city and
 * starts it. The virtual members with neutral defaults give subclasses a place to add skill
 * bonuses and the candidate-block logic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Skill;
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Utilities;
using Assets.Script.Utility;
using Assets.Script.UI;
using Assets.Script.SaveLoad;
using Assets;
using Assets.Script.Skill.DisasterAdditionalEffect;
using Assets.Script.Plugin.Models;
using DataTrack;

using JsonUtility = UnityEngine.JsonUtility;
using Random = UnityEngine.Random;

namespace Assets.Script.Manager
{
    /// <summary>
    /// Works as a scene singleton: Awake keeps the first instance in _instance and destroys the
    /// GameObject of any later one. Other classes reach it through Instance, and this class also
    /// calls its own managers through Instance.
    /// </summary>
    public class DisasterManager : MonoBehaviour, ISerializableData
    {
        public float vfxSpreadDecay = 0.46f;
        public float displayMultiplyOnDamage = 1f;

        /// <summary>
        /// The inspector shows this value as a slider limited to the range 6 to 20.
        /// </summary>
        [Range(6f, 20f)]
        public float FOV_ShowKeyblockIcon;

        public List<SDisasterVFXBg> disasterVFXBgPrefabList;

        public float SecDstChanceAbove80 = 0.0f;
        public float SecDstChanceAbove60 = 0.0f;
        public float SecDstChanceAbove40 = 0.0f;
        public float SecDstChanceAbove20 = 0.0f;
        public float SecDstChanceAbove0 = 0.0f;

        /// <summary>
        /// Names this manager's section in the save data. The keys inside the section come from
        /// SaveLoadItem through T().
        /// </summary>
        public const string SAVE_LOAD_KEY = "DisasterManager";

        [Space(10)]
        [Tooltip("How many game rounds to fade the highlight block effect")]
        public int highlightFadeSpeed = 3;
        public int HumanConflictSpreadDelay;
        public int HumanConflictSpreadDelayDecay;
        public int HumanConflictSpreadDelayMin;
        public GameObject HUDVFXCanvasPrefab;
        public GameObject DisasterDamageVFXPrefab;
        public GameObject DarkForcePointVFXPrefab;
        public GameObject DisasterPointVFXPrefab;

        public GameObject HintVFXPrefab;
        /// <summary>
        /// T() turns each member into its ordinal as a string, so the saved keys are "0" to "14".
        /// Reordering or inserting members changes the keys, and saves written with the old order
        /// would then be read into the wrong fields. Serialize here writes every member except
        /// TOKENCOUNTDOWN.
        /// </summary>
        protected enum SaveLoadItem
        {
            CREATEDDISASTERCOUNT,
            USERCREATEDDISASTERCOUNT,
            ABILITYDECREASEMAXDISASTERPOINTNEXT,
            USERCONTROLLEDDISASTER,
            DISASTERCANDIDATEBLOCKS,
            DEBRISFLOWATTACKCITYCOUNT,
            DISASTERPOSITION,
            DISASTERLIST,
            DISASTERPOINTMANAGER,
            DISASTERPOINTVFXMANAGER,
            AUTODISASTERPOINT,
            MANUALTRIGGERRIOTCOUNT,
            TOKENCOUNTDOWN,
            ISDURINGCOOLDOWN,
            COOLDOWNCOUNT,
        }

        #region UI VFX
        public List<Sprite> disasterBlockIconSpriteList;
        public List<Color> disasterBlockIconColorList;
        /// <summary>
        /// Created by AddComponent in _InitDisasterVFXCanvas during Initialize. Reset calls Reset
        /// on it, so it must exist before Reset runs.
        /// </summary>
        [HideInInspector]
        public DisasterDamageVFXManager disasterDamageVFXManager;
        [HideInInspector]
        public DisasterPointVFXManager disasterPointVFXManager;
        /// <summary>
        /// A plain object built in _InitDisasterPoint. It holds the player's disaster point gauge
        /// and the count of disasters still available.
        /// </summary>
        [HideInInspector]
        public DisasterPointManager disasterPointManager;
        [HideInInspector]
        public DisasterHintVFXManager disasterHintVFXManager;
        #endregion

        /// <summary>
        /// InitDisasterFactory fills this dictionary. Every creation and destruction looks up the
        /// factory by disaster type, so a type with no entry throws KeyNotFoundException at the
        /// lookup.
        /// </summary>
        [HideInInspector]
        public Dictionary<EDisasterType, Skill.DisasterFactory.AbstractDisasterFactory> DisasterFactoryDic;

        /// <summary>
        /// Built by the virtual _InitBlockClusterData. It supplies the block groups for
        /// HighlightKeyBlock and the test in ShouldBlockHighlightForDisaster.
        /// </summary>
        protected BlockClusterData _blockClusterData;
        /// <summary>
        /// Filled from disasterVFXBgPrefabList by RefreshVFXBgPrefabDictionary. It is keyed by
        /// type, and a later list entry replaces an earlier one with the same type.
        /// </summary>
        private Dictionary<EDisasterType, SDisasterVFXBg> _disasterVFXBgPrefabDictionary;

        public Dictionary<EDisasterType, SDisasterVFXBg> DisasterVFXBgPrefabDictionary
        {
            get
            {
                return _disasterVFXBgPrefabDictionary;
            }
        }
        /// <summary>
        /// Builds up in phases 3 and 4 and is released into the point manager in chunks by
        /// OnUpdate. Reset does not clear it, but Serialize and Deserialize carry it.
        /// </summary>
        private float _autoDisasterPoint;
        /// <summary>
        /// Holds disasters in creation order. CreateDisaster and Deserialize append to it,
        /// RemoveActiveDisasterInList removes single items, and ClearActiveDisasterList destroys
        /// all of them. Serialize writes positions and data in this order, and Deserialize matches
        /// the two lists back together by index.
        /// </summary>
        private List<DisasterBase> _activeDisasterList = new List<DisasterBase>();

        /// <summary>
        /// 準備發生災害的候選block id
        /// </summary>
        protected List<int> _disasterCandidateBlocks;

        protected int debrisFlowAttackCityCount = 0;        //泥流襲城次數
        private int _manualTriggerRiotCount = 0;            //手動觸發騷亂次數
        public int ManualTriggerRiotCount
        {
            get { return _manualTriggerRiotCount; }
            set { _manualTriggerRiotCount = value; }
        }
        private int _wildFireTotalCount = 0;                //點過的火山數量
        public int WildFireTotalCount {
            get { return _wildFireTotalCount; }
            set { _wildFireTotalCount = value; }
        }
        private int _manualWildFireCount = 0;               //手動造成野火災害的次數
        public int ManualWildFireCount
        {
            get { return _manualWildFireCount; }
            set { _manualWildFireCount = value; }
        }

        /// <summary>
        /// StartCoolDown sets this flag and OnUpdateCoolDown clears it once _coolDownCount runs
        /// out. Both values are saved, so a cooldown that is running carries across a load.
        /// </summary>
        private bool _isDuringCoolDown = false;
        public bool IsDuringCoolDown { get { return _isDuringCoolDown; } }
        private float _coolDownCount = 0f;

        private static DisasterManager _instance;
        public static DisasterManager Instance
        {
            get { return _instance; }
        }

        [SerializeField]
        private Material _matDisasterTrackValid;
        [SerializeField]
        private Material _matDisasterTrackInvalid;

        /// <summary>
        /// CreateDisasterInternal increments this count, including when Deserialize rebuilds
        /// disasters. While the count is still zero, the next created disaster's instance id is
        /// stored in _firstDisasterInstanceId.
        /// </summary>
        private int _createdDisasterCount;
        private int _userCreatedDisaterCount;
        /// <summary>
        /// GetDisasterByType never returns the disaster with this instance id. Reset zeroes the
        /// count, so the next disaster created after a Reset becomes the new first one.
        /// </summary>
        private int _firstDisasterInstanceId;
        private bool _abilityDecreaseMaxDisasterPointNext;
        private bool _usercontrolledDisaster = false;
        public bool UsercontrolledDisaster
        {
            get { return _usercontrolledDisaster; }
            set { _usercontrolledDisaster = value; }
        }

        public int createdDisaterCount { get { return _createdDisasterCount; } }
        public int userCreatedDisaterCount { get { return _userCreatedDisaterCount; } }

        /// <summary>
        /// Returns true only when drag-disaster is enabled, the player has not yet controlled a
        /// disaster, and at least one active disaster is neither FAMINE nor RIOT. For example,
        /// [FAMINE, RIOT] gives false and [RIOT, FLOOD] gives true. With an empty list the flag
        /// stays true and Count &gt; 0 fails, so the result is false.
        /// </summary>
        public bool showDisasterTip
        {
            get
            {
                if (Singleton<GameSettings>.Instance.IsEnableDragDisaster)
                {
                    bool fireOrHuman = true;
                    foreach (DisasterBase d in _activeDisasterList)
                    {
                        if (d.type != EDisasterType.FAMINE && d.type != EDisasterType.RIOT)
                        {
                            fireOrHuman = false;
                            break;
                        }
                    }
                    return !_usercontrolledDisaster && _activeDisasterList.Count > 0 && !fireOrHuman;
                }
                return false;
            }
            
        }

        /// <summary>
        /// Parent for disaster objects. Initialize creates it under the planet on the "Disaster"
        /// layer.
        /// </summary>
        private Transform _tfDisasterRoot;
        /// <summary>
        /// 建立災害的父節點
        /// </summary>
        public Transform DisasterRoot { get { return _tfDisasterRoot; } }
        private Transform _tfDisasterTrackRoot;
        public Transform DisasterTrackRoot { get { return _tfDisasterTrackRoot; } }

        private DisasterBase _selectedDisaster;
        public DisasterBase selectedDisaster
        {
            get
            {
                return _selectedDisaster;
            }
            set
            {
                _selectedDisaster = value;
            }
        }
        public List<DisasterBase> activeDisasterList
        {
            get
            {
                return _activeDisasterList;
            }
        }
        public Material MatDisasterTrackValid
        {
            get
            {
                return _matDisasterTrackValid;
            }
        }
        public Material MatDisasterTrackInvalid
        {
            get
            {
                return _matDisasterTrackInvalid;
            }
        }
        /// <summary>
        /// Created in Initialize. GetDisasterTrackDictionary exposes its track data.
        /// </summary>
        private DisasterStartPointAnalyzer _startPointAnalyzer;

        private bool _isTapOnIllegalPlace = false;
        public bool IsShowIllegalPlaceTip
        {
            get { return _isTapOnIllegalPlace; }
            set { _isTapOnIllegalPlace = value; }
        }
        /// <summary>
        /// The order of steps matters. Both roots are parented to the planet, the events are
        /// subscribed, and the factories, point manager, VFX managers, cluster data and background
        /// dictionary are built. Reset comes last because it calls Reset on every manager created
        /// earlier. Each call creates a new pair of root GameObjects and subscribes the ability
        /// handlers again.
        /// </summary>
        public void Initialize()
        {
            GameObject disasterParent = new GameObject("Disasters");
            _tfDisasterRoot = disasterParent.transform;
            disasterParent.layer = LayerMask.NameToLayer("Disaster");

            // The local values are set before SetParent with worldPositionStays false. Unity keeps
            // those local values, so the root sits at the planet's local origin with unit scale.
            _tfDisasterRoot.transform.position = Vector3.zero;
            _tfDisasterRoot.transform.localScale = Vector3.one;
            _tfDisasterRoot.SetParent(WorldManager.Instance.m_planetEarth, false);
            
            GameObject disasterTrackGo = new GameObject("DisasterTracks");
            disasterTrackGo.layer = LayerMask.NameToLayer("Disaster");

            _tfDisasterTrackRoot = disasterTrackGo.transform;
            _tfDisasterTrackRoot.transform.position = Vector3.zero;
            _tfDisasterTrackRoot.transform.localScale = Vector3.one;
            _tfDisasterTrackRoot.SetParent(WorldManager.Instance.m_planetEarth, false);

            // The handlers are empty in this class. The subscriptions only give subclasses or
            // later code a place to react to ability changes.
            EventManager.Instance.OnAbilityGenerated += OnAbilityGenerated;
            EventManager.Instance.OnAbilityDegenerated += OnAbilityDegenerated;
            _startPointAnalyzer = new DisasterStartPointAnalyzer();
            _disasterCandidateBlocks = new List<int>();
            InitDisasterFactory();

            _InitDisasterPoint();
            _InitDisasterVFXCanvas();
            
            _InitBlockClusterData();

            _disasterVFXBgPrefabDictionary = new Dictionary<EDisasterType, SDisasterVFXBg>();
            RefreshVFXBgPrefabDictionary();

            Reset();

        }

        /// <summary>
        /// Only starts when the in-game HUD panel exists; without it the call does nothing. The
        /// count starts at the global table's cooldown length and the HUD receives a full ratio of
        /// 1.
        /// </summary>
        public void StartCoolDown()
        {
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (hud != null)
            {
                _isDuringCoolDown = true;
                _coolDownCount = WorldManager.Instance.GlobalTable.DisatserCooldown;
                hud.OnUpdateCoolDownForDisaster(1f);
            }
        }


        /// <summary>
        /// Disaster CoolDown count
        /// </summary>
        public void OnUpdateCoolDown()
        {
            // Counts down by game delta time each call while the flag is set. Example: a cooldown
            // of 3 with a delta of 1 sends ratios of about 0.67, 0.33 and 0. The next call sees 0,
            // clears the flag, clamps the count to 0 and sends 0 again.
            if (_isDuringCoolDown)
            {
                if (_coolDownCount <= 0f)
                {
                    _isDuringCoolDown = false;
                    _coolDownCount = 0;
                }
                else
                {
                    _coolDownCount = _coolDownCount - TimeManager.Instance.deltaTime;
                }
                // The ratio goes from 1 at the start to 0 at the end and is sent to the HUD on
                // every call during the cooldown.
                float rate = _coolDownCount / WorldManager.Instance.GlobalTable.DisatserCooldown;
                Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                hud.OnUpdateCoolDownForDisaster(rate);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can supply its own cluster data before HighlightKeyBlock or
        /// ShouldBlockHighlightForDisaster use it.
        /// </summary>
        protected virtual void _InitBlockClusterData()
        {
            _blockClusterData = new BlockClusterData();
            
        }

        /// <summary>
        /// 在製作投影物件時，因應技能而調整二氧化碳增幅平衡
        /// </summary>
        /// <param name="disasterType"></param>
        /// <returns></returns>
        public virtual float IncreaseCarbonBySkills(EDisasterType disasterType)
        {
            // The base class adds no carbon. Subclasses override this to apply skill effects.
            return 0;
        }

        /// <summary>
        /// Base default: war is never triggered automatically.
        /// </summary>
        public virtual bool IsAutoTriggerWar()
        {
            return false;
        }

        /// <summary>
        /// Base default: tokens can be retrieved for every disaster type.
        /// </summary>
        public virtual bool IsTokenRetrieveEnable(EDisasterType disasterType)
        {
            return true;
        }

        /// <summary>
        /// Returns false for WAR, RIOT, FAMINE, PESTILENCE and TSUNAMI, and true for every other
        /// type, including any type added to the enum later.
        /// </summary>
        public virtual bool IsShelteredDisasterType(EDisasterType type){
            if(type == EDisasterType.WAR 
			   || type == EDisasterType.RIOT
			   || type == EDisasterType.FAMINE 
               || type == EDisasterType.PESTILENCE
               || type == EDisasterType.TSUNAMI)
			{
                return false;
			}

            return true;
		}

        /// <summary>
        /// The base candidate-block hooks below do nothing. GetDisasterCandidateBlocks returns null
        /// here, so callers of the base version get null rather than an empty list.
        /// </summary>
        public virtual void CalcDisasterCandidateBlocks(int disasterTokenCount)
        {
            
        }

        public virtual List<int> GetDisasterCandidateBlocks()
        {
            return null;
        }

        protected virtual void CleanDisasterCandidateBlocks()
        {

        }

        public virtual void HighlightDisasterCandidateBlocks(bool isHighlight)
        {

        }

        public virtual void TriggerDisastersOnCandidateBlocks()
        {

        }

        /// <summary>
        /// 檢查該城市地格的血量是否達到適合開戰的狀態(vulnerable hp)
        /// </summary>
        /// <returns>true表示目前該城市血量處於vulnerable hp, false表示條件未成立</returns>
        public virtual bool CheckVulnerableHPForWar(int cityId)
        {
            bool result = false;
            SourceNode city = WorldManager.Instance.GetSourceNode(cityId);
            if (city != null && city.CityHealthPoint > 0 && city.CityHealthPoint < city.CityVulnerableHealthPoint)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Destroys the active disasters through their factories before telling every factory to
        /// destroy all it holds. It then zeroes the counters and the selection, resets the managers
        /// and stops the cooldown. It does not touch _autoDisasterPoint, the riot and wildfire
        /// counts, _firstDisasterInstanceId or the candidate blocks.
        /// </summary>
        public virtual void Reset()
        {
            ClearActiveDisasterList();
            ResetDisasterFactory();
            _selectedDisaster = null;
            _createdDisasterCount = 0;
            _usercontrolledDisaster = false;
            _userCreatedDisaterCount = 0;
            debrisFlowAttackCityCount = 0;
            disasterDamageVFXManager.Reset();
            disasterPointManager.Reset();
            disasterPointVFXManager.Reset();
            disasterHintVFXManager.Reset();
            _isDuringCoolDown = false;
            _coolDownCount = 0f;

            // The dark-force point manager is not kept in a field, so it is looked up again here
            // by child name. The name must match the one used in _InitDisasterVFXCanvas.
            Transform darkPointVFXCanvasTrans = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DarkForcePointVFXManager");
            DarkForcePointVFXManager managerForVFXDarkForcePoint = darkPointVFXCanvasTrans.gameObject.GetComponent<DarkForcePointVFXManager>();

            managerForVFXDarkForcePoint.Reset();

        }

        /// <summary>
        /// Called from outside; Update only drives the cooldown. The loop uses an index and reads
        /// Count on each pass, so a disaster appended during the loop is also updated in the same
        /// pass.
        /// </summary>
        public void OnUpdate()
        {
            for (int i = 0; i < activeDisasterList.Count; i++)
            {
                activeDisasterList[i].OnUpdate();
            }
            
            // The two branches exclude each other. Above the maximum temperature, P4DisasterAuto
            // is added straight to the gauge on every call, and the phase 3/4 accumulation does
            // not run.
            if (WorldManager.Instance.WorldTemperature > WorldManager.Instance.GlobalTable.MaxTempature)
            {
                //取得全域參數表的災難增加點數 (高溫下果長^加值)
                Instance.disasterPointManager.Increase(WorldManager.Instance.GlobalTable.P4DisasterAuto);
            }
            else if (WorldManager.Instance.CurrentGamePhase == GamePhase.Phase3 || WorldManager.Instance.CurrentGamePhase == GamePhase.Phase4)
            {
                // Example: with a gauge length of 60 the chunk is 10. At 4 per call the total goes
                // 4, 8, 12; on the third call 10 is released and 2 stays. The test is strict, so
                // exactly 10 waits for the next call, and at most one chunk is released per call.
                _autoDisasterPoint += WorldManager.Instance.GlobalTable.P3DisasterAuto;
                float maxDisasterPoint = WorldManager.Instance.GlobalTable.P3DisasterGaugeLength / 6f;
                if (_autoDisasterPoint > maxDisasterPoint)
                {
                    Instance.disasterPointManager.Increase(maxDisasterPoint);
                    _autoDisasterPoint = _autoDisasterPoint - maxDisasterPoint;
                }
            }
            // The world population on the HUD is refreshed only while at least one disaster is
            // active.
            if (_activeDisasterList.Count > 0)
            {
                WorldManager.Instance.OnUpdateHUDWorldPopulation();
            }
        }

        /// <summary>
        /// Returns false when the HUD panel is not available.
        /// </summary>
        public bool IsUIDisasterButtonActive()
        {
            bool result = false;

            Panel_InGameHUD ingameHUDPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (ingameHUDPanel != null)
            {
                result = ingameHUDPanel.uiDisaterCreator.IsButtonActive();
            }

            return result;
        }

        public void ShutDownUIDisasterButton()
        {
            Panel_InGameHUD ingameHUDPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (ingameHUDPanel != null)
            {
                ingameHUDPanel.uiDisaterCreator.InactiveButton();
            }
        }

        /// <summary>
        /// Delegates to the cluster algorithm held in _blockClusterData.
        /// </summary>
        public bool ShouldBlockHighlightForDisaster(int blockId)
        {
            return _blockClusterData.clusterAlgorithm.ShouldBlockHighlight(blockId);
        }

        /// <summary>
        /// isHighlight is passed on to GetCurrentBlockCluster, so the cluster data can pick which
        /// set of groups to return. Every block in every group gets OnHighlight. Each group's first
        /// block acts as its leader and also gets DisplayIconIndicator. Groups must be non-empty
        /// and every id must be in the block dictionary, or the indexing throws.
        /// </summary>
        public void HighlightKeyBlock(bool isHighlight)
        {
            Block block = null;
            Dictionary<ELandscapeType, List<List<int>>> groupData = _blockClusterData.GetCurrentBlockCluster(isHighlight);

            foreach (KeyValuePair<ELandscapeType, List<List<int>>> kvp in groupData)
            {
                for (int j = 0; j < kvp.Value.Count; j++)
                {
                    for (int k = 0; k < kvp.Value[j].Count; k++)
                    {
                        int tempBlockId = kvp.Value[j][k];
                        block = WorldManager.Instance.GetBlockDictionary()[tempBlockId];
                        block.OnHighlight(isHighlight);
                    }

                    int leaderBlockId = kvp.Value[j][0];

                    //若要凸顯Block，但Snow上的Icon無法改變材質，故額外凸顯Snow上的Icon
                    Block leaderBlock = WorldManager.Instance.GetBlockDictionary()[leaderBlockId];
                    leaderBlock.DisplayIconIndicator(isHighlight);
                }
            }
        }

        /// <summary>
        /// Takes a hit effect from the pool. The type is assigned before Reset is called on the
        /// effect. Returns null when the pool gives no object.
        /// </summary>
        public GameObject CreateDisasterHitVfx(EDisasterType type)
        {
            GameObject go = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_HIT);
        
            if (go != null)
            {
                DisasterHitVFX vfx = go.GetComponent<DisasterHitVFX>();
                vfx.disasterType = type;
                vfx.Reset();
                
            }
        
            return go;
        }

        /// <summary>
        /// The type argument is not used. Every type gets the same pooled background object.
        /// </summary>
        public GameObject CreateDisasterDamageVfx(EDisasterType type)
        {
            GameObject go = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_BG);
            return go;
        }

        /// <summary>
        /// Adds or overwrites by type and never removes. An entry whose type has been dropped from
        /// the list stays in the dictionary until it is rebuilt.
        /// </summary>
        public void RefreshVFXBgPrefabDictionary()
        {
            for (int i = 0; i < disasterVFXBgPrefabList.Count; i++)
            {
                if (!_disasterVFXBgPrefabDictionary.ContainsKey(disasterVFXBgPrefabList[i].type))
                {
                    _disasterVFXBgPrefabDictionary.Add(disasterVFXBgPrefabList[i].type, disasterVFXBgPrefabList[i]);
                }
                else
                {
                    _disasterVFXBgPrefabDictionary[disasterVFXBgPrefabList[i].type] = disasterVFXBgPrefabList[i];
                }
            }
        }

        /// <summary>
        /// Casts the integers 1 to 14 to EDisasterType and adds a factory only for values that
        /// match a case. A type whose value falls outside 1 to 14, including 0, never gets a
        /// factory. Each new factory then gets OnDestroyAllDisasters through ResetDisasterFactory.
        /// </summary>
        public void InitDisasterFactory()
        {
            DisasterFactoryDic = new Dictionary<EDisasterType, Skill.DisasterFactory.AbstractDisasterFactory>();
            for (int i = 1; i < 15; i++)
            {
                EDisasterType type = (EDisasterType)i;
                switch (type)
                {
                    case EDisasterType.DEBRISFLOW:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryDebrisFlow());
                        break;
                    case EDisasterType.DROUGHT:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryDrought());
                        break;
                    case EDisasterType.EXTREMEHOT:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryExtremeHot());
                        break;
                    case EDisasterType.FAMINE:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryFamine());
                        break;
                    case EDisasterType.FLOOD:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryFlood());
                        break;
                    case EDisasterType.HOTAIR:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryHotAir());
                        break;
                    case EDisasterType.HURRICANE:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryHurricane());
                        break;
                    case EDisasterType.PESTILENCE:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryPestilence());
                        break;
                    case EDisasterType.RIOT:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryRiot());
                        break;
                    case EDisasterType.SANDSTORM:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactorySandstorm());
                        break;
                    case EDisasterType.WAR:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryWar());
                        break;
                    case EDisasterType.WILDFIRE:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryWildFire());
                        break;
                    case EDisasterType.TSUNAMI:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryTsunami());
                        break;
                    case EDisasterType.SEALEVELRISING:
                        DisasterFactoryDic.Add(type, new Skill.DisasterFactory.DisasterFactoryIcemelt());
                        break;
                }
            }
            ResetDisasterFactory();
        }

        public void ResetDisasterFactory()
        {
            foreach (KeyValuePair<EDisasterType, Skill.DisasterFactory.AbstractDisasterFactory> kv in DisasterFactoryDic)
            {
                kv.Value.OnDestroyAllDisasters();
            }
        }

        /// <summary>
        /// Returns the analyzer's dictionary directly; no copy is made here.
        /// </summary>
        public Dictionary<int, DisasterTrackInfo> GetDisasterTrackDictionary()
        {
            return _startPointAnalyzer.GetTrackDictionary();
        }

        #region Disaster type/info/static data reference related
        
        /// <summary>
        /// 依據不同的災害型態，取得干涉成本(目前災害生刻點數)
        /// </summary>
        /// <param name="type">災害類型</param>
        /// <param name="stage">GamePhase</param>
        /// <returns>干涉成本</returns>
        public int GetDisasterInteractionCost(EDisasterType type, GamePhase stage)
        {
            List<DisasterTableStatic> staticList = 
                Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>(table => (table.DisasterId == (int)type && table.DisasterStage == (int)stage));
            
            DisasterTableStatic dStatic = staticList[0];
            int result = dStatic.InteractCost;
            return result;
        }

        /// <summary>
        /// Refuses with null when no user disaster is available, unless isDebug is set. The
        /// available count is decreased before the disaster is built. The disaster is marked as
        /// enhanced and counted as user-created, and a data-track action event records its type,
        /// block and turn.
        /// </summary>
        public DisasterBase CreateUserDisaster(EDisasterType type, Vector3 pos, Vector3 destPos, bool isDebug = false)
        {
            DisasterBase disaster;
            if (Instance.disasterPointManager.userAvailableDisasterCount == 0
                && !isDebug)    //除錯模式下若disasterPoint為0，無法放置災害
            {
                return null;
            }

            // This call is made in debug mode as well, even when the available count is already
            // zero.
            Instance.disasterPointManager.DecreaseAvailableDisasterCount(1);
            
            disaster = CreateDisaster(type, pos);
            disaster.enhanced = true;
            _userCreatedDisaterCount += 1;

            // Sequence data is created only once per SequenceId. SequenceId is passed as both ids,
            // and HOTAIR is passed whatever the disaster's actual type is.
            if (!DisasterSequenceManager.Instance.sequenceGeneralDataDic.ContainsKey(disaster.SequenceId))
            {
                DisasterSequenceManager.Instance.sequenceGeneralDataDic.Add(disaster.SequenceId, new DisasterSequenceGeneralData());
                DisasterSequenceManager.Instance.sequenceGeneralDataDic[disaster.SequenceId].SetInitialRegionId(disaster.SequenceId, disaster.SequenceId, EDisasterType.HOTAIR);
            }

            Dictionary<EDataTrackType, object> dicEventInfo = new Dictionary<EDataTrackType, object>();
            dicEventInfo.Add(EDataTrackType.disasterType, disaster.type);
            dicEventInfo.Add(EDataTrackType.castDisaster, disaster.affectBlock.blockId);
            dicEventInfo.Add(EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);

            DataTrackBase.Instance.SetEventLog(EDataTrackType.action, dicEventInfo);

            return disaster;
        }

        /// <summary>
        /// Each -1 argument keeps the value the factory set. interactable is always false on this
        /// path. affectBlock must be set by the factory or through blockId before
        /// InfluencedSourceId reads it. The disaster enters the active list before it is registered
        /// on a city, and OnStart runs last, after all fields are set.
        /// </summary>
        public DisasterBase CreateDisaster(EDisasterType type, Vector3 pos, int spreadRange = 0, float spreadReduce = 1, int disasterSequenceId = -1, int disasterUniqueId = -1, int blockId = -1, float scaleIncrease = 1, float damageIncrease = 1)
        {
            DisasterBase disaster = null;
            bool interactable = false;

            disaster = CreateDisasterInternal(type, pos);
            disaster.interactable = interactable;
            disaster.spreadReduce = spreadReduce;
            disaster.spreadRange = spreadRange;
            disaster.ScaleIncreaseOnSpread = scaleIncrease;
            disaster.DamageIncreaseOnSpread = damageIncrease;

            if (disasterSequenceId != -1)
            {
                disaster.SequenceId = disasterSequenceId;
            }
            if (disasterUniqueId != -1)
            {
                disaster.UniqueId = disasterUniqueId;
            }
            if (blockId != -1)
            {
                disaster.affectBlock = WorldManager.Instance.GetBlockDictionary()[blockId];
            }
            disaster.InfluencedSourceId = disaster.affectBlock.GetCityIdOnBlock();
            
            InsertActiveDisasterInList(disaster);
            
            SourceNode city = WorldManager.Instance.GetSourceNode(disaster.InfluencedSourceId);
            if (city != null)
            {
                // A duplicate UniqueId on the same city logs a warning and skips the currency
                // gain. The disaster still stays active and is still started.
                if (!city.CityDisasterList.Contains(disaster.UniqueId))
                {
                    city.CityDisasterList.Add(disaster.UniqueId);
                    // Currency is granted only for types other than HOTAIR. The amount is the sum
                    // of MoneyProvide over the abilities learnt in the block's region that list
                    // this disaster type.
                    if (type != EDisasterType.HOTAIR && disaster.affectBlock != null)
                    {
                        int regionId = disaster.affectBlock.regionId;
                        if(AbilityManager.Instance.LearntAbilityDictionary.ContainsKey(regionId))
                        {
                            List<int> learnedAbilities = AbilityManager.Instance.LearntAbilityDictionary[regionId];
                            int currencyGain = 0;
                            for(int i = 0; i < learnedAbilities.Count; i++)
                            {
                                // Only the first matching row per ability counts. Example: the
                                // region has learnt abilities [7, 9], ability 7 has a row for this
                                // type with MoneyProvide 5 and ability 9 has none, so the gain is
                                // 5.
                                List<Plugin.Models.DisasterAffectAbilityList> list = Singleton<StaticDataManager>.Instance.Filter<DisasterAffectAbilityList>(obj => obj.SkillId == learnedAbilities[i] && obj.AffectDisaster == (int)disaster.type);
                                if(list.Count > 0)
                                {
                                    currencyGain += list[0].MoneyProvide;
                                }
                            }
                            // Called even when the sum is 0, as long as the region has an entry in
                            // the learnt-ability dictionary.
                            city.BelongedRegion.SetCurrencyByDisaster(currencyGain);
                        }
                    }
                } 
                else
                {
                    Debug.LogWarning("The disaster already happens on city " + city.m_sourceId);
                }
            }
            else
            {
                Debug.LogWarning("Can't find the influence city!");
            }

            disaster.OnStart();
            return disaster;
        }

        /// <summary>
        /// Does nothing when nothing is selected. The info panel is hidden only when a selection is
        /// actually cleared.
        /// </summary>
        public void DeselectAllDisaster()
        {
            if (_selectedDisaster == null)
            {
                return;
            }

            _selectedDisaster = null;
            UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, false, false);
        }

        /// <summary>
        /// Upper-cases the first character and lower-cases the rest. For example, "FLOOD" gives
        /// "Flood" and "debris_flow" gives "Debris_flow"; underscores stay. An empty string gives
        /// an empty string.
        /// </summary>
        public string TranslateStrToCamel(string str)
        {
            string result = string.Empty;

            if (str.Length > 0)
            {
                if (str.Length > 1)
                {
                    result = str.ToUpper()[0] + str.ToLower().Substring(1);
                }
                else
                {
                    result = str.ToUpper();
                }
            }

            return result;
        }

        public int GenerateDisasterUniqueId(int instanceID)
        {
            // The integer overload of Random.Range excludes its maximum, so the result lies
            // between instanceID + 1 and instanceID + 9999.
            return instanceID + UnityEngine.Random.Range(1, 10000);
        }

        public float GetDisasterSpreadReduce(EDisasterType disasterType)
        {
            // Returns 1 for every type; the argument is not used.
            return 1;
        }

        /// <summary>
        /// 查詢該災害型態可擴散的範圍
        /// </summary>
        /// <param name="disasterType"></param>
        /// <returns></returns>
        public virtual int GetDisasterSpreadRange(EDisasterType disasterType)
        {
            int originSpreadRange = 0;
            int gamephase = (int)WorldManager.Instance.CurrentGamePhase;
            List<DisasterTableStatic> listDStatic = Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>(obj => obj.DisasterId == (int)disasterType && obj.DisasterStage == gamephase);
            if (listDStatic.Count > 0)
	      	{
                originSpreadRange = listDStatic[0].SpreadRange + GetIncreaseSpreadRangeBySkills(disasterType);
	      	}

            return originSpreadRange;
        }

        /// <summary>
        /// 查詢該災害型態發生期間，災情生存回合數是多少？該參數決定災情何時結束
        /// </summary>
        /// <param name="disasterType"></param>
        /// <param name="stage"></param>
        /// <returns></returns>
        public virtual int GetDisasterLifeTime(EDisasterType disasterType, int stage)
        {
            int result = 0;
            List<DisasterTableStatic> listDStatic =
                Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>(table => (table.DisasterId == (int)disasterType && table.DisasterStage == stage));
            if (listDStatic.Count > 0)
            {
                result = listDStatic[0].LifeTime;
            }
            return result;
        }

        public virtual void UpdateCCSReduceByDisaster(EDisasterType type)
        {

        }

        /// <summary>
        /// Uses the current phase. Returns 0 when no row exists.
        /// </summary>
        public float GetDisasterSpreadThreshold(EDisasterType disasterType)
        {
            float result = 0.0f;
            int gamephase = (int)WorldManager.Instance.CurrentGamePhase;
            List<DisasterTableStatic> listDStatic = Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>(obj => obj.DisasterId == (int)disasterType && obj.DisasterStage == gamephase);
            if (listDStatic.Count > 0)
            {
                result = listDStatic[0].SpreadThreshold;
            }
            return result;
        }

        /// <summary>
        /// The base damage comes from the row for the current phase. Each learnt ability of the hit
        /// block's region adds its DisasterModify, and the damage is scaled by 1 plus that sum and
        /// then by the skill multiplier, then floored. Example: base 40 with modifiers 0.5 and
        /// -0.25 gives 40 × 1.25 = 50. A subclass multiplier of 1.5 then gives 75.
        /// </summary>
        public int GetDisasterDamage(EDisasterType eDisasterType, Block block)
        {
            float result = 0.0f;
            int gamephase = (int)WorldManager.Instance.CurrentGamePhase;
            List<DisasterTableStatic> listDStatic = Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>(obj => obj.DisasterId == (int)eDisasterType && obj.DisasterStage == gamephase);
            if (listDStatic.Count > 0)
            {
                result = listDStatic[0].DisasterDamage;
            }

            //依據擊中地區獲得的災害傷害參數去修正
            Block b = block;
            float regionAtkModify = 0f;
            // With a null block, no region, or a region that has no learnt-ability entry, the base
            // damage is not changed.
            if (b != null && b.belongRegion != null)
            {
                int regionId = b.belongRegion.regionId;
                if (AbilityManager.Instance.LearntAbilityDictionary.ContainsKey(regionId))
                {
                    List<int> regionLearntAbility = AbilityManager.Instance.LearntAbilityDictionary[regionId];
                    for (int i = 0; i < regionLearntAbility.Count; ++i)
                    {
                        int abilityId = regionLearntAbility[i];
                        AbilityCollectionStatic abilityStatic = Singleton<StaticDataManager>.Instance.Get<AbilityCollectionStatic>(abilityId);
                        regionAtkModify = regionAtkModify + abilityStatic.DisasterModify;
                    }
                    result = result * (1 + regionAtkModify);
                }
            }
            
            int finalResult = Mathf.FloorToInt(result * GetIncreaseDamageBySkills(eDisasterType));
            return finalResult;
        }

        /// <summary>
        /// Base default: a neutral multiplier of 1 in GetDisasterDamage.
        /// </summary>
        protected virtual float GetIncreaseDamageBySkills(EDisasterType type)
        {
            return 1;
        }

        /// <summary>
        /// Base default: no extra spread range in GetDisasterSpreadRange.
        /// </summary>
        protected virtual int GetIncreaseSpreadRangeBySkills(EDisasterType disasterType)
        {
            return 0;
        }

        /// <summary>
        /// Uses the current phase. Returns 0 when no row exists.
        /// </summary>
        public float GetDisasterIncreaseAwareness(EDisasterType disasterType)
        {
            float result = 0.0f;
            int gamephase = (int)WorldManager.Instance.CurrentGamePhase;
            List<DisasterTableStatic> list = Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>(obj => obj.DisasterId == (int)disasterType && obj.DisasterStage == gamephase);
            if (list.Count > 0)
            {
                result = list[0].IncreaseAwareness;
            }
            return result;
        }

        /// <summary>
        /// Uses the current phase. Returns 0 when no row exists.
        /// </summary>
        public float GetDisasterScale(EDisasterType disasterType)
        {
            float result = 0.0f;
            int gamephase = (int)WorldManager.Instance.CurrentGamePhase;
            List<DisasterTableStatic> list = Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>(obj => obj.DisasterId == (int)disasterType && obj.DisasterStage == gamephase);
            if (list.Count > 0)
            {
                result = list[0].DisasterScale;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Does not add the disaster to the active list; CreateDisaster and Deserialize do that.
        /// The factory lookup throws when the type has no factory. A DisasterBeginEventArgs event
        /// is sent for every creation, including those made while loading.
        /// </summary>
        private DisasterBase CreateDisasterInternal(EDisasterType type, Vector3 pos)
        {
            DisasterBase disaster = null;
            GamePhase phase = WorldManager.Instance.CurrentGamePhase;
            Vector3 centerPos = WorldManager.Instance.m_planetEarth.position;
            // The position is moved along the line from the planet centre to a fixed distance of
            // 63.71. Example: centre (0,0,0) and pos (0,100,0) give the normal (0,1,0) and the
            // position (0,63.71,0). If pos is the centre itself, Unity's normalized returns a zero
            // vector and the disaster is placed at the centre.
            Vector3 normal = (pos - centerPos).normalized;

			pos = centerPos + normal * 63.71f;          //這邊就代表災難的位置

            disaster = DisasterFactoryDic[type].OnCreateDisaster((int)phase, pos, normal);

            if (_createdDisasterCount == 0)
            {
                _firstDisasterInstanceId = disaster.GetInstanceID();
            }
            _createdDisasterCount++;
            EventManager.Instance.DispatchEvent(new DisasterBeginEventArgs(disaster));
            return disaster;
        }

        /// <summary>
        /// Each active disaster is handed to its type's factory, and the list is emptied only after
        /// the loop.
        /// </summary>
        public void ClearActiveDisasterList()
        {
            for (int i = 0; i < _activeDisasterList.Count; i++)
            {
                DisasterFactoryDic[_activeDisasterList[i].type].OnDestroyDisaster(_activeDisasterList[i]);
            }
            _activeDisasterList.Clear();
        }

        /// <summary>
        /// The selection is cleared even when a different disaster was selected. This method does
        /// not remove the disaster from _activeDisasterList itself.
        /// </summary>
        public void DestroyDisaster(DisasterBase disaster)
        {
            _selectedDisaster = null;
            DisasterFactoryDic[disaster.type].OnDestroyDisaster(disaster);
        }

        /// <summary>
        /// Acts only when the given disaster is the one currently selected.
        /// </summary>
        public void EnhanceSelectedDisaster(DisasterBase disaster)
        {
            if (disaster == null)
            {
                return;
            }

            if (_selectedDisaster != disaster)
            {
                return;
            }

            EnhanceDisaster(disaster);
        }
		/// <summary>
		/// The cost is looked up for the phase the disaster was created in, not the current phase.
		/// With a cost of 3 and 2 points the call returns silently; with 5 points DecreaseDFP(3) is
		/// called and the disaster is enhanced.
		/// </summary>
		public void EnhanceDisaster(DisasterBase disaster)
		{
			if (disaster == null)
			{
				return;
			}

			int cost = GetDisasterInteractionCost(disaster.type, (GamePhase)disaster.createStage);
			if (DarkForceManager.Instance.DarkForcePoints < cost)
			{
				return;
			}

			DarkForceManager.Instance.DecreaseDFP(cost);
            disaster.enhanced = true;
			disaster.OnEnhance();

            Debug.Log("Disaster Enhanced");
        }

        /// <summary>
        /// Searches from the newest disaster to the oldest and skips the first-created one.
        /// Example: [A(first, FLOOD), B(FLOOD)] returns B, while [A(first, FLOOD)] alone returns
        /// null.
        /// </summary>
        public DisasterBase GetDisasterByType(EDisasterType type)
        {
            for (int i = activeDisasterList.Count - 1; i >= 0; i--)
            {
                DisasterBase disaster = activeDisasterList[i];
                if (disaster.type == type)
                {
                    if (disaster.GetInstanceID() != _firstDisasterInstanceId)
                    {
                        return disaster;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// List.Find returns the first match in creation order, or null when none matches.
        /// </summary>
        public DisasterBase GetDisasterByInstanceId(int id)
        {
            return activeDisasterList.Find(disaster => disaster.GetInstanceID() == id);
        }

        public DisasterBase GetDisasterByUniqueId(int uniqueId)
        {
            return activeDisasterList.Find(disaster => disaster.UniqueId == uniqueId);
        }

        public DisasterBase GetDisasterByDestroyedCityId(int cityId)
        {
            // Returns the first active disaster whose DestroyedCities contains the city, or null.
            return activeDisasterList.Find(disaster => disaster.DestroyedCities.Contains(cityId));
        }

        #region Unity Life Cycle Callback
        private void Awake()
        {
            if (_instance)
            {
                Destroy(this.gameObject);
                return;
            }

            _instance = this;
        }

        /// <summary>
        /// Only the cooldown runs here, and only while the game state is GAME_ON. Disaster updates
        /// come through OnUpdate.
        /// </summary>
        private void Update()
        {
            if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON)
            {
                return;
            }
            OnUpdateCoolDown();
        }

        #endregion

        /// <summary>
        /// A null list gives null. An empty list gives index 0 from Random.Range(0, 0), and
        /// indexing it throws, so callers must pass a non-empty list.
        /// </summary>
        private T GetRandomElement<T>(IList<T> list) where T : UnityEngine.Object
        {
            if (list == null)
            {
                return default(T);
            }

            int randindex = UnityEngine.Random.Range(0, list.Count);
            return list[randindex];
        }


        private EDisasterType GetRandomDisasterType()
        {
            // The array holds one entry, so the method always returns HURRICANE.
            EDisasterType[] sources = new EDisasterType[]
            {
                EDisasterType.HURRICANE
            };

            int randindex = UnityEngine.Random.Range(0, sources.Length);
            return sources[randindex];
        }

        /// <summary>
        /// A null disaster is logged as an error and not added.
        /// </summary>
        private void InsertActiveDisasterInList(DisasterBase disaster)
        {
            if (disaster != null)
            {
                _activeDisasterList.Add(disaster);
            }
            else
            {
                Debug.LogError("The inserted disaster is null!");
            }
        }

        /// <summary>
        /// A disaster that is not in the list only logs a warning.
        /// </summary>
        public void RemoveActiveDisasterInList(DisasterBase disaster)
        {
            if (_activeDisasterList.Contains(disaster))
            {
                _activeDisasterList.Remove(disaster);
            }
            else
            {
                Debug.LogWarning("The disaster has already been removed!");
            }
        }

        private void _InitDisasterPoint()
        {
            disasterPointManager = new DisasterPointManager();
            disasterPointManager.Initialize();
        }

        /// <summary>
        /// Finds four children of the HUD VFX canvas by name and adds each manager component at run
        /// time, initialising it right away. Virtual, so subclasses can build a different canvas.
        /// The dark-force manager is not stored here, so Reset finds it again with GetComponent.
        /// </summary>
        protected virtual void _InitDisasterVFXCanvas()
        {
            Transform damageVFXContainerTrans = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DisasterDamageVFXManager");
            Transform pointVFXContainerTrans = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DisasterPointVFXManager");
            Transform darkPointVFXContainerTrans = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DarkForcePointVFXManager");
            Transform hintVFXContainerTrans = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DisasterHintVFXManager");

            disasterDamageVFXManager = damageVFXContainerTrans.gameObject.AddComponent<DisasterDamageVFXManager>();
            disasterDamageVFXManager.Initialize();
            
            disasterPointVFXManager = pointVFXContainerTrans.gameObject.AddComponent<DisasterPointVFXManager>();
            disasterPointVFXManager.Initialize();

            disasterHintVFXManager = hintVFXContainerTrans.gameObject.AddComponent<DisasterHintVFXManager>();
            disasterHintVFXManager.Initialize();

            DarkForcePointVFXManager managerForVFXDarkForcePoint = darkPointVFXContainerTrans.gameObject.AddComponent<DarkForcePointVFXManager>();
            managerForVFXDarkForcePoint.Initialize();
        }

        private void OnAbilityGenerated(object sender, AbilityGenerateEventArgs args)
        {

        }


        private void OnAbilityDegenerated(object sender, AbilityDegenerateEventArgs args)
        {

        }

        /// <summary>
        /// Example: SaveLoadItem.DISASTERLIST has ordinal 7, so its key is "7".
        /// </summary>
        protected string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        /// <summary>
        /// Positions and disaster data are written as two separate lists in the same order. Each
        /// entry is a dictionary with keys "K" and "V". The point manager and point VFX manager add
        /// their own nested dictionaries. The damage and hint VFX managers and the wildfire
        /// counters are not saved.
        /// </summary>
        public virtual Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[T(SaveLoadItem.CREATEDDISASTERCOUNT)] = _createdDisasterCount;
            data[T(SaveLoadItem.USERCREATEDDISASTERCOUNT)] = _userCreatedDisaterCount;
            data[T(SaveLoadItem.ABILITYDECREASEMAXDISASTERPOINTNEXT)] = _abilityDecreaseMaxDisasterPointNext;
            data[T(SaveLoadItem.USERCONTROLLEDDISASTER)] = _usercontrolledDisaster;
            // The live list object itself is placed in the dictionary, not a copy. On load it is
            // read back as a List<object>.
            data[T(SaveLoadItem.DISASTERCANDIDATEBLOCKS)] = _disasterCandidateBlocks;
            data[T(SaveLoadItem.DEBRISFLOWATTACKCITYCOUNT)] = debrisFlowAttackCityCount;
            List<object> disasterPosList = new List<object>();
            for (int i = 0; i < _activeDisasterList.Count; ++i)
            {
                DisasterBase disaster = _activeDisasterList[i];
                Dictionary<string, object> posData = new Dictionary<string, object>();
                posData["K"] = T(SaveLoadItem.DISASTERPOSITION);
                // Unity's JsonUtility writes a Vector3 as a JSON object with x, y and z fields.
                // The string is decoded back with FromJson on load.
                posData["V"] = JsonUtility.ToJson(disaster.transform.position);
                disasterPosList.Add(posData);
            }
            data[T(SaveLoadItem.DISASTERPOSITION)] = disasterPosList;
            List<object> disasterData = new List<object>();
            for (int i = 0; i < _activeDisasterList.Count; ++i)
            {
                DisasterBase disaster = _activeDisasterList[i];
                Dictionary<string, object> dataPair = new Dictionary<string, object>();
                // The type is stored by enum name, so renaming an EDisasterType member makes older
                // saves fail to parse.
                dataPair["K"] = disaster.type.ToString();
                dataPair["V"] = disaster.Serialize(context);
                disasterData.Add(dataPair);
            }
            data[T(SaveLoadItem.DISASTERLIST)] = disasterData;
            data[T(SaveLoadItem.DISASTERPOINTMANAGER)] = disasterPointManager.Serialize(context);
            data[T(SaveLoadItem.DISASTERPOINTVFXMANAGER)] = disasterPointVFXManager.Serialize(context);
            data[T(SaveLoadItem.AUTODISASTERPOINT)] = _autoDisasterPoint;
            data[T(SaveLoadItem.MANUALTRIGGERRIOTCOUNT)] = _manualTriggerRiotCount;
            data[T(SaveLoadItem.ISDURINGCOOLDOWN)] = _isDuringCoolDown;
            data[T(SaveLoadItem.COOLDOWNCOUNT)] = _coolDownCount;
            return data;
        }

        public virtual void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Reset runs first, so current disasters are destroyed and the counters and cooldown
            // are cleared before the saved values overwrite them.
            Reset();
            _createdDisasterCount = Convert.ToInt32(data[T(SaveLoadItem.CREATEDDISASTERCOUNT)]);
            _userCreatedDisaterCount = Convert.ToInt32(data[T(SaveLoadItem.USERCREATEDDISASTERCOUNT)]);
            _abilityDecreaseMaxDisasterPointNext = Convert.ToBoolean(data[T(SaveLoadItem.ABILITYDECREASEMAXDISASTERPOINTNEXT)]);
            _usercontrolledDisaster = Convert.ToBoolean(data[T(SaveLoadItem.USERCONTROLLEDDISASTER)]);
            // The candidate ids come back as generic objects and are converted one by one. A
            // missing or non-list value leaves the list empty.
            List<object> disasterCandidateBlocks = data[T(SaveLoadItem.DISASTERCANDIDATEBLOCKS)] as List<object>;
            _disasterCandidateBlocks.Clear();
            for (int i = 0; disasterCandidateBlocks != null && i < disasterCandidateBlocks.Count; ++i)
            {
                _disasterCandidateBlocks.Add(Convert.ToInt32(disasterCandidateBlocks[i]));
            }
            debrisFlowAttackCityCount = Convert.ToInt32(data[T(SaveLoadItem.DEBRISFLOWATTACKCITYCOUNT)]);
            DisasterBase disaster = null;
            // Positions are decoded before the disasters, because disaster i is placed at
            // positionList[i]. The two saved lists must have the same length.
            List<object> disasterPosList = data[T(SaveLoadItem.DISASTERPOSITION)] as List<object>;
            List<Vector3> positionList = new List<Vector3>();
            for (int i = 0; disasterPosList != null && i < disasterPosList.Count; ++i)
            {
                Dictionary<string, object> dataPair = disasterPosList[i] as Dictionary<string, object>;
                positionList.Add((Vector3)JsonUtility.FromJson(dataPair["V"] as string, typeof(Vector3)));
            }
            List<object> disasterList = data[T(SaveLoadItem.DISASTERLIST)] as List<object>;
            for (int i = 0; disasterList != null && i < disasterList.Count; ++i)
            {
                Dictionary<string, object> dataPair = disasterList[i] as Dictionary<string, object>;
                // Enum.Parse throws ArgumentException for a name that is not a member of
                // EDisasterType.
                EDisasterType type = (EDisasterType)Enum.Parse(typeof(EDisasterType), Convert.ToString(dataPair["K"] as string));
                // This path goes through CreateDisasterInternal, so there is no city registration,
                // no currency gain and no OnStart; the disaster's own Deserialize restores its
                // fields instead. The created count was already restored, so each rebuild adds
                // one: a saved 5 with 2 disasters ends at 7.
                disaster = CreateDisasterInternal(type, positionList[i]);
                disaster.HighlightBlockWhenDisasterAlive(true);
                // The disaster joins the active list before its own saved data is applied.
                InsertActiveDisasterInList(disaster);
                CWDictionary<string, object> subData = new CWDictionary<string, object>(dataPair["V"] as Dictionary<string, object>);
                disaster.Deserialize(context, subData);

                // 让灾害看向星球中心
                Vector3 earthCenter = WorldManager.Instance.m_planetEarth.position;
                // Runs after the disaster's Deserialize, so this orientation replaces any rotation
                // that Deserialize set.
                disaster.transform.LookAt(earthCenter);
            }
            _autoDisasterPoint = Convert.ToSingle(data[T(SaveLoadItem.AUTODISASTERPOINT)]);
            _manualTriggerRiotCount = Convert.ToInt32(data[T(SaveLoadItem.MANUALTRIGGERRIOTCOUNT)]);
            // A cooldown that was running resumes from the saved count. The HUD ratio is updated
            // on the next OnUpdateCoolDown call.
            _isDuringCoolDown = Convert.ToBoolean(data[T(SaveLoadItem.ISDURINGCOOLDOWN)]);
            _coolDownCount = Convert.ToSingle(data[T(SaveLoadItem.COOLDOWNCOUNT)]);
            // The point managers are restored last, after Reset has cleared them.
            CWDictionary<string, object> p = new CWDictionary<string, object>(data[T(SaveLoadItem.DISASTERPOINTMANAGER)] as Dictionary<string, object>);
            disasterPointManager.Deserialize(context, p);
            CWDictionary<string, object> pVFX = new CWDictionary<string, object>(data[T(SaveLoadItem.DISASTERPOINTVFXMANAGER)] as Dictionary<string, object>);
            disasterPointVFXManager.Deserialize(context, pVFX);
        }
    }
}
