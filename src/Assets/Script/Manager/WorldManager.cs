/*
 * Builds the globe once from the static tables: regions, blocks, cities with fog, harbors, link
 * lines and three halos. Reset, the monthly OnUpdatePerPeriod and save/load then keep the live
 * world state. Each month it starts reactions whose awareness triggers are met and applies their
 * ability modifiers. It also advances Scenario5 token disasters and awareness countdowns, updates
 * every city and adds their emissions to the carbon total, from which the temperature, game phase
 * and halo phase follow. Serialize writes numbered keys that Deserialize reads back into the
 * already built objects, so the world must exist before loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Script.Data;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.Utilities;

namespace Assets.Script.Manager
{
    /// <summary>
    /// The world: builds the regions, blocks, cities, harbors and link lines from the tables on a globe, runs the
    /// monthly world update (reactions, cities, carbon, temperature, game phase, research) and holds the world state
    /// the game reads: phases, tutorial flags, counters, top news and Leo's proxy values.
    /// </summary>
    public class WorldManager : MonoBehaviour, ISerializableData
    {
        public static WorldManager Instance { get; private set; }

        #region inspector values
        /// <summary>
        /// Row id of the GlobalTableStatic that supplies the initial temperature, the initial
        /// BioCCS points and MaxCarbonAmount.
        /// </summary>
        public int GlobalTableReadLine = 1;
        public int PopulationGrowthInterval = 12;
        public float OneCoinValue = 10;
        public int co2BubbleCollectTime = 3;
        public float DisasterAffectCityAlpha = 0.5f;
        public float DisasterBarShowTemperature;
        /// <summary>Rise of the temperature over the initial one at which Phase2, Phase3 and Phase4 begin.</summary>
        public float[] phaseTemperatureRise = { 0.5f, 1f, 1.5f };
        public float fogModifyPercentage = 0.5f, fogLevelMin = 0.05f, fogLevelMax = 1f, m_fogScaleSpeed = 1f, hintFogExpansionTime = 0.5f;
        public int shelterWeightForHPRatio_Low = 3, shelterWeightForHPRatio_Mid = 2, shelterWeightForHPRatio_High = 1;
        public int shelterWeightForHPValue_Low = 3, shelterWeightForHPValue_Mid = 2, shelterWeightForHPValue_High = 1;
        public long CityState1 = 1000, CityState2 = 3000;
        public float threshold_YellowCityIcon = 0.4f, threshold_RedCityIcon = 0.7f;
        public float color_landcape_level1 = 0.3f, color_landcape_level2 = 0.6f, color_landcape_level3 = 1f, color_landcape_blendTime = 1f, color_landcape_spread_speed = 1f;
        public int DisasterIconSegmentCount = 5;
        /// <summary>
        /// MaxBioCCSResearchPoints caps BioCCSResearchPoints each month, on load and at the end of
        /// the game.
        /// </summary>
        public float AbilityMenuBarMax = 100f, MaxRegionAwareness = 100f, MaxBioCCSResearchPoints = 100f, ReduceCCSBySkills = 0.1f;
        /// <summary>
        /// Degrees between neighbouring block centres, in longitude and in latitude.
        /// </summary>
        public float blockAngle = 12f;
        public RuntimeAnimatorController highlightFogAnimator;
        public Material fogMaterial, highlightFogMaterial, hintFogMaterial;
        public string tag_animator = "Animator";
        public Font font;
        public Dictionary<ELandscapeType, Sprite> LandscapeSpriteSetting = new Dictionary<ELandscapeType, Sprite>();
        public Dictionary<ELandscapeType, string> LandscapeTextSetting = new Dictionary<ELandscapeType, string>();
        public GameObject coinPrefab;
        /// <summary>
        /// Parent of the regions, the globe's body, link lines, halos and any block without a
        /// region; cities and harbors hang under their region.
        /// </summary>
        public Transform m_planetEarth;
        public GameObject HUDVFXCanvasObj;
        /// <summary>
        /// Must be assigned: Reset and every selection before the start call SetActive on it.
        /// </summary>
        public GameObject fogMask;
        #endregion

        #region tutorial and sequence flags
        public int maxTutorialLayout;
        public List<int> tutorialLayoutOrder = new List<int>();
        /// <summary>
        /// TutorialScene.Fill sets it to region 1 for the tutorial.
        /// </summary>
        public List<int> unlockRegions = new List<int>();
        public int TutorialDisasterBlockId;
        public IList<int> TutorialDisasterBlockCandidates = new List<int>();
        public bool inAbilityTutorial, FobitDisasterButtonForTutorial, hasOpenedAbility, IsCCPStart, ChangingPhase, WaitRoundForCalcUpLimitTemperature;
        /// <summary>
        /// Not touched by Reset, so it keeps its value from one game to the next.
        /// </summary>
        public bool CanClickWorldReaction = true;
        /// <summary>
        /// While true, NewsManager shows no news.
        /// </summary>
        public bool IsSequenceStart { get; set; }
        #endregion

        #region world state
        public Dictionary<int, RegionCityStatic> regionCityTableDic = new Dictionary<int, RegionCityStatic>();
        public Dictionary<int, HarborData> harborDatas = new Dictionary<int, HarborData>();
        public Dictionary<int, float> regionPreference = new Dictionary<int, float>();
        /// <summary>
        /// Derived from the carbon total in _UpdateTemperature; on load it is recomputed rather
        /// than read.
        /// </summary>
        public float WorldTemperature;
        /// <summary>
        /// Rebuilt each month and on load from the initial value plus every region's research
        /// points, then capped.
        /// </summary>
        public float BioCCSResearchPoints;
        public int CopApproveTime, RRTime, EarthActionTotalTimes, EarthActionFailTimes;
        /// <summary>
        /// During play it only rises, since _UpdateTemperature never lowers it; Reset and
        /// Deserialize set it directly.
        /// </summary>
        public GamePhase CurrentGamePhase = GamePhase.Phase1;
        public GamePhase PrevGamePhase = GamePhase.Phase1;
        /// <summary>
        /// Set from the game phase's integer value capped at Phase3's; a halo is picked by its
        /// value minus one.
        /// </summary>
        public TemperaturePhase CurrentTemperaturePhase = TemperaturePhase.Phase1;
        public int PM_GameStateFlag { get; set; }
        /// <summary>
        /// False until the second SetStartRegion call; until then NewsManager shows nothing and
        /// taps move the start button.
        /// </summary>
        public bool StartRegionChoosed { get; protected set; }
        public int GetMonth { get; set; }
        /// <summary>
        /// Arc length between neighbouring block centres: earthRadius times blockAngle in radians;
        /// with blockAngle 12 it is about 0.209 times earthRadius.
        /// </summary>
        public float blockSpacing { get { return GameConstConfig.earthRadius * blockAngle * Mathf.Deg2Rad; } }
        /// <summary>
        /// AddToTopNewsList keeps only the 20 newest lines.
        /// </summary>
        public List<TopNews> topNewsList = new List<TopNews>();
        /// <summary>The HUD news list's rows, newest first: kind (its icon) and caption; saved, so a loaded HUD shows them again.</summary>
        public List<string[]> newsListRows = new List<string[]>();
        /// <summary>
        /// Looked up again on each access, not cached.
        /// </summary>
        public GlobalTableStatic GlobalTable { get { return StaticDataManager.Instance.Get<GlobalTableStatic>(GlobalTableReadLine); } }
        /// <summary>
        /// Throws for an unknown id, unlike TryGetRegionByRegionId, which returns null.
        /// </summary>
        public Region this[int regionId] { get { return m_regionDictionary[regionId]; } }

        protected Dictionary<int, Region> m_regionDictionary = new Dictionary<int, Region>();
        protected Dictionary<int, Block> m_blockDictionary = new Dictionary<int, Block>();
        /// <summary>
        /// Every city built, including those whose Initialize failed and so belong to no region;
        /// these are still updated monthly.
        /// </summary>
        protected Dictionary<int, SourceNode> m_sourceNodeDictionary = new Dictionary<int, SourceNode>();
        /// <summary>
        /// Keyed by the importing region; OnUpdatePerPeriod indexes it by every region id, so each
        /// region needs an incoming link row.
        /// </summary>
        protected Dictionary<int, RegionLinkLine> m_linkLines = new Dictionary<int, RegionLinkLine>();
        protected Dictionary<int, Transform> m_disasterStartPoints = new Dictionary<int, Transform>();
        /// <summary>
        /// Three halos, index 0 to 2 for temperature phases 1 to 3.
        /// </summary>
        protected List<GameObject> m_atmosphereHalos = new List<GameObject>();
        protected WorldReactionManager _worldReactionManager = new WorldReactionManager();
        /// <summary>
        /// Region id to {months left, months at the start}; the pair gives the countdown ratio.
        /// </summary>
        protected Dictionary<int, int[]> _awarenessPreventTurns = new Dictionary<int, int[]>();
        /// <summary>
        /// SequenceManager queues the LEO_BUILD_LAB news once this is not empty.
        /// </summary>
        protected List<int> _leoLabList = new List<int>();
        /// <summary>
        /// -1 means no region is selected.
        /// </summary>
        protected int _currentSelectRegion = -1;
        protected int _startRegionId = -1;
        /// <summary>
        /// Set by the first SetStartRegion call; the second call is the one that chooses.
        /// </summary>
        protected bool _startRegionProposed;
        protected int _PopulationGrowthTimes;
        /// <summary>
        /// _carbonAmount grows with each month's emissions and with UpdatePollutionTotalAmount;
        /// _lastTemperature is last month's, for the delta; _upLimitTemperature is the HUD
        /// forecast.
        /// </summary>
        protected float _carbonAmount, _lastTemperature, _upLimitTemperature;
        #endregion

        /// <summary>One line of the top news: a text key with its placeholders, for a region or the world.</summary>
        public class TopNews
        {
            public int regionId;
            public List<string> locParams;
            public ENewsType newsType;
            public ENamePosition namePosition;
            public ELocType locType;
            public ENewsArea newsArea;
            /// <summary>
            /// Saved in round-trip format, so its kind survives a load.
            /// </summary>
            public DateTime time;

            /// <summary>The line as shown: its type's text with its placeholders, the region's name in front or behind.</summary>
            public string GetText()
            {
                var loc = Assets.Script.Localization.LocalizationManager.Instance;
                // Each placeholder is itself a text key, localized before it fills {0}, {1} and so
                // on; a null list fills nothing, and a text with more placeholders than params
                // throws FormatException.
                string text = string.Format(loc.GetText("LOC_TopNews_" + locType), (locParams ?? new List<string>()).Select(p => (object)loc.GetText(p)).ToArray());
                // Any other name position gives the bare text.
                if (namePosition != ENamePosition.FRONT && namePosition != ENamePosition.BEHIND) return text;
                string name = loc.GetText("LOC_UI_Ability_Tab_" + regionId);
                // FRONT gives "Name: text" and BEHIND gives "text (Name)"; the name is the
                // region's ability tab text.
                return namePosition == ENamePosition.FRONT ? name + ": " + text : text + " (" + name + ")";
            }
        }

        #region Leo proxies
        public int PM_LeoActionMode { get; set; }
        public int PM_LeoCurrentActionInterval { get; set; }
        public int PM_LeoCurrentActionInterval_Max { get; set; }
        public int PM_LeoCurrentDisappearWait { get; set; }
        public int PM_LeoCurrentDisappearWait_Max { get; set; }
        public float PM_LeoSpeedNewsModifier = 1f;
        /// <summary>
        /// Read live from CharacterManager; nothing is stored here.
        /// </summary>
        public int PM_LeoCurrentPhase { get { return (int)CharacterManager.Instance.LeoCurrentPhase; } }
        public List<int> PM_GetLeoLabList() { return _leoLabList; }
        public int PM_GetLeoCurrentCityId() { return CharacterManager.Instance.Leo.StaySourceId; }
        #endregion

        /// <summary>
        /// Views into the reaction manager's state; activeReactionList is the live list, so adding
        /// to it starts a reaction.
        /// </summary>
        public CurrentWorldReaction currentWorldReaction { get { return _worldReactionManager.currentWorldReaction; } }
        public List<WorldReactionData> activeReactionList { get { return _worldReactionManager.activeReactionList; } }

        /// <summary>Setting it grows every city's population; the tutorial freezes it.</summary>
        public virtual int PopulationGrowthTimes
        {
            get { return _PopulationGrowthTimes; }
            set
            {
                // Every set, even to the same value, makes every city grow, including cities in no
                // region; Reset and Deserialize write the field to skip this.
                _PopulationGrowthTimes = value;
                foreach (var city in m_sourceNodeDictionary.Values) city.UpdatePopulationWhenGrow();
            }
        }

        protected virtual void Awake()
        {
            // Keeps the first instance; a later one destroys its whole GameObject, not just this
            // component.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
        }

        public virtual void Initialize()
        {
            // The world is built only on the first Initialize; later calls reuse the objects and
            // just reset them.
            if (m_regionDictionary.Count == 0) _BuildWorld();
            _worldReactionManager.Initialize();
            // Reset comes after the reaction manager's Initialize, so that Reset acts on the
            // initialized manager.
            Reset();
        }

        public virtual void Reset()
        {
            _worldReactionManager.Reset();
            foreach (var city in m_sourceNodeDictionary.Values)
            {
                // Each city also loses its story events and starts emitting again.
                city.Reset();
                city.CityEventTypeList.Clear();
                ((PollutionBehaviourSource)city.pollutionBehaviour).IsEmitting = true;
            }
            foreach (var block in m_blockDictionary.Values) block.Reset();
            foreach (var region in m_regionDictionary.Values) region.Reset();
            foreach (var harbor in harborDatas.Values) harbor.Reset();
            // All link lines are off until the next monthly update turns on those with a learnt
            // import/export ability.
            foreach (var line in m_linkLines.Values) line.IsTurnedOn = false;
            // Back to the two-step start-region choice.
            StartRegionChoosed = _startRegionProposed = false;
            _startRegionId = _currentSelectRegion = -1;
            // Written to the field, so no city grows on reset.
            _PopulationGrowthTimes = 0;
            GetMonth = 0;
            _carbonAmount = 0;
            // All three temperatures start at the table value, so the delta reads zero and the
            // forecast reads the initial temperature.
            WorldTemperature = _lastTemperature = _upLimitTemperature = GlobalTable.InitialTempature;
            CurrentGamePhase = PrevGamePhase = GamePhase.Phase1;
            CurrentTemperaturePhase = TemperaturePhase.Phase1;
            BioCCSResearchPoints = GlobalTable.InitialBioccs;
            CopApproveTime = RRTime = EarthActionTotalTimes = EarthActionFailTimes = 0;
            IsSequenceStart = ChangingPhase = WaitRoundForCalcUpLimitTemperature = hasOpenedAbility = IsCCPStart = false;
            FobitDisasterButtonForTutorial = inAbilityTutorial = false;
            _awarenessPreventTurns.Clear();
            _leoLabList.Clear();
            topNewsList.Clear();
            newsListRows.Clear();
            // The fog mask is hidden and the halo set from Phase1.
            _ShowHideFogMask(false);
            CheckAtmosphereHalo();
        }

        #region build
        Vector3 _SurfacePoint(float longitude, float latitude, float radius)
        {
            // Rotates forward by -latitude about x, then by longitude about y, so positive
            // latitude points up and longitude turns around the world y axis; longitude 90 at
            // latitude 0 gives earthcenter + (radius, 0, 0).
            return GameConstConfig.earthcenter + Quaternion.Euler(-latitude, longitude, 0) * Vector3.forward * radius;
        }

        /// <summary>Lays the regions out in 60° bands of longitude and their blocks in a grid of blockAngle steps.</summary>
        protected void _BuildWorld()
        {
            float radius = GameConstConfig.earthRadius;
            var data = StaticDataManager.Instance;
            // Regions are built in id order.
            foreach (var row in data.Filter<RegionTableStatic>(r => true).OrderBy(r => r.Id))
            {
                var region = new GameObject("Region_" + row.Id).AddComponent<Region>();
                region.transform.SetParent(m_planetEarth, false);
                region.regionId = row.Id;
                region.linkPointObject = new GameObject("LinkPoint_" + row.Id);
                region.linkPointObject.transform.SetParent(region.transform, false);
                // Link point on the equator, 24° into the region's 60° band: region 1 at 24°,
                // region 2 at 84°.
                region.linkPointObject.transform.position = _SurfacePoint((row.Id - 1) * 60f + 24f, 0, radius);
                m_regionDictionary[row.Id] = region;
                // Every region starts with a preference of 1.
                regionPreference[row.Id] = 1f;
            }

            // The globe's body with its pointer relay, on its own layer: a tap that meets it where no block stands
            // selects nothing, and a disaster's cast down (MapRegion, then Sea) passes it by.
            var body = new GameObject("Earth");
            body.transform.SetParent(m_planetEarth, false);
            body.transform.position = GameConstConfig.earthcenter;
            body.layer = LayerMask.NameToLayer("Earth");
            body.AddComponent<SphereCollider>().radius = radius;
            body.AddComponent<Earth>();

            // Blocks are grouped by id / 1000, so block 1001 belongs to region 1; a group without
            // a region row goes under the planet, with its first row at latitude 42.
            foreach (var group in data.Filter<BlockListStatic>(b => true).GroupBy(b => b.Id / 1000))
            {
                Region region;
                m_regionDictionary.TryGetValue(group.Key, out region);
                // rows is the land count divided by 4, rounded up: 10 land blocks give (10 + 3) /
                // 4 = 3 rows; k numbers land slots and sea numbers sea slots.
                int k = 0, sea = 0, rows = (group.Count(b => b.Sea <= 0) + 3) / 4;
                foreach (var row in group.OrderBy(b => b.Id))
                {
                    var go = new GameObject("Block_" + row.Id);
                    go.transform.SetParent(region != null ? region.transform : m_planetEarth, false);
                    // Sea blocks take the row north of the land, so no land block lies opposite them through the globe.
                    int slot = row.Sea > 0 ? rows * 4 + sea++ : k++;
                    // Land rows are centred on the equator: with 3 rows and blockAngle 12 the base
                    // is -12, so land sits at -12, 0 and 12 and sea slots (12 and up) at 24.
                    float latitude = (region != null ? -(rows - 1) * blockAngle / 2 : 42f) + (slot / 4) * blockAngle;
                    // Four columns start 6° into the band: slot % 4 adds 0, 12, 24 or 36 degrees,
                    // so region 1's blocks span 6° to 42°.
                    go.transform.position = _SurfacePoint((group.Key - 1) * 60f + 6f + (slot % 4) * blockAngle, latitude, radius);
                    // Facing the centre makes local forward point inward, which the collider
                    // offset below relies on.
                    go.transform.LookAt(GameConstConfig.earthcenter);
                    // The tap raycast in SetCurrentSelectRegion hits only MapRegion, so sea blocks
                    // can't place the start button.
                    go.layer = LayerMask.NameToLayer(row.Sea > 0 ? "Sea" : "MapRegion");
                    go.AddComponent<MeshRenderer>();
                    // A sphere sunk below the surface (local forward points to the centre): its cap reaches past half the
                    // diagonal between block centres, so the blocks cover the land between them, yet rises only about 7
                    // above the globe, under 10, the height from which a disaster casts down, and low enough that the
                    // blocks of a region past the rim stay behind the globe's body. A neighbour's cast line passes clear of it.
                    var shape = go.AddComponent<SphereCollider>();
                    // The cap's outermost point lies 0.82 - 0.3 = 0.52 times blockSpacing outward
                    // of the block's point.
                    shape.center = Vector3.forward * blockSpacing * 0.3f;
                    shape.radius = blockSpacing * 0.82f;
                    var block = go.AddComponent<Block>();
                    block.blockId = row.Id;
                    block.regionId = group.Key;
                    block.belongRegion = region;
                    block.Initialize();
                    // Blocks without a region are still kept in both lookups below.
                    if (region != null) region.blockList.Add(block);
                    m_blockDictionary[row.Id] = block;
                    m_disasterStartPoints[row.Id] = go.transform;
                }
            }

            foreach (var row in data.Filter<RegionCityStatic>(c => true).OrderBy(c => c.Id))
            {
                Region region;
                if (!m_regionDictionary.TryGetValue(row.BelongRegion, out region)) continue;
                Block block;
                // A city whose block is unknown sits at its region's link point.
                Vector3 position = m_blockDictionary.TryGetValue(row.BelongBlock, out block) ? block.transform.position : region.linkPointObject.transform.position;
                // Counts the cities already registered on that block, so cities are stacked in id
                // order.
                int onSameBlock = region.sourceNodeDictionary.Values.Count(s => s.BelongBlock == row.BelongBlock);
                var go = new GameObject("City_" + row.Id);
                go.transform.SetParent(region.transform, false);
                // Each earlier city on the same block lifts this one 2 units along world up; the
                // third city on a block gets +4 in y; 1.01 lifts it off the surface.
                go.transform.position = position * 1.01f + Vector3.up * onSameBlock * 2f;
                var city = go.AddComponent<SourceNode>();
                city.m_sourceId = row.Id;
                // Registered before Initialize, so a city whose Initialize fails stays in this
                // lookup but joins no region and gets no fog.
                m_sourceNodeDictionary[row.Id] = city;
                if (!city.Initialize()) continue;
                region.sourceNodeDictionary[row.Id] = city;
                var fog = new GameObject("Fog_" + row.Id);
                fog.transform.SetParent(go.transform, false);
                // Each fog gets its own copy of the material, so their settings can differ.
                fog.AddComponent<MeshRenderer>().material = new Material(fogMaterial);
                city.InitFogTransform(fog.transform);
                city.ResetFogStats();
            }

            foreach (var region in m_regionDictionary.Values)
            {
                var harborObj = new GameObject("Harbor_" + region.regionId);
                harborObj.transform.SetParent(region.transform, false);
                harborObj.transform.position = region.linkPointObject.transform.position;
                var harbor = new HarborData();
                harborDatas[region.regionId] = harbor;
                harbor.Initialize(region.regionId, harborObj);
                // Region.Initialize runs after its cities and harbor exist.
                region.Initialize();
            }

            // One line per RegionLink row, from its region's link point to the linked (importing) region's, keyed by the latter.
            foreach (var link in RegionLinkStatic.RegionLinks.Values.SelectMany(l => l).Distinct())
            {
                var line = new GameObject("LinkLine_" + link.Id).AddComponent<RegionLinkLine>();
                line.transform.SetParent(m_planetEarth, false);
                // The line belongs to the importing region, which is what IsTurnedOn is later set
                // for.
                line.regionId = link.LinkRegionId;
                var ends = line.gameObject.AddComponent<LineRenderer>();
                ends.positionCount = 2;
                ends.SetPosition(0, m_regionDictionary[link.RegionId].linkPointObject.transform.position);
                ends.SetPosition(1, m_regionDictionary[link.LinkRegionId].linkPointObject.transform.position);
                // A second link into the same region replaces the first in the map, though both
                // line objects stay in the scene.
                m_linkLines[link.LinkRegionId] = line;
            }

            // Halo i holds index i - 1, matching the temperature phase lookup.
            for (int i = 1; i <= 3; i++)
            {
                var halo = new GameObject("AtmosphereHalo_" + i);
                halo.transform.SetParent(m_planetEarth, false);
                m_atmosphereHalos.Add(halo);
            }
        }
        #endregion

        #region lookups
        /// <summary>
        /// Live dictionaries, not copies: callers' changes act on the world.
        /// </summary>
        public Dictionary<int, Region> GetRegionDictionary() { return m_regionDictionary; }
        public Dictionary<int, Block> GetBlockDictionary() { return m_blockDictionary; }
        public Dictionary<int, Transform> GetDisasterStartPointDic() { return m_disasterStartPoints; }

        public Region TryGetRegionByRegionId(int regionId)
        {
            Region region;
            return m_regionDictionary.TryGetValue(regionId, out region) ? region : null;
        }

        public SourceNode GetSourceNode(int sourceId)
        {
            SourceNode node;
            return m_sourceNodeDictionary.TryGetValue(sourceId, out node) ? node : null;
        }

        /// <summary>
        /// Drops the city from the lookup and from every region; its GameObject is left in place.
        /// </summary>
        public void RemoveSourceNode(int sourceId)
        {
            m_sourceNodeDictionary.Remove(sourceId);
            foreach (var region in m_regionDictionary.Values) region.sourceNodeDictionary.Remove(sourceId);
        }

        /// <summary>
        /// Counts every built city, including those in no region.
        /// </summary>
        public int GetAliveCityCount() { return m_sourceNodeDictionary.Values.Count(s => !s.GetIsDestroyed()); }

        public int GetCurrentSelectRegion() { return _currentSelectRegion; }

        public virtual int GetWorldHealthPoint()
        {
            int healthPoint = 0;
            // Each region's value is cast to int before it is added.
            foreach (Region r in m_regionDictionary.Values) healthPoint += (int)r.RegionHealthPoint;
            return healthPoint;
        }

        /// <summary>
        /// Virtual defaults for scenario subclasses.
        /// </summary>
        public virtual bool IsMedialSkillUnlockAtBegin() { return true; }

        public virtual bool ShouldDisplaySourceIcon(int sourceId) { return true; }
        #endregion

        #region start region and selection
        /// <summary>A tap on the globe (index -1 clears): sends the click, outlines the region and shows it in the HUD; until the start
        /// region is chosen, the start button stands at the tapped point.</summary>
        public virtual void SetCurrentSelectRegion(int index)
        {
            // Dispatched on every call, even for a repeated tap on the same region.
            EventManager.Instance.DispatchEvent(new ClickOnWorldEventArgs(index));
            RaycastHit hit;
            // Before the start, a tap on nothing hides the start button and the fog.
            if (!StartRegionChoosed && index == -1)
            {
                UIManager.Instance.ShowPanel(UIPanelType.Start_Region, false, false);
                _ShowHideFogMask(false);
            }
            else if (!StartRegionChoosed && Physics.Raycast(Assets.Script.Cameras.CameraControl.Instance.targetCamera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("MapRegion")))
            {
                ((Panel_StartRegionButton)UIManager.Instance.ShowPanel(UIPanelType.Start_Region, true, false)).SetPosition(hit.point);
                // The fog mask moves to the tapped region's link point; a tap that misses
                // MapRegion changes neither.
                _ShowFogForStartRegion(index);
            }
            // A repeated selection stops here, so outlines and HUD change only when the region
            // changes.
            if (_currentSelectRegion == index) return;
            _UpdateBoundaryVisualEffects(index);
            _currentSelectRegion = index;
            var hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            if (hud != null) hud.DisplayRegionInform(index);
        }

        /// <summary>The opening news proposes a start region (selects it); the next call, from the start button, chooses it and the game begins.</summary>
        public void SetStartRegion(Region region)
        {
            // Stored on both calls, so the second call's region is the start even if it differs
            // from the proposed one.
            _startRegionId = region.regionId;
            if (!_startRegionProposed)
            {
                _startRegionProposed = true;
                SetCurrentSelectRegion(_startRegionId);
                return;
            }
            // From here NewsManager may show news and taps no longer move the start button.
            StartRegionChoosed = true;
            PM_GameStateFlag = (int)GameStateFlag.GAME;
            _ShowHideFogMask(false);
            // StartRegionChoosed is already true, so this selection skips the start-button branch.
            SetCurrentSelectRegion(region.regionId);
            UIManager.ShowHideUIForGameStart(true);
            SwitchSourceIconCanvasBlock(true);
            // First data update before the clock starts running.
            TimeManager.Instance.OnUpdateDataFirstTime();
            TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
        }

        /// <summary>
        /// Null until a start region is proposed, since the id is -1.
        /// </summary>
        public Region StartRegion { get { return TryGetRegionByRegionId(_startRegionId); } }

        protected void _ShowFogForStartRegion(int regionId)
        {
            _ShowHideFogMask(true);
            // Throws for an unknown region id.
            fogMask.transform.position = m_regionDictionary[regionId].linkPointObject.transform.position;
        }

        protected void _ShowHideFogMask(bool isShow) { fogMask.SetActive(isShow); }

        protected void _UpdateBoundaryVisualEffects(int regionId)
        {
            // Every block is visited; only the selected region's blocks are outlined, and -1
            // clears all.
            foreach (var block in m_blockDictionary.Values) block.UpdateBlockOutline(block.regionId == regionId);
        }

        public void SwitchSourceIconCanvasBlock(bool isTurnOn)
        {
            var billboard = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            // Does nothing until the billboard panel exists.
            if (billboard == null) return;
            foreach (var icon in billboard.GetSourceIconDic.Values) icon.OnSwitchSourceIconCanvasBlock(isTurnOn);
        }

        public void HideLinkLines()
        {
            // Only deactivates the objects; the monthly update sets IsTurnedOn but does not
            // reactivate them.
            foreach (var line in m_linkLines.Values) line.gameObject.SetActive(false);
        }
        #endregion

        #region monthly update
        public virtual void OnUpdatePerPeriod()
        {
            // Saved first, so GetDeltaTemperature gives this month's change.
            _lastTemperature = WorldTemperature;
            // New reactions start before the reaction manager's monthly step, and the ability
            // modifiers are applied after it.
            _StartWorldReactions();
            _worldReactionManager.UpdatePerPeriod();
            ApplyReactionModifiers();
            _UpdateTokenDisasters();
            // Counts down to 0; the start value stays for the ratio.
            foreach (var turns in _awarenessPreventTurns.Values) if (turns[0] > 0) turns[0]--;
            // ToList copies the values, so a city may leave the dictionary during its own
            // OnUpdate.
            foreach (var city in m_sourceNodeDictionary.Values.ToList()) city.OnUpdate();
            // Every city's emission, including cities in no region, joins the running total.
            _carbonAmount += m_sourceNodeDictionary.Values.Sum(s => s.PollutionPoints);
            _UpdateTemperature();
            // Example: initial 10 plus regions with 30 and 80 gives 120, capped to 100 by default.
            BioCCSResearchPoints = Mathf.Min(MaxBioCCSResearchPoints, GlobalTable.InitialBioccs + m_regionDictionary.Values.Sum(r => r.RegionBioResearchPoints));
            foreach (var region in m_regionDictionary.Values)
            {
                LearntAbility ability;
                AbilityManager.Instance.LearntImpExpAbilities.TryGetValue(region.regionId, out ability);
                // A line is on only while its region has a learnt import/export ability and is not
                // destroyed; each region id needs a line and a harbor or this throws.
                m_linkLines[region.regionId].IsTurnedOn = ability != null && !region.GetRegionDestroyed();
                harborDatas[region.regionId].OnUpdateHarborData(ability, m_linkLines[region.regionId]);
            }
        }

        /// <summary>Starts each reaction of the table, once, when the awareness reaches its trigger; one of each kind at a time;
        /// each start is posted as small news.</summary>
        protected void _StartWorldReactions()
        {
            foreach (var list in _worldReactionManager.reactionDictionaryByType.Values)
            {
                foreach (var data in list)
                {
                    // Skips reactions already used and any kind that already has an active one.
                    if (_worldReactionManager.usedReactionList.Contains(data.Id) || activeReactionList.Exists(a => a.type == data.type)) continue;
                    Region region = TryGetRegionByRegionId(data.affectRegionId);
                    // A reaction with no matching region uses the average awareness of all
                    // regions.
                    float awareness = region != null ? region.GetAwarenessPercent : m_regionDictionary.Values.Average(r => r.GetAwarenessPercent);
                    // Awareness is a fraction and the trigger a percent: 0.35 meets a trigger of
                    // 35.
                    if (awareness * 100f < data.triggerAwareness) continue;
                    var cities = (region != null ? region.sourceNodeDictionary.Values : m_sourceNodeDictionary.Values).Where(s => !s.GetIsDestroyed()).ToList();
                    // With no living city the reaction waits for a later month.
                    if (cities.Count == 0) continue;
                    var reaction = new WorldReactionData();
                    reaction.initializeStaticProperty(data);
                    // Random.Range with ints excludes its maximum, so every living city can be
                    // picked.
                    reaction.holdCityId = cities[UnityEngine.Random.Range(0, cities.Count)].m_sourceId;
                    activeReactionList.Add(reaction);
                    // The start shows as normal-priority small news with panel style 1.
                    NewsManager.Instance.PanelNewsList.Add(new NewsPopup
                    {
                        ID = reaction.Id, priorityType = SequencePriorityType.NORMAL, tutorialType = TutorialType.NONE,
                        title = Assets.Script.Localization.LocalizationManager.Instance.GetText(reaction.locTitleStart),
                        content = Assets.Script.Localization.LocalizationManager.Instance.GetText(reaction.locContentStart),
                        lastTime = 5, objNames = new List<string>(), imgIndex = reaction.pictureStartSmall,
                        hostExpression = reaction.hostExpressionStart, panelStyle = 1,
                    });
                    // SequenceManager may add Scenario1's story news for this reaction.
                    SequenceManager.Instance.OnWorldReactionStart(reaction);
                    var counters = currentWorldReaction;
                    switch (reaction.type)
                    {
                        case WorldReactionType.COP_VOTE:
                        case WorldReactionType.COP_SCENARIO3:
                            AddtoCityEvents(CityEventType.COP, reaction.holdCityId);
                            // Counters only go from 0 to 1 here, marking that this kind has
                            // happened once.
                            if (counters.copTimes == 0) counters.copTimes = 1;
                            break;
                        case WorldReactionType.GOVERNMENT_ACTION:
                            reaction.AddGAToTopNews();
                            if (counters.governmentActionTimes == 0) counters.governmentActionTimes = 1;
                            break;
                        case WorldReactionType.REGION_REQUIREMENT:
                            counters.requireAbilities.AddRange(reaction.modifyAblities);
                            if (counters.regionRequirementTimes == 0) counters.regionRequirementTimes = 1;
                            break;
                        case WorldReactionType.BUILD_SHELTER:
                            Region shelter = TryGetRegionByRegionId(reaction.shelterRegionId);
                            // Shelters go to the living cities with the highest weight, at least
                            // one: a shelterNumber of 0 still picks one city.
                            shelter.NewShelterCityList = shelter.sourceNodeDictionary.Values.Where(s => !s.GetIsDestroyed())
                                .OrderByDescending(s => s.GetShelterWeightPoints()).Take(Math.Max(1, reaction.shelterNumber)).Select(s => s.m_sourceId).ToList();
                            if (counters.shelterBuildTimes == 0) counters.shelterBuildTimes = 1;
                            break;
                    }
                    // Leaves this kind's list after one start, so each kind starts at most one
                    // reaction a month; the outer loop moves to the next kind.
                    break;
                }
            }
        }

        /// <summary>The price, carbon and ban modifiers the passed reactions put on each ability.</summary>
        public void ApplyReactionModifiers()
        {
            var r = currentWorldReaction;
            foreach (var ability in AbilityManager.Instance.AbilityDictionary.Values)
            {
                short price;
                float percent, carbon;
                bool ban;
                // Values are rebuilt from scratch: an ability absent from a dictionary returns to
                // 0.
                ability.costModify = r.abilityPriceModifierDic.TryGetValue(ability.ID, out price) ? price : 0;
                ability.costPercent = r.abilityPricePercentDic.TryGetValue(ability.ID, out percent) ? percent : 0f;
                ability.carbonModify = r.abilityCarbonModifierDic.TryGetValue(ability.ID, out carbon) ? carbon : 0f;
                // Banned only when an entry exists and is true.
                ability.IsBan = r.banAbilityDic.TryGetValue(ability.ID, out ban) && ban;
            }
        }

        /// <summary>Carbon in the air sets the temperature; the game phase rises with it.</summary>
        protected void _UpdateTemperature()
        {
            float initial = GlobalTable.InitialTempature;
            // Example: initial 14, carbon 600 and MaxCarbonAmount 1000 give 14.6.
            WorldTemperature = initial + _carbonAmount / GlobalTable.MaxCarbonAmount;
            // Phase1 plus the number of rise thresholds reached: a rise of 0.6 against {0.5, 1,
            // 1.5} counts 1, so Phase2.
            var phase = GamePhase.Phase1 + phaseTemperatureRise.Count(t => WorldTemperature - initial >= t);
            // The phase never drops; a jump of two phases sends one event with the new phase, and
            // PrevGamePhase keeps the phase before the jump.
            if (phase > CurrentGamePhase)
            {
                PrevGamePhase = CurrentGamePhase;
                CurrentGamePhase = phase;
                ChangingPhase = true;
                EventManager.Instance.DispatchEvent(new GamePhaseChangeEventArgs(phase));
            }
            // Recomputed on every call, even when the phase has not changed; halos follow it only
            // through CheckAtmosphereHalo.
            CurrentTemperaturePhase = (TemperaturePhase)Math.Min((int)CurrentGamePhase, (int)TemperaturePhase.Phase3);
        }

        public void UpdatePollutionTotalAmount(float amount)
        {
            _carbonAmount += amount;
            // Recomputed at once, so this call alone may raise the phase.
            _UpdateTemperature();
        }

        /// <summary>
        /// Zero right after Reset, since both temperatures start equal.
        /// </summary>
        public float GetDeltaTemperature() { return WorldTemperature - _lastTemperature; }

        /// <summary>The temperature the current emissions lead to next month; held for a round after an ability is learnt.</summary>
        public void CalcUpLimitTemperatureByPollution()
        {
            // Set elsewhere after an ability is learnt; this call is skipped once and the HUD
            // keeps its old forecast.
            if (WaitRoundForCalcUpLimitTemperature)
            {
                WaitRoundForCalcUpLimitTemperature = false;
                return;
            }
            // Example: 14.6 now plus 50 of emissions over a MaxCarbonAmount of 1000 gives 14.65.
            _upLimitTemperature = WorldTemperature + m_sourceNodeDictionary.Values.Sum(s => s.PollutionPoints) / GlobalTable.MaxCarbonAmount;
        }

        public float GetUpLimitTemperatureForHUD() { return _upLimitTemperature; }

        public void CheckAtmosphereHalo() { FakeChangeAtmosphereHalo(CurrentTemperaturePhase); }

        /// <summary>Shows the halo of a phase without changing the temperature.</summary>
        public void FakeChangeAtmosphereHalo(TemperaturePhase phase)
        {
            // Exactly one halo is active, at the phase value minus one; a value outside 1 to 3
            // hides all of them.
            for (int i = 0; i < m_atmosphereHalos.Count; i++) m_atmosphereHalos[i].SetActive(i == (int)phase - 1);
        }

        public void AtmosphereHaloFlashing() { StartCoroutine(_FlashHalo()); }

        IEnumerator _FlashHalo()
        {
            var halo = m_atmosphereHalos[(int)CurrentTemperaturePhase - 1];
            halo.SetActive(false);
            // 0.2 seconds of scaled game time.
            yield return new WaitForSeconds(0.2f);
            halo.SetActive(true);
        }

        public void OnUpdateHUDWorldPopulation()
        {
            // A region's health becomes the sum of its registered cities' health; cities in no
            // region count nowhere.
            foreach (var region in m_regionDictionary.Values) region.RegionHealthPoint = region.sourceNodeDictionary.Values.Sum(s => s.CityHealthPoint);
        }

        /// <summary>Takes the end-of-game figures.</summary>
        public void UpdateDataCollection()
        {
            OnUpdateHUDWorldPopulation();
            BioCCSResearchPoints = Mathf.Min(MaxBioCCSResearchPoints, BioCCSResearchPoints);
        }
        #endregion

        #region awareness prevent
        public bool IsInAwarenessPreventCountDown(int regionId)
        {
            int[] turns;
            // True while months remain.
            return _awarenessPreventTurns.TryGetValue(regionId, out turns) && turns[0] > 0;
        }

        /// <summary>Stops the region's awareness from rising for the learnt stopAwarenessTurn months.</summary>
        public void CountDownAwarenessPrevent(int regionId)
        {
            LearntAbility ability;
            // Without a learnt prevent ability the count is 0, so the region does not enter a
            // countdown.
            int turns = AbilityManager.Instance.LearntAwarenessPreventRise.TryGetValue(regionId, out ability) ? ability.stopAwarenessTurn : 0;
            // Replaces any countdown still running.
            _awarenessPreventTurns[regionId] = new[] { turns, turns };
        }

        public float GetCountDownPercentForAwareness(int regionId)
        {
            int[] turns;
            // The remaining fraction: 2 of 4 months gives 0.5; 0 for an unknown region or a
            // countdown that started at 0.
            return _awarenessPreventTurns.TryGetValue(regionId, out turns) && turns[1] > 0 ? (float)turns[0] / turns[1] : 0;
        }
        #endregion

        #region cities, coins, news
        public void AddtoCityEvents(CityEventType type, int cityId)
        {
            var city = GetSourceNode(cityId);
            // Unknown cities are ignored and an event is never added twice.
            if (city != null && !city.CityEventTypeList.Contains(type)) city.CityEventTypeList.Add(type);
        }

        public void RemoveFromCityEvents(CityEventType type, int cityId)
        {
            var city = GetSourceNode(cityId);
            if (city != null) city.CityEventTypeList.Remove(type);
        }

        public void ManuallyCreateCoin(int regionId, double amount, int sourceId)
        {
            // The amount is truncated to int; zero or less makes no coin; an unknown region
            // throws.
            if (amount > 0) m_regionDictionary[regionId].CreateCoin((int)amount, sourceId);
        }

        public virtual void ManuallyCreateBubble(int cityId, int token)
        {
            var bubble = GetSourceNode(cityId).CO2EffectBehaviour;
            bubble.OnUpdateBubbleCloud(token);
            // The city's bubble is hidden now, so its value reaches the gauge as a collected bubble's does.
            DisasterManager.Instance.disasterPointManager.Increase(bubble.OnCollectPollutionPoints);
            // Zeroed so the same value is not counted again when the bubble is collected.
            bubble.OnCollectPollutionPoints = 0f;
        }

        /// <summary>Scenario5: the held tokens mark as many random highlighted blocks, which strike after TokenCountDown months.</summary>
        private void _UpdateTokenDisasters()
        {
            DisasterManager_Scenario5 disasters = DisasterManager.Instance as DisasterManager_Scenario5;
            // Only Scenario5's disaster manager takes part.
            if (disasters == null) return;
            if (disasters.GetDisasterCandidateBlocks().Count == 0)
            {
                // As many candidates as the user's available disaster tokens, highlighted, with a
                // 3-month count.
                disasters.CalcDisasterCandidateBlocks(disasters.disasterPointManager.userAvailableDisasterCount);
                disasters.HighlightDisasterCandidateBlocks(true);
                disasters.TokenCountDown = 3;
            }
            else if (--disasters.TokenCountDown <= 0)
            {
                // Marked in month 1, the count reads 2, 1 and 0 in months 2 to 4, so they strike
                // in month 4.
                disasters.HighlightDisasterCandidateBlocks(false);
                disasters.TriggerDisastersOnCandidateBlocks();
            }
        }

        /// <summary>Coins for the first skill learnt: one coin in its region (Scenario2's disaster skills have none).</summary>
        public virtual void DealWithCoinForFirstSkill(int regionId)
        {
            Region region;
            // An unknown region gets no coin; the coin's amount argument is 0.
            if (m_regionDictionary.TryGetValue(regionId, out region)) region.CreateCoin(0);
        }

        public void AddToTopNewsList(int regionId, List<string> locParams, ENewsType newsType, ENamePosition namePosition, ELocType locType, ENewsArea newsArea, DateTime time)
        {
            var news = new TopNews { regionId = regionId, locParams = locParams, newsType = newsType, namePosition = namePosition, locType = locType, newsArea = newsArea, time = time };
            topNewsList.Add(news);
            // Keeps the 20 newest lines, dropping the oldest.
            if (topNewsList.Count > 20) topNewsList.RemoveAt(0);
            // Also sent to the HUD news list, with the news type's name as the row kind.
            NewsList.Instance.AddRow(newsType.ToString(), news.GetText());
        }

        /// <summary>Plays a spawned effect's animations at the game speed.</summary>
        public void InitializeObjectPlaySpeed(GameObject obj)
        {
            // Never slower than normal: a time factor of 0.5 still plays at 1, and one of 3 plays
            // at 3.
            float speed = Mathf.Max(1f, TimeManager.Instance.timeFactor);
            // Includes inactive children.
            foreach (var animation in obj.GetComponentsInChildren<Animation>(true))
                foreach (AnimationState state in animation) state.speed = speed;
        }
        #endregion

        #region save
        static Dictionary<string, object> _Map<T>(IEnumerable<KeyValuePair<int, T>> items, Func<T, Dictionary<string, object>> save)
        {
            // Keys become strings, as the save dictionaries are keyed by string.
            return items.ToDictionary(kv => kv.Key.ToString(), kv => (object)save(kv.Value));
        }

        static void _Unmap<T>(object data, Dictionary<int, T> items, Action<T, CWDictionary<string, object>> load)
        {
            var map = data as Dictionary<string, object>;
            // Missing or wrongly typed data leaves every item as it is.
            if (map == null) return;
            foreach (var kv in map)
            {
                T item;
                // Entries for ids that were not built are skipped.
                if (items.TryGetValue(int.Parse(kv.Key), out item)) load(item, new CWDictionary<string, object>(kv.Value as Dictionary<string, object>));
            }
        }

        public virtual Dictionary<string, object> Serialize(SerializationContext context)
        {
            var data = new Dictionary<string, object>();
            data["0"] = StartRegionChoosed;
            data["1"] = _startRegionId;
            data["2"] = _PopulationGrowthTimes;
            data["3"] = GetMonth;
            // The carbon total is saved instead of the temperature, which the load recomputes from
            // it.
            data["4"] = _carbonAmount;
            data["5"] = (int)CurrentGamePhase;
            data["6"] = (int)PrevGamePhase;
            // Four counters in a fixed order, read back by index.
            data["7"] = new List<object> { CopApproveTime, RRTime, EarthActionTotalTimes, EarthActionFailTimes };
            data["8"] = _Map(m_regionDictionary, r => r.Serialize(context));
            data["9"] = _Map(m_sourceNodeDictionary, s => s.Serialize(context));
            // A block saves only its landscape.
            data["10"] = _Map(m_blockDictionary, b => b.GetLandscape().Serialize(context));
            data["11"] = _Map(harborDatas, h => h.Serialize(context));
            data["12"] = _worldReactionManager.Serialize(context);
            data["13"] = new List<object>(_leoLabList.Cast<object>());
            data["14"] = _awarenessPreventTurns.ToDictionary(kv => kv.Key.ToString(), kv => (object)new List<object> { kv.Value[0], kv.Value[1] });
            data["15"] = hasOpenedAbility;
            data["16"] = _upLimitTemperature;
            data["17"] = topNewsList.Select(n => (object)new List<object> { n.regionId, new List<object>((n.locParams ?? new List<string>()).Cast<object>()),
                (int)n.newsType, (int)n.namePosition, (int)n.locType, (int)n.newsArea, n.time.ToString("o") }).ToList();
            data["18"] = newsListRows.Select(r => (object)new List<object>(r.Cast<object>())).ToList();
            return data;
        }

        public virtual void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Fills the already built objects and creates none, so Initialize must have run.
            StartRegionChoosed = Convert.ToBoolean(data["0"]);
            _startRegionId = Convert.ToInt32(data["1"]);
            // Written to the field, so loading does not grow the populations again.
            _PopulationGrowthTimes = Convert.ToInt32(data["2"]);
            GetMonth = Convert.ToInt32(data["3"]);
            _carbonAmount = Convert.ToSingle(data["4"]);
            CurrentGamePhase = (GamePhase)Convert.ToInt32(data["5"]);
            PrevGamePhase = (GamePhase)Convert.ToInt32(data["6"]);
            var counters = data["7"] as List<object>;
            CopApproveTime = Convert.ToInt32(counters[0]);
            RRTime = Convert.ToInt32(counters[1]);
            EarthActionTotalTimes = Convert.ToInt32(counters[2]);
            EarthActionFailTimes = Convert.ToInt32(counters[3]);
            _Unmap<Region>(data["8"], m_regionDictionary, (r, d) => r.Deserialize(context, d));
            _Unmap<SourceNode>(data["9"], m_sourceNodeDictionary, (s, d) => s.Deserialize(context, d));
            _Unmap<Block>(data["10"], m_blockDictionary, (b, d) => b.GetLandscape().Deserialize(context, d));
            _Unmap<HarborData>(data["11"], harborDatas, (h, d) => h.Deserialize(context, d));
            _worldReactionManager.Deserialize(context, new CWDictionary<string, object>(data["12"] as Dictionary<string, object>));
            // A missing list gives an empty one.
            _leoLabList = ((data["13"] as List<object>) ?? new List<object>()).Select(o => Convert.ToInt32(o)).ToList();
            _awarenessPreventTurns.Clear();
            var prevent = data["14"] as Dictionary<string, object>;
            if (prevent != null)
                foreach (var kv in prevent)
                {
                    var turns = (List<object>)kv.Value;
                    _awarenessPreventTurns[int.Parse(kv.Key)] = new[] { Convert.ToInt32(turns[0]), Convert.ToInt32(turns[1]) };
                }
            hasOpenedAbility = Convert.ToBoolean(data["15"]);
            // The temperature is recomputed from the loaded carbon; if it calls for a higher phase
            // than the saved one, the phase rises and its event fires during the load.
            _UpdateTemperature();
            _upLimitTemperature = Convert.ToSingle(data["16"]);
            topNewsList = ((data["17"] as List<object>) ?? new List<object>()).Cast<List<object>>().Select(n => new TopNews
            {
                regionId = Convert.ToInt32(n[0]), locParams = ((List<object>)n[1]).Select(Convert.ToString).ToList(), newsType = (ENewsType)Convert.ToInt32(n[2]),
                namePosition = (ENamePosition)Convert.ToInt32(n[3]), locType = (ELocType)Convert.ToInt32(n[4]), newsArea = (ENewsArea)Convert.ToInt32(n[5]),
                time = DateTime.Parse(Convert.ToString(n[6]), null, System.Globalization.DateTimeStyles.RoundtripKind),
            }).ToList();
            newsListRows = ((data["18"] as List<object>) ?? new List<object>()).Cast<List<object>>().Select(r => r.Select(Convert.ToString).ToArray()).ToList();
            // Research points are recomputed from the loaded regions, not saved.
            BioCCSResearchPoints = Mathf.Min(MaxBioCCSResearchPoints, GlobalTable.InitialBioccs + m_regionDictionary.Values.Sum(r => r.RegionBioResearchPoints));
            foreach (var city in m_sourceNodeDictionary.Values) city.pollutionBehaviour.SetPollutionFromDeserialze();
            // Cleared first, so the selection below is not skipped as a repeat.
            _currentSelectRegion = -1;
            // Only after the start: reselects the start region, outlining it and filling the HUD.
            if (StartRegionChoosed) SetCurrentSelectRegion(_startRegionId);
            CheckAtmosphereHalo();
        }
        #endregion
    }
}
