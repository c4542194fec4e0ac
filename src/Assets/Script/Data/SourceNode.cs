/*
 * Holds one city's runtime state (population health, pollution, shelter and destroy countdowns,
 * disasters it hosts) and drives its three fog meshes and its billboard icon. Initialize loads the
 * static city row, creates the per-fog dictionaries and a CO2EffectBehaviour, subscribes to the
 * harbor event and calls Reset. InitFogTransform must add the fog transforms, and ResetFogStats
 * run after it, before the per-fog dictionaries have entries; Update indexes the essential fog on
 * every frame. OnUpdate sets fog targets and speeds through UpdateFogState, and Update eases
 * displayed scales toward them. Damage goes through GetRealDamage and ApplyDisasterDamage, zero
 * health leads to SetIsDestroyed, and Serialize/Deserialize save and restore the state under
 * integer keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.GamePlay.Visual;
using System.Linq;
using Assets.Script.UI;
using System.Xml.Linq;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Skill;
using Assets.Script.Character;
using System.Text;
using Assets.Script.View;

namespace Assets.Script.Data
{
    /// <summary>
    /// Game SourceNode data.
    /// </summary>
    public class SourceNode : MonoBehaviour, ISerializableData
    {
        /// <summary>
        /// Key into the RegionCityStatic table, the billboard icon dictionary, news placeholders
        /// and the tutorial tracking switch in SetIsDestroyed.
        /// </summary>
        public int m_sourceId;

        public int RefreshSecDisasterTime = 5;
        public int RefreshHumanConflictTime = 1;
        protected bool _isDestroyed;
        /// <summary>
        /// Reset returns it to Stage0; Serialize stores its enum name and Deserialize parses that
        /// name back.
        /// </summary>
        [HideInInspector] public ESourceDisasterPointStage disasterPointStage = ESourceDisasterPointStage.Stage0;
        public float scaleDebug;
        public float carbonEmissionDebug;
        public bool temperallyCantDestroy;
        public IPollutionBehaviour pollutionBehaviour;
        /// <summary>
        /// Lets OnFlashCityFog fire the IncreaseFlash or DecreaseFlash trigger once per change of
        /// direction rather than on every call; Reset returns it to -1.
        /// </summary>
        protected int _FogIncreasing = -1; // -1 doesn't increase/decrease, 0 decrease , 1 increase
        [HideInInspector] public GameObject fogPrefab;
        [HideInInspector] public Dictionary<string, GameObject> fogPrefabDictionary;
        /// <summary>
        /// Filled by InitFogTransform with FOG_ESSENTIAL (the given node), FOG_HIGHLIGTH and
        /// FOG_HINT (its two clones); ResetFogStats mirrors these keys into the three float
        /// dictionaries below.
        /// </summary>
        [HideInInspector] public Dictionary<EFogType, Transform> fogTransDictionary;
        /// <summary>
        /// Target scale per fog type, written by UpdateFogState, OnExpandFogManuallyForCombo and
        /// _refreshFogStats when it resets.
        /// </summary>
        protected Dictionary<EFogType, float> _lastFogScaleDictionary;
        /// <summary>
        /// Scale change per unit of TimeManager.deltaTime that _OnUpdateFogScale applies; set to
        /// zero once the displayed scale reaches its target.
        /// </summary>
        protected Dictionary<EFogType, float> _tmpFogScaleSpeedDictionary;
        /// <summary>
        /// Scale currently shown on each fog material; _OnUpdateFogScale moves it toward the
        /// matching entry of _lastFogScaleDictionary.
        /// </summary>
        protected Dictionary<EFogType, float> _tmpFogScaleValueDictionary;
        /// <summary>
        /// Rate at which GetHUDPollutionPointsOfCity moves the HUD number toward PollutionPoints;
        /// set by UpdateFogState whenever the essential fog target changes.
        /// </summary>
        protected float _tmpHUDCarbonEmissionSpeed;
        protected CO2EffectBehaviour _co2EffectBehaviour;
        protected Region _belongedRegion;
        /// <summary>
        /// Squared distance (sqrMagnitude) of the fog mesh vertex farthest from the mesh origin,
        /// computed by InitFogMeshVerticeDistance.
        /// </summary>
        public float MaxFogVerticeDistance { get; internal set; }

        protected float m_sourceAwarenessPoints;
        /// <summary>
        /// Starts at -1 before any Reset; Reset sets it to 0.
        /// </summary>
        [HideInInspector] public float AqiNumber = -1;
        /// <summary>
        /// Game time of the most recent ApplyDisasterDamage call; OnUpdate restores full icon alpha
        /// once more than 2 units have passed since it.
        /// </summary>
        protected int _LastDamageTime = 0;

        protected float m_pollutionPoints;
        /// <summary>
        /// Current population; damage lowers it, UpdatePopulationWhenGrow raises it, and reaching 0
        /// makes _CheckIsDestroyed destroy the city.
        /// </summary>
        protected long m_cityHealthPoint;
        [HideInInspector] public int disasterPointStageTime;
        /// <summary>
        /// Unique ids of disasters occurring in this city; saved under the HUMANCONFLICTLIST key
        /// and faded and emptied when the city is destroyed.
        /// </summary>
        [HideInInspector] public List<int> CityDisasterList = new List<int>();
        /// <summary>
        /// Zero means not captured yet; UpdatePopulationWhenGrow and CityInitHealthPoint copy
        /// sourceTable.HealthPoint into it on first use, and Reset zeroes it again.
        /// </summary>
        protected long _cityInitialHealthPoint;
        [HideInInspector] public bool RiotGenerated;
        [HideInInspector] public bool HumanConflictInfluenced;
        /// <summary>
        /// Subtracted from pollution inside PollutionPoints; the raw m_pollutionPoints is left
        /// untouched.
        /// </summary>
        [HideInInspector] public float LeoDecreasePollutionNumber = 0.0f;

        protected int DamagedTimeLeft;
        /// <summary>
        /// Icon GameObjects by id; insertion ignores an id already present and removal ignores a
        /// missing one.
        /// </summary>
        protected Dictionary<long, GameObject> _cityIconDictionary = new Dictionary<long, GameObject>();
        /// <summary>
        /// World-space canvas under this city that hosts the pooled damage numbers; created on the
        /// first DisplayDisasterDamageInfo call.
        /// </summary>
        protected Transform _tfDamageInfoRoot;

        public RegionCityStatic sourceTable;
        protected bool _isCityFogFlashing;
        /// <summary>
        /// Added into PollutionPoints and saved; in this class it is only written by Deserialize,
        /// and Reset does not clear it.
        /// </summary>
        protected float _autoGrowPollutionSum = 0;
        /// <summary>
        /// True while the billboard icon is at full alpha; ApplyDisasterDamage dims it and OnUpdate
        /// restores it.
        /// </summary>
        protected bool _relativeIconShow = true;


        #region Sheltering
		
        /// <summary>
        /// Remaining OnUpdate calls before the shelter countdown ends; each OnUpdate removes one
        /// and refreshes the icon's shelter effect.
        /// </summary>
        protected int shelterCountDown = 0;

        #endregion Sheltering
		
        #region Destroy City

		/// <summary>
		/// Seconds already counted by DestroyCityCountDown; because it lives in a field and is
		/// saved, a restarted countdown continues from here instead of from zero.
		/// </summary>
		protected float _destroyCountDown = 0;

        #endregion Destroy City



        /// <summary>
        /// Receivers get title, subtitle and description text plus the sending city; attached with
        /// RegisterUpdateCopPopupPanel.
        /// </summary>
        public delegate void onUpdateCopStats(string titleText,string subTitle,string descript,SourceNode sender);
        /// <summary>
        /// Receivers get the formatted emission text and the number of population silhouettes that
        /// OnUpdate computes.
        /// </summary>
        public delegate void onUpdateCarbonEmissionStats(string carbonEmission, int populationImageCount, SourceNode sender);
        public event onUpdateCopStats OnUpdateCopPopupPanel;
        public event onUpdateCarbonEmissionStats OnUpdateCityStatsForPopupPanel;

        /// <summary>
        /// Disaster recorded by ApplyDisasterDamage when health hits zero or a tsunami strikes;
        /// saved as a short.
        /// </summary>
        private EDisasterType finalDisasterType;
        public CO2EffectBehaviour CO2EffectBehaviour
        {
            get { return _co2EffectBehaviour; }
        }
        public int ShelterCountDown
        {
            get { return shelterCountDown; }
        }
        public bool IsShelterBuilt { get; set; }
        public Region BelongedRegion { get { return _belongedRegion; } }

        public EDisasterType FinalDisasterType
        {
            get
            {
                return finalDisasterType;
            }

            set
            {
                finalDisasterType = value;
            }
        }

        /// <summary>
        /// Saved as ints; Deserialize appends the saved entries to whatever the list already holds.
        /// </summary>
        private List<CityEventType> cityEventTypeList = new List<CityEventType>();
        public List<CityEventType> CityEventTypeList
        {
            get { return cityEventTypeList; }
            set { cityEventTypeList = value; }
        }

        public long CityHealthPoint { get { return m_cityHealthPoint; } }
        public int LastDamageByDisasterTime { get { return _LastDamageTime; } }



        /// <summary>
        /// Grows population in proportion to how much of the expected grown population is still
        /// alive. Example: initial 1000, PopulationGrowthTimes 3, GrowingPrecentage 0.1 give an
        /// expected 1200; with health 1200 the rate is 1.0 and the gain is floor(1.0 × 0.1 × 1000)
        /// = 100, while with health 600 the gain is 50. Destroyed cities do not grow.
        /// </summary>
        public void UpdatePopulationWhenGrow()
        {
            if (GetIsDestroyed()) { return; }
            if (_cityInitialHealthPoint == 0)
                _cityInitialHealthPoint = sourceTable.HealthPoint;

            // Uses PopulationGrowthTimes - 1, so with growth times 1 the expected value equals the
            // initial health.
            float finalHealthPoint = _cityInitialHealthPoint * (1 + (WorldManager.Instance.PopulationGrowthTimes - 1) * sourceTable.GrowingPrecentage);
            float healthPointRate = CityHealthPoint / (float)finalHealthPoint;
            // FloorToInt means a very low rate can produce 0, in which case health is unchanged
            // and no popup plays.
            int showValue = Mathf.FloorToInt(healthPointRate * sourceTable.GrowingPrecentage * _cityInitialHealthPoint);

            m_cityHealthPoint += showValue;

            if (showValue > 0)
            {
                // The panel and the icon entry for m_sourceId are looked up directly, so both must
                // exist whenever a gain is positive.
                Panel_SourceBillboard sourceBillboardPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                sourceBillboardPanel.GetSourceIconDic[m_sourceId].PlayPopUpAnim(showValue);
            }
        }

        protected void Start()
        {
        }

        /// <summary>
        /// Runs every frame to ease fog scales toward the targets set by UpdateFogState.
        /// </summary>
        protected void Update()
        {
            _OnUpdateFogScale();
        }
		
        /// <summary>
        /// Decides whether a fog that differs from its target should be held still this frame. A
        /// growing fog is held while Leo stays in this city and the region's
        /// leoPollutionChangeValue is positive, with the highlight flashing in decrease mode at the
        /// current scale. A shrinking fog is held while Leo is elsewhere and the essential speed is
        /// still positive. A destroyed city is never held, so its fog keeps shrinking.
        /// </summary>
        protected bool _IsFogKeep(float currentScale, float targetScale)
        {
            if (GetIsDestroyed())
            {
                return false;
            }

            bool isKeep = false;
            if (currentScale < targetScale)
            {
                // Here currentScale is the displayed value and targetScale the stored target, as
                // passed by _OnUpdateFogScale.
                if (CharacterManager.Instance.Leo.StaySourceId == m_sourceId &&
                    _belongedRegion.leoPollutionChangeValue > 0)
                {
                    isKeep = true;
                    OnFlashCityFog(true, false);
                    _OnUpdateFogFlashScale(currentScale);
                }
            }
            else if (currentScale > targetScale)
            {
                if (CharacterManager.Instance.Leo.StaySourceId != m_sourceId &&
                    _tmpFogScaleSpeedDictionary[EFogType.FOG_ESSENTIAL] > 0)
                {
                    isKeep = true;
                    OnFlashCityFog(false, false);
                }
            }
            return isKeep;
        }

        /// <summary>
        /// Per frame, moves each fog's displayed scale (highlight excluded) by speed ×
        /// TimeManager.deltaTime toward its target and writes it to the material's "scale"
        /// property. Example: displayed 0.2, target 0.5, speed 0.1, deltaTime 0.5 gives 0.25. A
        /// step that would cross the target snaps to it, after which the speed is zeroed and, for
        /// the essential fog, the flash stops and the hint fog hides.
        /// </summary>
        protected void _OnUpdateFogScale()
        {
            // Inactive essential fog (hidden or destroyed city) stops every fog from animating.
            if (!fogTransDictionary[EFogType.FOG_ESSENTIAL].gameObject.activeSelf)
                return;
            foreach (KeyValuePair<EFogType, float> item in _lastFogScaleDictionary)
            {
                // The highlight fog is not animated here; _OnUpdateFogFlashScale copies the
                // essential fog's scale onto it.
                if (item.Key == EFogType.FOG_HIGHLIGTH)
                    continue;
                EFogType fogKey = item.Key;
                if (_lastFogScaleDictionary[fogKey] != _tmpFogScaleValueDictionary[fogKey])
                {
                    bool isKeep = _IsFogKeep(_tmpFogScaleValueDictionary[fogKey], _lastFogScaleDictionary[fogKey]);
                    if (isKeep) { continue; }

                    Transform trans = fogTransDictionary[fogKey];
                    MeshRenderer meshRenderer = trans.GetComponent<MeshRenderer>();
                    if (meshRenderer != null)
                    {
                        Material currentMaterial = meshRenderer.material;
                        if (currentMaterial != null)
                        {
                            float tmpScale = _tmpFogScaleValueDictionary[fogKey];
                            float curScale = _lastFogScaleDictionary[fogKey];
                            tmpScale += _tmpFogScaleSpeedDictionary[fogKey] * TimeManager.Instance.deltaTime;
                            // The clamp direction follows the speed sign, so a positive speed
                            // cannot pass the target from below and a negative one cannot pass it
                            // from above.
                            if (tmpScale >= curScale && _tmpFogScaleSpeedDictionary[fogKey] > 0)
                            {
                                tmpScale = curScale;
                            }
                            else if (tmpScale <= curScale && _tmpFogScaleSpeedDictionary[fogKey] < 0)
                            {
                                tmpScale = curScale;
                            }

                            _tmpFogScaleValueDictionary[fogKey] = tmpScale;
                            if (_tmpFogScaleValueDictionary[fogKey] == _lastFogScaleDictionary[fogKey])
                            {
                                _tmpFogScaleSpeedDictionary[fogKey] = 0;
                                if (fogKey == EFogType.FOG_ESSENTIAL)
                                {
                                    OnFlashCityFog(false, true);
                                    fogTransDictionary[EFogType.FOG_HINT].gameObject.SetActive(false);
                                }
                            }
                            else
                            { 
                                // While the essential fog is still moving, growth flashes in
                                // increase mode and shows the hint; shrinking shows the hint too
                                // and flashes in decrease mode only while Leo stays in this city.
                                if (fogKey == EFogType.FOG_ESSENTIAL)
                                {
                                    if (_tmpFogScaleSpeedDictionary[fogKey] > 0)
                                    {                                       
                                        OnFlashCityFog(true, true);
                                        fogTransDictionary[EFogType.FOG_HINT].gameObject.SetActive(true);
                                    }
                                    else if (_tmpFogScaleSpeedDictionary[fogKey] < 0)
                                    {
                                        if (CharacterManager.Instance.Leo.StaySourceId == m_sourceId)
                                        {
                                            OnFlashCityFog(true, false);
                                        }
                                        fogTransDictionary[EFogType.FOG_HINT].gameObject.SetActive(true);
                                    }
                                    _OnUpdateFogFlashScale(tmpScale);                                        
                                }                                  

                                currentMaterial.SetFloat("scale", tmpScale);
                            }

                            // After destruction the fog shrinks toward 0, and once there its
                            // object is deactivated.
                            if(tmpScale<= 0 && _isDestroyed)
                                fogTransDictionary[fogKey].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the static row for m_sourceId; without one the node is removed from WorldManager,
        /// this component is destroyed (Unity removes the component, not its GameObject) and false
        /// is returned. On success it registers the row, creates the pollution behaviour, fresh
        /// dictionaries and a CO2EffectBehaviour component, subscribes to harbor arrivals and calls
        /// Reset. Reset, PollutionPoints and the fog methods read sourceTable and these objects, so
        /// this must run first.
        /// </summary>
        public bool Initialize()
        {
            sourceTable = StaticDataManager.GetInstance().Get<RegionCityStatic>(m_sourceId);
            if (sourceTable == null)
            {
                //Destroy this source node since it's a fake data.
                WorldManager.Instance.RemoveSourceNode(m_sourceId);
                UnityEngine.Object.Destroy(this);
                return false;
            }

            if (!WorldManager.Instance.regionCityTableDic.ContainsKey(m_sourceId))
            {
                WorldManager.Instance.regionCityTableDic.Add(m_sourceId, sourceTable);
            }

            pollutionBehaviour = new PollutionBehaviourSource(m_sourceId);

            if (!WorldManager.Instance.regionCityTableDic.ContainsKey(m_sourceId))
            {
                WorldManager.Instance.regionCityTableDic.Add(m_sourceId, StaticDataManager.GetInstance().Get<RegionCityStatic>(m_sourceId));
            }

            // The dictionary indexer throws KeyNotFoundException if the row's BelongRegion has no
            // Region.
            _belongedRegion = WorldManager.Instance.GetRegionDictionary()[sourceTable.BelongRegion];
            _cityIconDictionary = new Dictionary<long, GameObject>();
            fogTransDictionary = new Dictionary<EFogType, Transform>();
            _lastFogScaleDictionary = new Dictionary<EFogType, float>();
            _tmpFogScaleSpeedDictionary = new Dictionary<EFogType, float>();
            _tmpFogScaleValueDictionary = new Dictionary<EFogType, float>();
            _LastDamageTime = 0;

            // Reset below calls _co2EffectBehaviour.Reset, so the component has to exist before
            // it.
            _co2EffectBehaviour = gameObject.AddComponent<CO2EffectBehaviour>();
            _co2EffectBehaviour.Initialize(m_sourceId, CO2EffectBehaviour.EIconType.CITY_ICON);

            EventManager.Instance.OnIconArrivedHarbor += new System.EventHandler<IconArivedHarborEventArgs>(_OnIconArrivedHarbor);
            Reset();
            return true;
        }

        /// <summary>
        /// Returns the city to its start state: alive, full table health, no pollution, shelter or
        /// countdowns, fogs re-snapped. It leaves cityEventTypeList, _autoGrowPollutionSum and
        /// finalDisasterType as they are and does not re-enable a mesh renderer hidden by
        /// SetIsDestroyed.
        /// </summary>
        public void Reset()
        {
            temperallyCantDestroy = false;
            m_sourceAwarenessPoints = 0;
            _cityInitialHealthPoint = 0;
            _isDestroyed = false;
            disasterPointStage = ESourceDisasterPointStage.Stage0;
            disasterPointStageTime = 0;
            m_pollutionPoints = 0;
            AqiNumber = 0;
            LeoDecreasePollutionNumber = 0;
            DamagedTimeLeft = 0;
            HumanConflictInfluenced = false;
            RiotGenerated = false;
            _co2EffectBehaviour.Reset();
            _isCityFogFlashing = false;
            _FogIncreasing = -1;
            shelterCountDown = 0;
            IsShelterBuilt = false;
            _destroyCountDown = 0;
            // Runs after m_pollutionPoints and LeoDecreasePollutionNumber are cleared and
            // _isDestroyed is false, so GetFogScale reflects the starting InitialPollution.
            ResetFogStats();
            _tmpHUDCarbonEmissionSpeed = 0;
            m_cityHealthPoint = sourceTable.HealthPoint;
            CityDisasterList.Clear();
            // Reads PollutionPoints after the fields above are cleared, so the HUD starts at the
            // current value and does not animate from an old one.
            _currentHUDPollutionPoints = PollutionPoints;
        }

        /// <summary>
        /// Rebuilds the target, speed and displayed dictionaries with a zero entry for each key in
        /// fogTransDictionary, then has _refreshFogStats snap target and displayed scale to the
        /// current GetFogScale with the essential fog in gray mode. With an empty
        /// fogTransDictionary all three dictionaries stay empty.
        /// </summary>
        public void ResetFogStats()
        {
            _lastFogScaleDictionary.Clear();
            _tmpFogScaleSpeedDictionary.Clear();
            _tmpFogScaleValueDictionary.Clear();

            foreach (var key in fogTransDictionary.Keys)
            {
                _lastFogScaleDictionary.Add(key, 0);
                _tmpFogScaleSpeedDictionary.Add(key, 0);
                _tmpFogScaleValueDictionary.Add(key, 0);
            }

            _refreshFogStats(true, true, false);            

        }

        /// <summary>
        /// Registers node as the essential fog and clones it twice as siblings: a highlight fog
        /// with the shared highlight animator and material, and a hint fog with the hint material,
        /// both starting inactive. Dictionary.Add throws ArgumentException if the same node set is
        /// added twice. Names are built in one StringBuilder: node "Fog" gives "Fog_highlight",
        /// then Replace turns the same buffer into "Fog_hint".
        /// </summary>
        public void InitFogTransform(Transform node)
        {
            fogTransDictionary.Add(EFogType.FOG_ESSENTIAL, node);

            GameObject gameObjFlash = UnityEngine.Object.Instantiate(node.gameObject);
            StringBuilder sb = new StringBuilder(node.name);
            gameObjFlash.name = sb.Append("_highlight").ToString();

            gameObjFlash.transform.SetParent(node.parent);
            // OnFlashCityFog fires the IncreaseFlash and DecreaseFlash triggers on this Animator.
            gameObjFlash.AddComponent<Animator>().runtimeAnimatorController = WorldManager.Instance.highlightFogAnimator;
            gameObjFlash.tag = WorldManager.Instance.tag_animator;
            gameObjFlash.SetActive(false);
            // A new Material per clone lets this city's "scale" values change without touching the
            // shared WorldManager material.
            gameObjFlash.transform.GetComponent<MeshRenderer>().material = new Material(WorldManager.Instance.highlightFogMaterial);
            fogTransDictionary.Add(EFogType.FOG_HIGHLIGTH, gameObjFlash.transform);

            // instatiate hint
            GameObject gameObjHint = UnityEngine.Object.Instantiate(node.gameObject);
            gameObjHint.name = sb.Replace("_highlight", "_hint").ToString();
            gameObjHint.transform.SetParent(node.parent);
            gameObjHint.SetActive(false);
            gameObjHint.GetComponent<MeshRenderer>().material = new Material(WorldManager.Instance.hintFogMaterial);
            fogTransDictionary.Add(EFogType.FOG_HINT, gameObjHint.transform);
        }

        /// <summary>
        /// Per-tick city logic, skipped once destroyed. Order: shelter countdown, pollution visuals
        /// and fog targets, then the zero-health check, so a city killed this tick still gets one
        /// visual refresh while alive. HumanConflictInfluenced is cleared on each call, so between
        /// ticks it only reflects riot damage applied since the last call.
        /// </summary>
        public virtual void OnUpdate()
        {
            if (_isDestroyed)
                return;
            _CheckShelterCountDown();
            _UpdatePollutionVisualEffects();
            // Check if the city is destroyed.
            _CheckIsDestroyed();
            _AutoGrowPollution();
            HumanConflictInfluenced = false;
            if (TimeManager.Instance.gameTime - _LastDamageTime > 2 && !_relativeIconShow)
            {
                ShowRelativeIcons();
            }

            //刷新城市泡泡上的碳排放和人口剪影的显示
            if (OnUpdateCityStatsForPopupPanel != null)
            {
                // Emission text shows thousandths of the pollution value, floored: 1.2345 becomes
                // "1234 MT".
                int calculateTemp = Mathf.FloorToInt(this.PollutionPoints * 1000);
                string carbonEmission = calculateTemp.ToString() + " MT";

                // Silhouette count rounds up: health 2500 with PopulationIconValue 1000 gives 2.5,
                // shown as 3; health 0 gives 0.
                double populationImages = ((double)this.CityHealthPoint / (double)WorldManager.Instance.GlobalTable.PopulationIconValue);
                int populationImageCount = Mathf.CeilToInt(System.Convert.ToSingle(populationImages));

                OnUpdateCityStatsForPopupPanel(carbonEmission, populationImageCount, this);
            }
        }

        /// <summary>
        /// Counts down one step per OnUpdate while positive; at 0 nothing happens here, so ending
        /// the countdown's effects is left to the icon's UpdateShelterVFX.
        /// </summary>
        private void _CheckShelterCountDown()
        {
            if (shelterCountDown > 0)
            {
                shelterCountDown -= 1;

                SourceIcon sourceIcon = GetSourceIcon();
                if (sourceIcon != null)
                {
                    sourceIcon.UpdateShelterVFX(shelterCountDown);
                }
            }
        }

        //buid shelter and disaster weight 
        public int GetShelterWeightPoints()
        {
            int tmpWeight = 0;
            float percent = Mathf.Round((float)CityHealthPoint / (float)CityInitHealthPoint * 100.0f) * 0.01f;
            if (percent <= 0.4f)
            {
                tmpWeight = WorldManager.Instance.shelterWeightForHPRatio_Low;
            }
            else if (percent <= 0.8f)
            {
                tmpWeight = WorldManager.Instance.shelterWeightForHPRatio_Mid;
            }
            else
            {
                tmpWeight = WorldManager.Instance.shelterWeightForHPRatio_High;
            }

            if (CityHealthPoint <= 400)
            {
                tmpWeight = tmpWeight + WorldManager.Instance.shelterWeightForHPValue_Low;
            }
            else if (CityHealthPoint <= 800)
            {
                tmpWeight = tmpWeight + WorldManager.Instance.shelterWeightForHPValue_Mid;
            }
            else
            {
                tmpWeight = tmpWeight + WorldManager.Instance.shelterWeightForHPValue_High;
            }

            return tmpWeight;
        }


        //UI on device notification
        public void RegisterUpdateCopPopupPanel(onUpdateCopStats callback)
        {
            // Adding the same delegate twice makes OnUpdate invoke it twice; each unregister call
            // removes one of them.
            OnUpdateCopPopupPanel += callback;
        }
        public void UnRegisterUpdateCopPopupPanel(onUpdateCopStats callback)
        {
            if (OnUpdateCopPopupPanel != null)
            {
                OnUpdateCopPopupPanel -= callback;
            }
        }

        public void RegisterUpdateCityStatsForPopupPanel(onUpdateCarbonEmissionStats callback)
        {
            OnUpdateCityStatsForPopupPanel += callback;
        }
        public void UnRegisterUpdateCityStatsForPopupPanel(onUpdateCarbonEmissionStats callback)
        {
            if (OnUpdateCityStatsForPopupPanel != null)
            {
                OnUpdateCityStatsForPopupPanel -= callback;
            }
        }

        public bool IsCityFogFlashing
        {
            get { return _isCityFogFlashing; }
        }
        /// <summary>
        /// Shows the highlight fog when flashing starts and hides it when flashing stops; repeated
        /// calls with the same isFlash leave its active state alone. While flashing, the animator
        /// trigger fires only when the direction differs from _FogIncreasing. isIncrease is ignored
        /// when isFlash is false, and _FogIncreasing keeps its value after flashing stops, so a new
        /// flash in the same direction does not fire the trigger again.
        /// </summary>
        public void OnFlashCityFog(bool isFlash , bool isIncrease )
        {
            if (_isCityFogFlashing)
            {
                if (!isFlash)
                    fogTransDictionary[EFogType.FOG_HIGHLIGTH].gameObject.SetActive(false);
            }
            else
            {
                if(isFlash)
                    fogTransDictionary[EFogType.FOG_HIGHLIGTH].gameObject.SetActive(true);
            }
             
            if (isFlash)
            {
                if (isIncrease)
                {
                    if (_FogIncreasing == -1 || _FogIncreasing == 0)
                    {
                        _FogIncreasing = 1;
                        fogTransDictionary[EFogType.FOG_HIGHLIGTH].GetComponent<Animator>().SetTrigger("IncreaseFlash");
                    }
                }
                else
                {
                    if (_FogIncreasing == -1 || _FogIncreasing == 1)
                    {
                        _FogIncreasing = 0;
                        fogTransDictionary[EFogType.FOG_HIGHLIGTH].GetComponent<Animator>().SetTrigger("DecreaseFlash");
                    }
                }
            }

            _isCityFogFlashing = isFlash;
        }

        /// <summary>
        /// Keeps the highlight mesh the same size as the essential fog, but only while flashing.
        /// </summary>
        protected void _OnUpdateFogFlashScale( float tmpScale)
        {
            if (_isCityFogFlashing)
            {
                fogTransDictionary[EFogType.FOG_HIGHLIGTH].GetComponent<MeshRenderer>().material.SetFloat("scale", tmpScale);
            }
        }

        protected float _currentHUDPollutionPoints;
        /// <summary>
        /// Moves the HUD value one step toward PollutionPoints on each call and returns it; it
        /// checks before stepping, so the last step can overshoot by up to one step. Example: HUD
        /// 2.0, target 3.0, speed 0.5, deltaTime 0.1 gives 2.05. Destroyed cities report 0.
        /// </summary>
        public float GetHUDPollutionPointsOfCity()
        {
            if (_isDestroyed) { return 0; }

            if ((_tmpHUDCarbonEmissionSpeed > 0 && _currentHUDPollutionPoints < PollutionPoints) || 
                (_tmpHUDCarbonEmissionSpeed < 0 && _currentHUDPollutionPoints > PollutionPoints))
            {               
                _currentHUDPollutionPoints += _tmpHUDCarbonEmissionSpeed * TimeManager.Instance.deltaTime;
            }
            return _currentHUDPollutionPoints;
        }
        /// <summary>
        /// Ratio of effective pollution to the table's FinalPollution; GetFogScale turns it into a
        /// fog size.
        /// </summary>
        public float GetCityPollutionPercent()
        {
            return PollutionPoints / MaxPollutionPoints;
        }

        public void SetDataForDestroyedCity()
        {

        }

        /// <summary>
        /// Raw plus initial pollution, without the Leo decrease, the auto-grow sum or the destroyed
        /// and game-end checks that PollutionPoints applies.
        /// </summary>
        public float LeoCanDecreasePollutionPoints
        {
            get
            {
                float leoCanDecreasePollutionPoints = m_pollutionPoints + sourceTable.InitialPollution;
				return leoCanDecreasePollutionPoints;
            }
        }
        /// <summary>
        /// Effective pollution: raw + InitialPollution - LeoDecreasePollutionNumber +
        /// _autoGrowPollutionSum, floored at 0. Example: 2 + 1 - 0.5 + 0.25 = 2.75; with a decrease
        /// of 5 the result is 0. Destroyed cities report 0, and after a lost game the raw value is
        /// returned. The setter writes only the raw field, so reading back usually gives a
        /// different number.
        /// </summary>
        public float PollutionPoints
        {
            get
            {                
                if (_isDestroyed)
                { return 0; }

                if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_END && !WinLoseManager.Instance.IsWin)
                {
                    return m_pollutionPoints;
                }

                float pollutionPoint = m_pollutionPoints + sourceTable.InitialPollution - LeoDecreasePollutionNumber + _autoGrowPollutionSum;
                pollutionPoint = pollutionPoint < 0 ? 0 : pollutionPoint;
                return pollutionPoint;
            }
            set {
				m_pollutionPoints = value;
			}
        }

        public void PlayGetCoint(float points)
        {
            StartCoroutine(_PlayGetCointVfx(points));
        }

        /// <summary>
        /// Waits a number of frames derived from points and does nothing else. Floor runs before
        /// the sign flip, so 5 gives floor(2.5) × 3 = 6 frames while -5 gives floor(-2.5) × 3 = -9,
        /// flipped to 9.
        /// </summary>
        private IEnumerator _PlayGetCointVfx(float points)
        {
            bool reverse = false;
            if (points < 0)
            {
                reverse = true;
            }
            int vfxPoints = Mathf.FloorToInt(points / 2 ) * 3;

            if (reverse)
            {
                vfxPoints *= -1;
            }

            while (vfxPoints > 0)
            {
                vfxPoints -= 1;
                yield return null;
            }
        }

        //for sequence
        public float RealPollutionPointsForSequence
        {
            get { return m_pollutionPoints; }
            set { m_pollutionPoints = value; }
        }

        /// <summary>
        /// The table's FinalPollution, the divisor in GetCityPollutionPercent.
        /// </summary>
        public float MaxPollutionPoints
        {
            get
            {
                return sourceTable.FinalPollution;
            }
        }

        /// <summary>
        /// Maps pollution percent to a 0–1 fog size in two linear halves split at
        /// fogModifyPercentage, then rescales between fogLevelMin and fogLevelMax and floors to
        /// three decimals. Example with modify 0.4, min 0.1, max 0.9: percent 0.2 gives 0.25, then
        /// (0.25 - 0.1) / 0.8 = 0.1875, returned as 0.187. Percent 0.7 gives 0.75, then 0.8125,
        /// returned as 0.812. Anything at or below min gives 0.
        /// </summary>
        public float GetFogScale()
        {
            float fogScale = 0;
            
            float pollutionPercent = GetCityPollutionPercent();
            float modify = WorldManager.Instance.fogModifyPercentage;
            if (pollutionPercent < modify)
            {
                fogScale = (pollutionPercent / modify) * 0.5f;
            }
            else
            {
                fogScale = (pollutionPercent - modify) / (1 - modify) * 0.5f + 0.5f;
            }

            // clamp fog scale
            if (fogScale > WorldManager.Instance.fogLevelMin)
            {
                fogScale = Mathf.Clamp(fogScale, WorldManager.Instance.fogLevelMin, WorldManager.Instance.fogLevelMax);
                fogScale = (fogScale - WorldManager.Instance.fogLevelMin) / (WorldManager.Instance.fogLevelMax - WorldManager.Instance.fogLevelMin);
            }
            else
            {
                fogScale = 0;
            }

            // default precision is 3 decimal places
            float decimalPlaces = 1000;
            // Flooring to 0.001 steps lets UpdateFogState's equality test ignore tiny pollution
            // changes.
            fogScale = Mathf.FloorToInt(fogScale * decimalPlaces) / decimalPlaces;

            return fogScale;
        }

        public Dictionary<long, GameObject> GetCityIconDictionary()
        {
            return _cityIconDictionary;
        }
        public void InsertInCityIconDictionary(long iconId, GameObject obj)
        {
            if (!_cityIconDictionary.ContainsKey(iconId))
                _cityIconDictionary.Add(iconId, obj);
        }
        public void RemoveInCityIconDictionary(long iconId)
        {
            if (_cityIconDictionary.ContainsKey(iconId))
                _cityIconDictionary.Remove(iconId);
        }


        /// <summary>
        /// Spawns a riot at the city's position and sets RiotGenerated; it returns true whatever
        /// happens.
        /// </summary>
        public bool GenerateRiot()
        {
            DisasterManager.Instance.CreateDisaster(EDisasterType.RIOT, this.transform.position, 0);
            RiotGenerated = true;
            return true;
        }


        public int BelongBlock { get { return sourceTable.BelongBlock; } }
        /// <summary>
        /// Returns the awareness points of the source.
        /// </summary>
        /// <returns>float value</returns>
        public float GetSourceAwarenessPoints()
        {
            return m_sourceAwarenessPoints;
        }

        public long CityInitHealthPoint
        {
            // Includes population growth, using PopulationGrowthTimes directly: initial 1000,
            // growth times 3, GrowingPrecentage 0.1 give 1000 × 1.3 = 1300, whereas
            // UpdatePopulationWhenGrow's expected value for the same inputs is 1200.
            get
            {
                if (_cityInitialHealthPoint == 0)
                    _cityInitialHealthPoint = sourceTable.HealthPoint;

                return (long)(_cityInitialHealthPoint * (1.0f + WorldManager.Instance.PopulationGrowthTimes * sourceTable.GrowingPrecentage));
            }
        }

        public int CityVulnerableHealthPoint
        {
            get { return sourceTable.VulnerableHealthPoint; }
        }

        /// <summary>
        /// Returns whether the source node is destroyed.
        /// </summary>
        /// <returns></returns>
        public bool GetIsDestroyed()
        {
            return _isDestroyed;
        }

        /// <summary>
        /// Destroying is one-way through this method: once _isDestroyed is true, every later call
        /// returns at once. Passing false to a live city only stores false. Destroying logs
        /// tracking events, posts news, zeroes health, notifies the region, stops emissions, hides
        /// the city mesh and CO2 effect, plays the icon destroy effect, shrinks fogs, updates the
        /// HUD, removes shelter status, spawns the destroy currency and token, and fades the city's
        /// disasters.
        /// </summary>
        public void SetIsDestroyed(bool isDestroyed)
        {
            if (_isDestroyed == true)//Avoid to destroy again
                return;
            _isDestroyed = isDestroyed;
            if (isDestroyed == true)
            {
                //Count the number of surviving cities
                float citiesCount = WorldManager.Instance.GetAliveCityCount();
                if (citiesCount == 20 || citiesCount == 10)
                {
                    // The track type is the enum value at 1900 plus the current scenario type's
                    // integer value.
                    DataTrack.EDataTrackType disasterScenario = (DataTrack.EDataTrackType)((int)1900 + (int)ScenarioManager.Instance.CurrentScenarioType);

                    var data = new Dictionary<DataTrack.EDataTrackType, object>();
                    data.Add(DataTrack.EDataTrackType.ScenarioDifficulty, ScenarioManager.Instance.Difficulty.ToString());
                    data.Add(DataTrack.EDataTrackType.ScenarioEvent, "CityRemain" + citiesCount);
                    DataTrack.DataTrackBase.Instance.SetEventLog(disasterScenario, data);
                }

                // Only source ids 101 to 105 map to a tutorial step; any other id leaves NONE and
                // nothing is logged.
                if (WorldManager.Instance.maxTutorialLayout > 0)
                {
                    DataTrack.EDataTrackType trackType = DataTrack.EDataTrackType.NONE;
                    switch (m_sourceId)
                    {
                        case 101:
							trackType = DataTrack.EDataTrackType.TUT_Event_S0_DestroyCity101;
							break;
                        case 102:
							trackType = DataTrack.EDataTrackType.TUT_Event_S0_DestroyCity102;
							break;
                        case 103:
							trackType = DataTrack.EDataTrackType.TUT_Event_S0_DestroyCity103;
							break;
                        case 104:
							trackType = DataTrack.EDataTrackType.TUT_Event_S0_DestroyCity104;
							break;
                        case 105:
							trackType = DataTrack.EDataTrackType.TUT_Event_S0_DestroyCity105;
							break;
                        default:
							break;
                    }

					if (trackType != DataTrack.EDataTrackType.NONE)
					{
						var dataLog = new Dictionary<DataTrack.EDataTrackType, object>();
						dataLog.Add(DataTrack.EDataTrackType.Tutorial_Step_ID, (int)trackType);
						dataLog.Add(DataTrack.EDataTrackType.gameTurnNumber, TimeManager.Instance.PassTurns);
						DataTrack.DataTrackBase.Instance.SetEventLog(DataTrack.EDataTrackType.tutorial, dataLog);
					}
                }

                int regionId = GetBelongRegionId();
                // The extra world news item is posted only when Leo's current city is this one.
                if (WorldManager.Instance.PM_GetLeoCurrentCityId() == m_sourceId)
                {
                    string sourceName = "LOC_City_" + m_sourceId.ToString();
                    List<string> placeholderList = new List<string>();
                    placeholderList.Add(sourceName);
                    WorldManager.Instance.AddToTopNewsList(regionId, placeholderList, ENewsType.D, 
                        ENamePosition.NONE, ELocType.FOUNDATION_DISAPPEAR, ENewsArea.WORLD, TimeManager.Instance.GameTime);
                }

                List<RegionCityStatic> regionCityList = StaticDataManager.Instance.Filter<RegionCityStatic>(
                    (RegionCityStatic obj) => { return obj.Id == m_sourceId; });
                string cityName = "LOC_City_" + m_sourceId.ToString(); ;
                List<string> placeholderList2 = new List<string>();
                placeholderList2.Add(cityName);
                WorldManager.Instance.AddToTopNewsList(regionId, placeholderList2, ENewsType.C, ENamePosition.FRONT, ELocType.CITY_DESTROYED, ENewsArea.REGION, TimeManager.Instance.GameTime);
                // Health is forced to 0 before the region checks whether it has died, so this city
                // counts as dead there even when destroyed by countdown with health left.
                m_cityHealthPoint = 0;
                Region region = WorldManager.Instance.GetRegionDictionary()[sourceTable.BelongRegion];
                region.CheckIfDead();
                region.UpdateCCSPointsAfterSourceDead(m_sourceId);
                pollutionBehaviour.StopAllEmitPollution();

                //城市死亡消失
                MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    meshRenderer.enabled = false;
                }

                if (_co2EffectBehaviour != null && _co2EffectBehaviour.CO2VFX != null && _co2EffectBehaviour.CO2VFX.gameObject != null)
                {
                    _co2EffectBehaviour.CO2VFX.gameObject.SetActive(false);
                }

                Panel_SourceBillboard sourceBillboardPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                SourceIcon icon = sourceBillboardPanel.GetSourceIconDic[this.m_sourceId];
                icon.OnCreateCityDestroyVFX();

                // Runs again now that _isDestroyed makes PollutionPoints 0, so the fog targets
                // drop to 0 and _OnUpdateFogScale shrinks and then hides each fog.
                _UpdatePollutionVisualEffects();

                Panel_InGameHUD panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                panel.AddCityDestroyDisplay(m_sourceId);

                OnChangeGlobalAwareness();

                BelongedRegion.RemoveShelterCity(this.m_sourceId);

                //生成金币和eco token
                WorldManager.Instance.ManuallyCreateCoin(this.GetBelongRegionId(), this.sourceTable.DestroyCurrency, this.m_sourceId);
                WorldManager.Instance.ManuallyCreateBubble(m_sourceId, this.sourceTable.DestroyToken);

                //城市死亡，跟随该城市的动物消失
                if (WorldManager.Instance is WorldManager_Scenario4)
                {
                    ((WorldManager_Scenario4)WorldManager.Instance).RemoveCityFollower(m_sourceId);
                }

                //城市死亡删除发生在这个城市里的灾难
                for (int i = 0; i < CityDisasterList.Count; i++)
                {
                    if (DisasterManager.Instance.GetDisasterByUniqueId(CityDisasterList[i]))
                    {
                        DisasterManager.Instance.GetDisasterByUniqueId(CityDisasterList[i]).FadeDisaster();
                    }
                    
                    CityDisasterList.RemoveAt(i);
                    i--;
                }
            }
        }
        #region Destroy City
		#endregion Destroy City
        /// <summary>
        /// Coroutine that counts unscaled-by-TimeManager Time.deltaTime into _destroyCountDown each
        /// frame until it reaches seconds, then destroys the city. Example: seconds 3 with 1
        /// already stored needs 2 more seconds. If the city is destroyed meanwhile the loop breaks
        /// and SetIsDestroyed returns at once.
        /// </summary>
        public IEnumerator DestroyCityCountDown(float seconds)
        {
            while (_destroyCountDown < seconds)
            {
                if (_isDestroyed)
                    break;
                
                _destroyCountDown += Time.deltaTime;
                yield return null;
            }
            SetIsDestroyed(true);
        }

        #region Sheltering
		
        /// <summary>
        /// Sets the countdown to ShelterBuildTime OnUpdate steps; the icon effect and the top-news
        /// item happen only if the billboard panel exists. IsShelterBuilt is not set here.
        /// </summary>
        public void StartCountDownForShelter()
        {
            shelterCountDown = WorldManager.Instance.GlobalTable.ShelterBuildTime;

            SourceIcon sourceIcon = GetSourceIcon();
            if (sourceIcon != null)
            {
                // Start the shelter countdown VFX.
                sourceIcon.StartBuildShelter();

                // Add the shelter building notification event to top news.
                AddStartBuildShelterToTopNews();
            }
        }

        /// <summary>
        /// Zeroing the countdown makes _CheckShelterCountDown skip its step on later updates.
        /// </summary>
        public void StopCountDownForShelter()
        {
            shelterCountDown = 0;

            SourceIcon sourceIcon = GetSourceIcon();
            if (sourceIcon != null)
            {
                // Stop the shelter countdown VFX.
                sourceIcon.StopBuildShelter();
            }
        }

        #endregion Sheltering


        /// <summary>
        /// Returns null when the billboard panel is missing; otherwise the icon is read straight
        /// from the panel's dictionary for m_sourceId.
        /// </summary>
        public SourceIcon GetSourceIcon()
        {
            Panel_SourceBillboard sourceBillboardPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            SourceIcon icon = null;
            if (sourceBillboardPanel != null)
            {
                icon = sourceBillboardPanel.GetSourceIconDic[this.m_sourceId];
            }

            return icon;
        }

        private void AddStartBuildShelterToTopNews()
        {
            int regionId = GetBelongRegionId();
            string sourceName = "LOC_City_" + m_sourceId.ToString();
            List<string> placeholderList = new List<string>();
            placeholderList.Add(sourceName);
            WorldManager.Instance.AddToTopNewsList(regionId, placeholderList, ENewsType.A, 
                ENamePosition.FRONT, ELocType.SHELTER, ENewsArea.BOTH, TimeManager.Instance.GameTime);
        }

        /// <summary>
        /// Empty hook called from SetIsDestroyed; subclasses override it to change awareness when a
        /// city dies.
        /// </summary>
        protected virtual void OnChangeGlobalAwareness()
        {
        }

        /// <summary>
        /// Empty hook called on each OnUpdate; subclasses override it to grow pollution over time.
        /// </summary>
        protected virtual void _AutoGrowPollution()
        {
        }

        public int GetBelongRegionId()
        {
            return sourceTable.BelongRegion;
        }

        /// <summary>
        /// Needs fogPrefab to be set. Compares squared distances from the mesh origin, so a
        /// farthest vertex at (3, 4, 0) leaves 25 in MaxFogVerticeDistance.
        /// </summary>
        public void InitFogMeshVerticeDistance()
        {
            // get fog prefab.
            Mesh fogMesh = fogPrefab.GetComponent<MeshFilter>().mesh;
            if (fogMesh != null)
            {
                Vector3[] mesh_Vertices;
                Vector3 centerPosition;
                mesh_Vertices = fogMesh.vertices;
                centerPosition = Vector3.zero;
                MaxFogVerticeDistance = 0;
                foreach (Vector3 v in mesh_Vertices)
                {
                    float distance = (v - centerPosition).sqrMagnitude;
                    if (MaxFogVerticeDistance < distance)
                    {
                        MaxFogVerticeDistance = distance;
                    }
                }
            }
            else
            {
                Debug.LogErrorFormat("Can't find the fog mesh of source{0}", m_sourceId);
            }
        }

        /// <summary>
        /// When GetFogScale differs from a fog's stored target, stores the new target and a speed
        /// that covers the gap from the displayed value over a set time. Example: displayed 0.2,
        /// new target 0.5, time 3 give speed 0.1. The essential fog uses the region's
        /// CoinPopupTurns while positive, the city alive and Leo not acting on it, and otherwise
        /// the global m_fogScaleSpeed. The hint fog uses hintFogExpansionTime, and highlight and
        /// other keys are skipped.
        /// </summary>
        public void UpdateFogState()
        {
            float fogScale = GetFogScale();
            // Keys are copied to a list first because the loop writes into
            // _lastFogScaleDictionary, which is not allowed while enumerating it.
            List<EFogType> fogKeyList = new List<EFogType>(_lastFogScaleDictionary.Keys);
            for (int i = 0; i < fogKeyList.Count; i += 1)
            {
                if (fogKeyList[i] == EFogType.FOG_HIGHLIGTH)
                    continue;
                else
                {
                    if (fogScale != _lastFogScaleDictionary[fogKeyList[i]])
                    {
                        float time = 0;
                        if (fogKeyList[i] == EFogType.FOG_ESSENTIAL)
                        {
                            if (_belongedRegion.CoinPopupTurns > 0 && !GetIsDestroyed() && !CharacterManager.Instance.Leo.IsLeoTakeEffectOnCity(m_sourceId))
                            {
                                time = _belongedRegion.CoinPopupTurns;
                            }
                            else
                            {
                                time = WorldManager.Instance.m_fogScaleSpeed;
                            }

                        // The HUD pollution rate is set only when the essential fog target
                        // changes, and spans the same time as the fog.
                        _tmpHUDCarbonEmissionSpeed = (PollutionPoints - _currentHUDPollutionPoints) / time;
                        }
                        else if (fogKeyList[i] == EFogType.FOG_HINT)
                        {
                            time = WorldManager.Instance.hintFogExpansionTime;
                        }
                        else
                        {
                            continue;
                        }

                        _tmpFogScaleSpeedDictionary[fogKeyList[i]] = ( fogScale - _tmpFogScaleValueDictionary[fogKeyList[i]]) / time;
                        _lastFogScaleDictionary[fogKeyList[i]] = fogScale;
                    }
                }
            }
        }

        /// <summary>
        /// Jumps fogs immediately instead of easing: for each fog whose target changed, the
        /// displayed scale moves by the change in target and is written to the material at once.
        /// Example: displayed 0.25, old target 0.3, new target 0.5 give displayed 0.45, and the
        /// existing speed still eases the remaining 0.05. Stored speeds are not changed, and any
        /// exception is logged rather than passed on.
        /// </summary>
        public void OnExpandFogManuallyForCombo(float carbonEmission)
        {

            try
            {
                float fogScale = GetFogScale();
                List<EFogType> fogKeyList = new List<EFogType>(_lastFogScaleDictionary.Keys);
                Dictionary<EFogType, float> tmpSpeedDictionary = new Dictionary<EFogType, float>();
                for (int i = 0; i < fogKeyList.Count; i += 1)
                {
                    if (fogKeyList[i] == EFogType.FOG_HIGHLIGTH)
                        continue;
                    else
                    {
                        if (fogScale != _lastFogScaleDictionary[fogKeyList[i]])
                        {
                            tmpSpeedDictionary.Add(fogKeyList[i], (fogScale - _lastFogScaleDictionary[fogKeyList[i]]));
                            _lastFogScaleDictionary[fogKeyList[i]] = fogScale;
                        }
                    }
                }


                foreach (KeyValuePair<EFogType, float> item in tmpSpeedDictionary)
                {
                    EFogType fogKey = item.Key;

                    if (item.Key == EFogType.FOG_HIGHLIGTH)
                        continue;

                    if (!fogTransDictionary.ContainsKey(fogKey))
                    {
                        Debug.LogErrorFormat("fogTransDictionary didn't contain {0} in {1}", fogKey.ToString(), m_sourceId);
                    }
                    Transform trans = fogTransDictionary[fogKey];
                    MeshRenderer meshRenderer = trans.GetComponent<MeshRenderer>();
                    if (meshRenderer != null)
                    {
                        Material currentMaterial = meshRenderer.material;
                        if (currentMaterial != null)
                        {
                            if(!_tmpFogScaleValueDictionary.ContainsKey(fogKey))
                            {
                                Debug.LogErrorFormat("_tmpFogScaleValueDictionary didn't contain {0} in city {1}", fogKey.ToString(), this.m_sourceId);
                            }
                            if (!tmpSpeedDictionary.ContainsKey(fogKey))
                            {
                                Debug.LogErrorFormat("tmpSpeedDictionary didn't contain {0} in city {1}", fogKey.ToString(), this.m_sourceId);
                            }
                            float tmpValue = _tmpFogScaleValueDictionary[fogKey] + tmpSpeedDictionary[fogKey];
                            _tmpFogScaleValueDictionary[fogKey] = tmpValue;
                            currentMaterial.SetFloat("scale", tmpValue);
                            if (fogKey == EFogType.FOG_ESSENTIAL)
                            {
                                _OnUpdateFogFlashScale(tmpValue);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("" + e.ToString());
            }
        }
        /// <summary>
        /// The CO2 effect gets the pollution value truncated to an int, only once the region has
        /// learned the pollution ability; fog targets update regardless.
        /// </summary>
        protected virtual void _UpdatePollutionVisualEffects()
        {
            if (_belongedRegion.IsPollutionAbilityLearned)
            {
                _co2EffectBehaviour.OnUpdatePerPeriod((int)PollutionPoints);                
            }

            UpdateFogState();
        }

        /// <summary>
        /// Plays the CO2 bubble explosion when an icon arrives at the harbor of this city's region
        /// and the effect exists.
        /// </summary>
        protected void _OnIconArrivedHarbor(object sender, IconArivedHarborEventArgs args)
        {
            //动态图标2D蘑菇云Vfx
            if (args.regionId == this.GetBelongRegionId() && _co2EffectBehaviour != null && _co2EffectBehaviour.CO2VFX != null)
            {
                _co2EffectBehaviour.CO2VFX.PlayBubbleExplosionVFX(true);
            }
        }

        /// <summary>
        /// Clamps negative health to 0 before destroying, so saved and displayed health never go
        /// below zero.
        /// </summary>
        protected void _CheckIsDestroyed()
        {
            if (this.m_cityHealthPoint <= 0)
            {
                this.m_cityHealthPoint = 0;
                SetIsDestroyed(true);
            }
        }

        /// <summary>
        /// Builds, once, a world-space canvas at the city's origin for damage numbers. Its local
        /// scale is the inverse of the parent's lossy scale, so a city scaled (2, 2, 2) gets (0.5,
        /// 0.5, 0.5) and the numbers keep the same world size on every city.
        /// </summary>
        protected void CreateDisasterDamageInfoRoot()
        {
            if (_tfDamageInfoRoot != null)
                return;

            _tfDamageInfoRoot = new GameObject().transform;
            Canvas can = _tfDamageInfoRoot.gameObject.AddComponent<Canvas>();
            can.sortingOrder = 3;
            can.renderMode = RenderMode.WorldSpace;
            can.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 1);
            _tfDamageInfoRoot = can.transform;
            _tfDamageInfoRoot.transform.SetParent(transform, false);
            _tfDamageInfoRoot.transform.localPosition = new Vector3(0, 0, 0);

            Vector3 tmpScale = _tfDamageInfoRoot.transform.parent.lossyScale;
            tmpScale.x = 1.0f / tmpScale.x;
            tmpScale.y = 1.0f / tmpScale.y;
            tmpScale.z = 1.0f / tmpScale.z;
            _tfDamageInfoRoot.transform.localScale = tmpScale;
        }

        /// <summary>
        /// Pools damage numbers: reuses the first inactive child under the root, or creates a new
        /// one with fixed rise and fade settings and names it by its index. Needs
        /// CreateDisasterDamageInfoRoot to have run.
        /// </summary>
        protected DisasterDamageInfo _CreateDisasterDamageInfo()
        {
            DisasterDamageInfo damageInfo = null;

            // Find the invisible one.
            for (int i = 0; i < _tfDamageInfoRoot.childCount; i += 1)
            {
                Transform child = _tfDamageInfoRoot.GetChild(i);
                if (child.gameObject.activeSelf == false)
                {
                    damageInfo = child.GetComponent<DisasterDamageInfo>();
                    damageInfo.gameObject.SetActive(true);
                    damageInfo.Reset();
                    break;
                }
            }

            // Create a new one
            if (damageInfo == null)
            {
                Transform tfNew = new GameObject().transform;
                tfNew.name = string.Format("DamageInfo-{0}", _tfDamageInfoRoot.childCount);
                tfNew.SetParent(_tfDamageInfoRoot, false);
                tfNew.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                damageInfo = tfNew.gameObject.AddComponent<DisasterDamageInfo>();
                damageInfo.beginY = 0;
                damageInfo.endY = 16;
                damageInfo.raiseSpeed = 3;
                damageInfo.stayTime = 1;
                damageInfo.beginAlpha = 1;
                damageInfo.endAlpha = 0.2f;
                damageInfo.fadeSpeed = 2;
                damageInfo.Reset();
            }

            return damageInfo;
        }

        /// <summary>
        /// Hides every pooled damage number so all of them can be reused; needs the root to exist.
        /// </summary>
        public void ResetDisasterDamageInfos()
        {
            for (int i = 0; i < _tfDamageInfoRoot.childCount; i += 1)
            {
                Transform child = _tfDamageInfoRoot.GetChild(i);
                child.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Shows a jittered casualty number, never below 1. Below 500 an integer offset from -20 to
        /// 19 is added (Random.Range with ints excludes the maximum), so 100 shows between 80 and
        /// 119 and 5 may show as 1. From 500 up the value is scaled by up to ±3%, so 1000 shows
        /// between 970 and 1030.
        /// </summary>
        public void DisplayDisasterDamageInfo(long killed)
        {
            CreateDisasterDamageInfoRoot();
            long showValue = 0;

            if (killed < 500)
            {
                showValue = killed + UnityEngine.Random.Range(-20, 20);
                showValue = showValue < 1 ? 1 : showValue;
            }
            else
            {
                showValue = (long)(killed * (1 + UnityEngine.Random.Range(-0.03f, 0.03f)));
                showValue = showValue < 1 ? 1 : showValue;
            }

            DisasterDamageInfo damageInfo = _CreateDisasterDamageInfo();// add new text object in children list
            damageInfo.PlayDamage(showValue);
        }

        /// <summary>
        /// In a city whose shelter is built, shelter-affected disaster types lose the global and
        /// regional shelter percentages. For example, 1000 damage with 0.3 and 0.1 leaves 600.
        /// </summary>
        public long GetRealDamage(long damage, EDisasterType type)
        {
            long realDamage = damage;

            //if sheltered city
            if (IsShelterBuilt && DisasterManager.Instance.IsShelteredDisasterType(type))
            {
                float shelterModifyPercentage = _belongedRegion.GetShelterModify();
                realDamage = (long)((double)damage * (double)(1.0f - WorldManager.Instance.GlobalTable.ShelterReducePercentage - shelterModifyPercentage));
            }

            //最后血量不会扣到负数血量current health should less then realDamage
            if (m_cityHealthPoint - realDamage < 0)
            {
                // Example: health 300 and a computed damage of 600 return 300, so health ends at
                // exactly 0.
                realDamage = m_cityHealthPoint;
            }
            return realDamage;
        }

        /// <summary>
        /// Applies the capped damage and returns it. Positive damage raises awareness three ways:
        /// the own region by Awareness × damage and by the table's IncreaseAwareness, and every
        /// region by IncreaseAwarenessGlobal. It expects a DisasterTableStatic row for this type
        /// and the current game phase; with none, indexing [0] throws. The damage event, damage
        /// time and icon dimming happen even for zero damage.
        /// </summary>
        public long ApplyDisasterDamage(long damage, EDisasterType type,int sequenceId = -1)
        {
            long finalDamage = GetRealDamage(damage, type);

            // GetRealDamage already caps damage at current health, so this clamp normally only
            // matters if the shelter result went negative.
            m_cityHealthPoint = m_cityHealthPoint - finalDamage < 0 ? 0 : m_cityHealthPoint - finalDamage;
            
            if (finalDamage > 0)
            {
                BelongedRegion.UpdateDisasterAwarenessPoints(sourceTable.Awareness * finalDamage);
                List<DisasterTableStatic> disasterTableList = StaticDataManager.Instance.Filter<DisasterTableStatic>(
                    (DisasterTableStatic table) =>
                    { return table.DisasterId == (int)type && table.DisasterStage == (int)WorldManager.Instance.CurrentGamePhase; });
                DisasterTableStatic tmpDisasterTable = disasterTableList[0];
                BelongedRegion.UpdateDisasterAwarenessPoints(tmpDisasterTable.IncreaseAwareness);
                foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
                {
                    region.UpdateDisasterAwarenessPoints(tmpDisasterTable.IncreaseAwarenessGlobal);
                }
            }

            //灾难造成伤害后的事件
            EventManager.Instance.DispatchEvent(new DisasterDamageEventArgs(type, this.m_sourceId, (int)this.m_cityHealthPoint, this._belongedRegion.regionId));

            if (type == EDisasterType.RIOT)
            {
                HumanConflictInfluenced = true;
            }

            _LastDamageTime = TimeManager.Instance.gameTime;

            if (_relativeIconShow)
            {
                HideRelativeIcons();
            }
            // The city joins a sequence's damaged list only when it lost people and the sequence
            // id is known; the default -1 skips it unless -1 is a key.
            if(finalDamage > 0 && DisasterSequenceManager.Instance.sequenceGeneralDataDic.ContainsKey(sequenceId))
            {
                DisasterSequenceManager.Instance.sequenceGeneralDataDic[sequenceId].InsertSequenceDamangedCities(this.m_sourceId);
            }
            
            if(CityHealthPoint <= 0 || type == EDisasterType.TSUNAMI)//I think tsunami is special , not only will kill but also will destroy the city
            {
                // A riot that brings health to zero is recorded as WAR.
                if (type == EDisasterType.RIOT)
                {
                    type = EDisasterType.WAR;
                }

                FinalDisasterType = type;
            }

            return finalDamage;
        }

        /// <summary>
        /// Dims the icon to DisasterAffectCityAlpha; OnUpdate calls ShowRelativeIcons once more
        /// than 2 game-time units pass without damage.
        /// </summary>
        public void HideRelativeIcons()
        {
            Panel_SourceBillboard sourceBillboardPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            if (sourceBillboardPanel == null)
            {
                return;
            }
            SourceIcon icon = sourceBillboardPanel.GetSourceIcon(this.m_sourceId);
            icon.gameObject.GetComponent<CanvasGroup>().alpha = WorldManager.Instance.DisasterAffectCityAlpha;
            _relativeIconShow = false;
        }

        public void ShowRelativeIcons()
        {
            // Unlike HideRelativeIcons this does not check for a missing panel, so the billboard
            // panel must exist.
            Panel_SourceBillboard sourceBillboardPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            SourceIcon icon = sourceBillboardPanel.GetSourceIcon(this.m_sourceId);
            icon.gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;
            _relativeIconShow = true;
        }

        /// <summary>
        /// Deactivates all fog objects; _refreshFogStats reactivates them unless the city is
        /// destroyed.
        /// </summary>
        public void HideAllCityFogs()
        {
            foreach(KeyValuePair<EFogType, Transform> item in fogTransDictionary)
            {
                item.Value.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Destroyed cities only hide their fogs. Otherwise every fog is activated. With isReset,
        /// target and displayed scale are both set to the current GetFogScale, so nothing animates.
        /// Without it, the saved displayed scale is re-applied, so every fog key must already be in
        /// _tmpFogScaleValueDictionary. The essential fog's alpha and gray flag follow isFogGray.
        /// Highlight and hint stay visible only when their displayed scale is non-zero and differs
        /// from its target.
        /// </summary>
        protected virtual void _refreshFogStats(bool isReset, bool isFogGray, bool isDestroyed)
        {
            if (isDestroyed)
            {
                HideAllCityFogs();
                return;
            }

            foreach (KeyValuePair<EFogType, Transform> item in fogTransDictionary)
            {                
                item.Value.gameObject.SetActive(true);
                float currentScale = GetFogScale();
                if (isReset) { _lastFogScaleDictionary[item.Key] = currentScale; }

                Transform trans = item.Value;
                MeshRenderer meshRenderer = trans.GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    Material currentMaterial = meshRenderer.material;
                    if (currentMaterial != null)
                    {
                        if (item.Key == EFogType.FOG_ESSENTIAL)
                        {
                            if (isFogGray)
                            {
                                currentMaterial.SetFloat("outAlpha", 0.8f);
                                currentMaterial.SetInt("isFogGray", 1);
                            }
                            else
                            {
                                currentMaterial.SetFloat("outAlpha", 0.55f);
                                currentMaterial.SetInt("isFogGray", 0);
                            }

                        }
                        if (isReset)
                        {
                            currentMaterial.SetFloat("scale", currentScale);
                            _tmpFogScaleValueDictionary[item.Key] = currentScale;
                        }
                        else
                        {
                            currentMaterial.SetFloat("scale", _tmpFogScaleValueDictionary[item.Key]);
                        }
                    }
                }

                if (item.Key == EFogType.FOG_HIGHLIGTH || item.Key == EFogType.FOG_HINT)
                {
                    // After a reset displayed equals target, so both helper fogs always end up
                    // hidden.
                    if (_tmpFogScaleValueDictionary[item.Key] == 0 || _tmpFogScaleValueDictionary[item.Key] == _lastFogScaleDictionary[item.Key])
                    {
                        item.Value.gameObject.SetActive(false);
                    }
                    else
                    {
                        item.Value.gameObject.SetActive(true);
                    }
                }
            }
        }

        #region ISerializableData
        /// <summary>
        /// Save keys are these values' integer text, so reordering or inserting members changes the
        /// keys of existing saves; new items belong at the end.
        /// </summary>
        private enum SaveLoadItem
        {
            SOURCEAWARENESSPOINTS = 0,
            ISDESTROYED,
            RIOTGENERATED,
            DISASTERPOINTSTAGE,
            DISASTERPOINTSTAGETIME,
            POLLUTIONPOINTS,
            LEODECREASEPOLLUTINNUMBER,
            CITYHEALTHPOINT,
            DAMAGEDTIMELEFT,
            HUMANCONFLICTINFLUENCED,
            HUMANCONFLICTLIST,
            CO2EFFECTBEHAVIOUR,
            LASTROUNDPOLLUTIONPOINTS,
            AUTOGROWPOLLUTIONSUM,
            SHELTERCOUNTDOWN,
            ISSHELTERBUILT,
            FINALDISASTERTYPE,
            LASTFOGSCALELIST,
            TEMPFOGSCALEVALUELIST,
            TEMPFOGSCALESPEEDLIST,
            CITYEVENTTYPELIST,
            DESTROYCOUNTDOWN,
        }

        /// <summary>
        /// Turns an item into its integer as text, for example ISDESTROYED into "1".
        /// </summary>
        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        /// <summary>
        /// Builds a flat key-to-value map for saving. Fog dictionaries become lists of {"K": fog
        /// type int, "V": value} maps, with every V forced to 0 for a destroyed city.
        /// disasterPointStage is stored by enum name and finalDisasterType as a short. The
        /// CityDisasterList entry is the live list object itself.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> savedProfile = new Dictionary<string, object>();

            savedProfile[T(SaveLoadItem.SOURCEAWARENESSPOINTS)] = m_sourceAwarenessPoints;
            savedProfile[T(SaveLoadItem.ISDESTROYED)] = _isDestroyed;
            savedProfile[T(SaveLoadItem.RIOTGENERATED)] = RiotGenerated;
            savedProfile[T(SaveLoadItem.DISASTERPOINTSTAGE)] = disasterPointStage.ToString();
            savedProfile[T(SaveLoadItem.DISASTERPOINTSTAGETIME)] = disasterPointStageTime;
            savedProfile[T(SaveLoadItem.POLLUTIONPOINTS)] = m_pollutionPoints;
            savedProfile[T(SaveLoadItem.LEODECREASEPOLLUTINNUMBER)] = LeoDecreasePollutionNumber;
            savedProfile[T(SaveLoadItem.CITYHEALTHPOINT)] = m_cityHealthPoint;
            savedProfile[T(SaveLoadItem.DAMAGEDTIMELEFT)] = DamagedTimeLeft;
            savedProfile[T(SaveLoadItem.HUMANCONFLICTINFLUENCED)] = HumanConflictInfluenced;
            savedProfile[T(SaveLoadItem.HUMANCONFLICTLIST)] = CityDisasterList;
            savedProfile[T(SaveLoadItem.CO2EFFECTBEHAVIOUR)] = this._co2EffectBehaviour.Serialize(context);
            savedProfile[T(SaveLoadItem.LASTROUNDPOLLUTIONPOINTS)] = _currentHUDPollutionPoints;
            savedProfile[T(SaveLoadItem.AUTOGROWPOLLUTIONSUM)] = _autoGrowPollutionSum;
            savedProfile[T(SaveLoadItem.DESTROYCOUNTDOWN)] = _destroyCountDown;
            savedProfile[T(SaveLoadItem.SHELTERCOUNTDOWN)] = shelterCountDown;
            savedProfile[T(SaveLoadItem.ISSHELTERBUILT)] = IsShelterBuilt;
            savedProfile[T(SaveLoadItem.FINALDISASTERTYPE)] = (short)finalDisasterType;

            List<object> lastFogScaleList = new List<object>();
            foreach (KeyValuePair<EFogType, float> item in _lastFogScaleDictionary)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic["K"] = (int)item.Key;
                if (_isDestroyed)                
                    dic["V"] = 0.0f;                
                else                
                    dic["V"] = item.Value;
                lastFogScaleList.Add(dic);
            }
            savedProfile[T(SaveLoadItem.LASTFOGSCALELIST)] = lastFogScaleList;

            List<object> tmpFogScaleValueList = new List<object>();
            foreach (KeyValuePair<EFogType, float> item in _tmpFogScaleValueDictionary)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic["K"] = (int)item.Key;
                if (_isDestroyed)
                    dic["V"] = 0.0f;
                else
                    dic["V"] = item.Value;
                tmpFogScaleValueList.Add(dic);
            }
            savedProfile[T(SaveLoadItem.TEMPFOGSCALEVALUELIST)] = tmpFogScaleValueList;

            List<object> tmpFogScaleSpeedList = new List<object>();
            foreach (KeyValuePair<EFogType, float> item in _tmpFogScaleSpeedDictionary)
            {
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic["K"] = (int)item.Key;
                if (_isDestroyed)
                    dic["V"] = 0.0f;
                else
                    dic["V"] = item.Value;
                tmpFogScaleSpeedList.Add(dic);
            }
            savedProfile[T(SaveLoadItem.TEMPFOGSCALESPEEDLIST)] = tmpFogScaleSpeedList;

            List<object> cityEventTypeList = new List<object>();
            for (int i = 0; i < this.cityEventTypeList.Count; i += 1)
                cityEventTypeList.Add((int)this.cityEventTypeList[i]);
            savedProfile[T(SaveLoadItem.CITYEVENTTYPELIST)] = cityEventTypeList;
            return savedProfile;
        }

        /// <summary>
        /// Restores fields from the saved map, then the fog dictionaries (adding missing keys),
        /// then reapplies the fog materials without resetting, gray when the region lacks the
        /// pollution ability and hidden when destroyed. After that it restores the disaster list,
        /// the pollution behaviour, the CO2 effect and the HUD value. Initialize must have run
        /// first, since _belongedRegion, _co2EffectBehaviour and the fog dictionaries are used.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            m_sourceAwarenessPoints = Convert.ToSingle(data[T(SaveLoadItem.SOURCEAWARENESSPOINTS)]);
            _isDestroyed = Convert.ToBoolean(data[T(SaveLoadItem.ISDESTROYED)]);
            RiotGenerated = Convert.ToBoolean(data[T(SaveLoadItem.RIOTGENERATED)]);
            // Enum.Parse throws ArgumentException if the saved name matches no
            // ESourceDisasterPointStage member.
            disasterPointStage = (ESourceDisasterPointStage)(int)Enum.Parse(typeof(ESourceDisasterPointStage), Convert.ToString(data[T(SaveLoadItem.DISASTERPOINTSTAGE)]));
            disasterPointStageTime = Convert.ToInt32(data[T(SaveLoadItem.DISASTERPOINTSTAGETIME)]);
            m_pollutionPoints = Convert.ToSingle(data[T(SaveLoadItem.POLLUTIONPOINTS)]);
            LeoDecreasePollutionNumber = Convert.ToSingle(data[T(SaveLoadItem.LEODECREASEPOLLUTINNUMBER)]);
            m_cityHealthPoint = Convert.ToInt64(data[T(SaveLoadItem.CITYHEALTHPOINT)]);
            DamagedTimeLeft = Convert.ToInt32(data[T(SaveLoadItem.DAMAGEDTIMELEFT)]);
            HumanConflictInfluenced = Convert.ToBoolean(data[T(SaveLoadItem.HUMANCONFLICTINFLUENCED)]);
            _autoGrowPollutionSum = Convert.ToSingle(data[T(SaveLoadItem.AUTOGROWPOLLUTIONSUM)]);
            _destroyCountDown = Convert.ToSingle(data[T(SaveLoadItem.DESTROYCOUNTDOWN)]);
            shelterCountDown = Convert.ToInt32(data[T(SaveLoadItem.SHELTERCOUNTDOWN)]);
            IsShelterBuilt = Convert.ToBoolean(data[T(SaveLoadItem.ISSHELTERBUILT)]);
            // Read back as Int16, matching the short written by Serialize.
            finalDisasterType = (EDisasterType)Convert.ToInt16(data[T(SaveLoadItem.FINALDISASTERTYPE)]);

            List<object> lastFogScaleList = data[T(SaveLoadItem.LASTFOGSCALELIST)] as List<object>;
            for (int i = 0; lastFogScaleList != null && i < lastFogScaleList.Count; i++)
            {
                Dictionary<string, object> dic = lastFogScaleList[i] as Dictionary<string, object>;
                EFogType key = (EFogType)Convert.ToInt32(dic["K"]);
                float value = Convert.ToSingle(dic["V"]);
                if (!_lastFogScaleDictionary.ContainsKey(key))
                {
                    _lastFogScaleDictionary.Add(key, value);
                }
                _lastFogScaleDictionary[key] = value;
            }

            List<object> tmpFogScaleValueList = data[T(SaveLoadItem.TEMPFOGSCALEVALUELIST)] as List<object>;
            for (int i = 0; tmpFogScaleValueList != null && i < tmpFogScaleValueList.Count; i++)
            {
                Dictionary<string, object> dic = tmpFogScaleValueList[i] as Dictionary<string, object>;
                EFogType key = (EFogType)Convert.ToInt32(dic["K"]);
                float value = Convert.ToSingle(dic["V"]);
                if (!_tmpFogScaleValueDictionary.ContainsKey(key))
                {
                    _tmpFogScaleValueDictionary.Add(key, value);
                }
                _tmpFogScaleValueDictionary[key] = value;
            }

            List<object> tmpFogScaleSpeedList = data[T(SaveLoadItem.TEMPFOGSCALESPEEDLIST)] as List<object>;
            for (int i = 0; tmpFogScaleSpeedList != null && i < tmpFogScaleSpeedList.Count; i++)
            {
                Dictionary<string, object> dic = tmpFogScaleSpeedList[i] as Dictionary<string, object>;
                EFogType key = (EFogType)Convert.ToInt32(dic["K"]);
                float value = Convert.ToSingle(dic["V"]);
                if (!_tmpFogScaleSpeedDictionary.ContainsKey(key))
                {
                    _tmpFogScaleSpeedDictionary.Add(key, value);
                }
                _tmpFogScaleSpeedDictionary[key] = value;
            }
            // Runs after all three fog dictionaries are filled, because the non-reset path reads
            // each displayed value from them.
            _refreshFogStats(false, !_belongedRegion.IsPollutionAbilityLearned, _isDestroyed);

            List<object> humanConflictList = data[T(SaveLoadItem.HUMANCONFLICTLIST)] as List<object>;
            CityDisasterList.Clear();
            for (int i = 0; humanConflictList != null && i < humanConflictList.Count; i += 1)
            {
                CityDisasterList.Add(Convert.ToInt32(humanConflictList[i]));
            }
            
            if (pollutionBehaviour != null)         
                pollutionBehaviour.SetPollutionFromDeserialze();

            Dictionary<string, object> data_CO2 = data[T(SaveLoadItem.CO2EFFECTBEHAVIOUR)] as Dictionary<string, object>;
            CWDictionary<string, object> data_CO2_CWdic = new CWDictionary<string, object>(data_CO2);
            this._co2EffectBehaviour.Deserialize(context, data_CO2_CWdic);
            _currentHUDPollutionPoints = Convert.ToSingle(data[T(SaveLoadItem.LASTROUNDPOLLUTIONPOINTS)]);

            List<object> cityEventTypeList = data[T(SaveLoadItem.CITYEVENTTYPELIST)] as List<object>;
            for (int i = 0; cityEventTypeList != null && i < cityEventTypeList.Count; ++i)
                this.cityEventTypeList.Add((CityEventType)Convert.ToInt16(cityEventTypeList[i]));
        }
        #endregion
    }
}
