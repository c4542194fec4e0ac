/*
 * Runs one disaster placed on the globe, from spawn to removal. OnConstruct records the base model
 * and collider sizes, finds the block beneath by raycasting toward the earth centre, and prepares
 * the controller and fade components. OnStart then plays the sound, applies the start scale,
 * begins the shrink, raises awareness and pollution, highlights the block and triggers sequences.
 * Each OnUpdate rescans the block's city, applies damage, may grant tokens once, and counts the
 * lifetime down until the disaster fades and the manager destroys it. OnStop unregisters
 * everything and returns the object to the pool, and Serialize/Deserialize carry the scale and
 * zoom state across saves.
 */
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.UI;
using Assets.Script.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Skill
{

    /// <summary>
    /// Unity component that also implements ISerializableData, so its runtime state is written as a
    /// string-keyed dictionary and read back onto a pooled instance.
    /// </summary>
    public class DisasterBase : MonoBehaviour, ISerializableData
    {
        [SerializeField]
        protected Transform _additionalEffect; // eg: lightning
        [SerializeField]
        protected GameObject _model;
        [SerializeField]
        protected SphereCollider _collider;
        /// <summary>
        /// Compared against _lifeTime in OnUpdate, so it counts update calls, not seconds; with the
        /// default 1 the fade starts on the call that brings _lifeTime down to 1.
        /// </summary>
        [SerializeField]
        protected int _fadeGameTime = 1;    // start fade effect when life time reached fadeTime
        [SerializeField]
        protected float _smallDamagePercetage = 100f; // damage on not matched cities
        /// <summary>
        /// Base radius in the disaster's local units; affectRadius multiplies it by _scale, so 5.3
        /// at scale 0.5 gives 2.65.
        /// </summary>
        [SerializeField]
        protected float _initAffectRadius = 5.3f;
        /// <summary>
        /// Target of the shrink started in OnStart and again after an enhance grow; BeginZoomOut
        /// spreads the change from the current scale down to this value over the remaining
        /// lifetime.
        /// </summary>
        [SerializeField]
        protected float _endScale = 0.1f;
        /// <summary>
        /// Multiplier on the current scale when OnEnhance starts a grow, so 1.5 at scale 0.6 grows
        /// to 0.9.
        /// </summary>
        [SerializeField]
        protected float _enhancedScale = 1.5f;
        /// <summary>
        /// Scale units added per unit of TimeManager.deltaTime while growing in OnZoomIn.
        /// </summary>
        [SerializeField]
        protected float _growSpeed = 2f;
        [Space(20)]
        [SerializeField]
        protected float _initVelocity = 1f;
        [SerializeField]
        protected float _enhancedVelocity = 1f;
        public float spreadReduce = 1f;
        public int SpreadDelay = 5;
        public int flyVFXInterval = 5;
        public float flyVFXDelay = 3f;
        public int flyVFXAmount = 3;

        public int UniqueId;
        public int SequenceId;
        /// <summary>
        /// Set by _InitAffectBlock from the raycast hit; if neither raycast hits anything, the
        /// method leaves this value unchanged.
        /// </summary>
        public Block affectBlock;
        public int spreadRange;

        [HideInInspector]
        public Panel_PopupDescription descriptionPanel;
        [HideInInspector]
        public List<int> DestroyedCities = new List<int>();

        protected EDisasterType _type;
        protected float _beginScale = 0.3f;  // default scale when disaster began
        protected int _createStage = 1;


        protected float _initialLifeTime;
        /// <summary>
        /// Remaining life in update calls; OnUpdate takes off one per call and OnEnhance adds the
        /// table's LifeTimeIncrease.
        /// </summary>
        protected float _lifeTime;  // default life time
        protected float _killRate;  // kill %
        protected bool _enhanced;
        protected bool _interactable;
        protected bool _isDragging;
        protected bool _isZoomOut;
        protected bool _isZoomIn;

        protected float _size = 1f;

        protected float _scale = 1f;
        /// <summary>
        /// Collider radius read in OnConstruct at scale 1; colliderRadius multiplies it by _scale,
        /// so the collider must be measured before any SetScale call.
        /// </summary>
        protected float _initColliderSize = 7f;
        protected float _initModelSize = 1f;
        private bool _isInitSizeRead;

        protected float _velocity = 1f;

        /// <summary>
        /// The zoom fields hold the grow and shrink in progress; they are saved and restored so a
        /// loaded disaster keeps resizing toward the same targets.
        /// </summary>
        protected float _zoomOutScale = 1f;
        protected float _zoomOutSpeed = 1f;
        protected float _zoomInScale;
        protected float _scaleIncreaseOnSpread = 1f;  
        protected float _damageIncreaseOnSpread = 1f; 

        /// <summary>
        /// Rebuilt from scratch by ScanAffected on every update; CalculateDamage iterates it and
        /// treats an empty map as nothing to damage.
        /// </summary>
        protected Dictionary<int, List<SourceNode>> _affectedSourceMap = new Dictionary<int, List<SourceNode>>(); // key: region id, value: source nodes
        protected Dictionary<int, float> _killedCount = new Dictionary<int, float>(); // <regionId, count>

        protected int _influencedSourceId;  // source id infected by disaster skill

        protected List<Int32> _affectedBlockIds = new List<Int32>();    // defince all affected block

        protected VFXFade fadeComponent;
        /// <summary>
        /// Counts CheckTemperatureVFX calls toward the single token grant; OnConstruct resets it
        /// together with _isCarbonContributed so a reused object can grant again.
        /// </summary>
        protected float _flyVFXIntervalCount = 0;
        protected bool _isCarbonContributed;

		public EDisasterType TriggerInBlockDisasterType { get; set; }

        private DisasterController _disasterController;
        private GameObject _highlightVFXBgObj = null;
        private HighlightFadeOnBlock _highlightFadeComponent;

        public GameObject Model
        {
            get { return _model; }
        }

        public float ScaleIncreaseOnSpread
        {
            get { return _scaleIncreaseOnSpread; }
            set { _scaleIncreaseOnSpread = value; }
        }

        public float DamageIncreaseOnSpread
        {
            get { return _damageIncreaseOnSpread; }
            set { _damageIncreaseOnSpread = value; }
        }

        public float InitialLifeTime
        {
            get { return _initialLifeTime; }
            set { _initialLifeTime = _lifeTime;}
        }
                
        public int InfluencedSourceId
        {
            get { return _influencedSourceId; }
            set { _influencedSourceId = value; }
        }

        public  bool IsDragging
        {
            get { return _isDragging; }
            set{ _isDragging = value;}
        }

        public float lifeTime
        {
            get { return _lifeTime; }
            set { _lifeTime = value; }
        }

        public float killRate
        {
            get { return _killRate; }
            set { _killRate = value; }
        }

        public EDisasterType type
        {
            get { return _type; }
        }

        public int createStage
        {
            get { return _createStage;}
            set { _createStage = value; }
        }

        /// <summary>
        /// Picks the region with the largest count using a strict greater-than, so ties keep the
        /// first one met. For example, {3: 2.5, 7: 4} gives 7, and an empty map or one with no
        /// count above 0 gives -1.
        /// </summary>
        public int MostAffectedRegion
        {
            get
            {
                int RegionId = -1;
                float killCount = 0f;
                foreach (KeyValuePair<int, float> pair in _killedCount)
                {
                    if (pair.Value > killCount)
                    {
                        RegionId = pair.Key;
                        killCount = pair.Value;
                    }
                }
                return RegionId;
            }
        }

        public bool enhanced
        {
            get { return _enhanced;}
            set { _enhanced = value; }
        }

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }


        public virtual float size
        {
            get
            {
                return _size;
            }
            set
            {
                SetScale(value);
            }
        }

        /// <summary>
        /// Effective reach used by IsNodeAffected; because it reads _scale, it follows every
        /// SetScale call.
        /// </summary>
        public float affectRadius
        {
            get
            {
                return _initAffectRadius * _scale;
            }
        }

        public float modelSize
        {
            get
            {
                return _initModelSize * _scale;
            }
        }

        public float colliderRadius
        {
            get
            {
                return _initColliderSize * _scale;
            }
        }

        public float scale
        {
            get { return _scale; }
            private set 
            {
                _scale = value;
            }
        }

        public virtual float velocity
        {
            get { return _velocity; }
        }

        /// <summary>
        /// The base version looks only at affectBlock: if a city stands on it, the map gets one
        /// entry keyed by the block's regionId holding that city's source node. Otherwise the map
        /// stays empty and no damage is dealt. Clearing first keeps a city from being hit again
        /// after the block no longer holds it.
        /// </summary>
        protected virtual void ScanAffected(float radius)
        {
            _affectedSourceMap.Clear();
            if (affectBlock != null && affectBlock.IsThereCityOnBlock())
            {
                SourceNode source = WorldManager.Instance.GetSourceNode(affectBlock.GetCityIdOnBlock());
                _affectedSourceMap.Add(affectBlock.regionId, new List<SourceNode>() { source });
            }
        }

        /// <summary>
        /// One lifetime step. Damage and the token check run before the decrement, so a disaster
        /// created with lifetime 3 and fade time 1 damages on three calls. The calls bring it to 2,
        /// then to 1 (the fade starts), then to 0 (the manager destroys it).
        /// </summary>
        public virtual void OnUpdate()
        {
            ScanAffected(affectRadius);
            CalculateDamage();

            CheckTemperatureVFX();

            _lifeTime--;
            if (_lifeTime <= _fadeGameTime)
            {
                // Fetched again on each call at or below the fade time, so StartFadeOut is
                // requested on every such call until destruction.
                fadeComponent = this.GetComponent<VFXFade>();
                if (fadeComponent != null)
                {
                    fadeComponent.StartFadeOut();
                }

                if (_lifeTime <= 0)
                {
                    DisasterManager.Instance.DestroyDisaster(this);
                }
            }
        }

        public virtual void SwitchAdditionalEffect(bool isTurnOn)
        {
            if(_additionalEffect != null)
            {
                _additionalEffect.gameObject.SetActive(isTurnOn);
            }
        }

        // handle spread apply affect
        protected virtual void CalculateDamage()
        {
            if(_affectedSourceMap.Count == 0)
            {
                return;
            }
            
            long totalDamage = 0;

            foreach(KeyValuePair<int, List<SourceNode>> per in _affectedSourceMap)
            {
                Region region = WorldManager.Instance[per.Key];
                if(region == null)
                {
                    continue;
                }

                // Uses region.regionId rather than per.Key, so the lookup relies on the region
                // returned by the indexer carrying the same id as its key.
                List<SourceNode> sourceList = _affectedSourceMap[region.regionId];
                if(sourceList.Count > 0)
                {
                    for (int i=0; i<sourceList.Count; i++)
                    {
                        SourceNode source = sourceList[i];

                        float damageDecrease = DisasterManager.Instance.GetDisasterDamage(type, affectBlock);
                        
                        int damageApply = Mathf.RoundToInt(damageDecrease * DamageIncreaseOnSpread);

                        // The return value is the damage actually applied; it drives the floating
                        // damage VFX below, and a result of 0 shows none.
                        long apply = source.ApplyDisasterDamage(damageApply, type, SequenceId);

                        totalDamage += apply;

                        // A tsunami records every city it touches as destroyed, whatever its
                        // health; other types record a city only once its CityHealthPoint reaches
                        // 0. The Contains checks keep the list free of duplicates.
                        if(type == EDisasterType.TSUNAMI && !DestroyedCities.Contains(source.m_sourceId))
                        {
                            DestroyedCities.Add(source.m_sourceId);
                        }

                        if (source.CityHealthPoint <= 0 && !DestroyedCities.Contains(source.m_sourceId))
                        {
                            DestroyedCities.Add(source.m_sourceId);
                        }

                        if (apply > 0)
                        {
                            DisasterManager.Instance.disasterDamageVFXManager.PlayDisasterDamageVFXOnSourceIcon(this, apply, source.m_sourceId);
                        }

                    }
                }
            }
        }

		/// <summary>
		/// Grants this disaster type's IncreaseToken at most once per construction, and only when
		/// token retrieval is enabled and the table value is positive. Each call increments the
		/// counter, and the grant needs the counter to reach flyVFXDelay and also exceed
		/// flyVFXInterval. With delay 3 and interval 5, the grant lands on the sixth call.
		/// </summary>
		protected virtual void CheckTemperatureVFX ()
		{
            if (!DisasterManager.Instance.IsTokenRetrieveEnable(type))
            {
                return;
            }
            List<DisasterTableStatic> disasterTables = Plugin.Utilities.Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>((DisasterTableStatic obj) =>
            {
                return obj.DisasterId == (int)type;
            });

            if(disasterTables != null && disasterTables.Count > 0 && disasterTables[0].IncreaseToken <= 0)
            {
                return;
            }

            _flyVFXIntervalCount++;
            if (!_isCarbonContributed && _flyVFXIntervalCount >=  flyVFXDelay)
            {
                if (_flyVFXIntervalCount > flyVFXInterval)
                {
                    DisasterManager.Instance.disasterPointManager.Increase(disasterTables[0].IncreaseToken);
                    // Zeroing the delay and setting _isCarbonContributed together makes later
                    // calls skip the block, so the token increase happens only once.
                    flyVFXDelay = 0;
                    _flyVFXIntervalCount = 0;
                    _isCarbonContributed = true;
                }
            }    
		}

        /// <summary>
        /// Pulls the lifetime down to one above the fade threshold so the next OnUpdate starts the
        /// fade and the one after destroys the disaster. With fade time 1, lifeTime becomes 2, then
        /// 1 (fade), then 0 (destroy). Disasters already at 1 or below are left alone.
        /// </summary>
        public virtual void FadeDisaster()
        {
            if(lifeTime > 1)
            {
                lifeTime = _fadeGameTime + 1;
            }
        }

        /// <summary>
        /// Must run before OnStart and before Deserialize, because both use the DisasterController
        /// fetched or added here. The model scale and collider radius are read here as the size-1
        /// baselines, on the first construction only, as a pooled object keeps its last scale. The
        /// transform should already be in place, since _InitAffectBlock raycasts from it.
        /// </summary>
        public virtual void OnConstruct(EDisasterType type)
        {
            _type = type;
            // The id comes from the manager, seeded with this object's instance id; SequenceId -1
            // marks no sequence yet.
            UniqueId = DisasterManager.Instance.GenerateDisasterUniqueId(GetInstanceID());
            SequenceId = -1;

            _flyVFXIntervalCount = 0;
            _isCarbonContributed = false;

            _disasterController = this.gameObject.GetComponent<DisasterController>();
            if (_disasterController == null)
            {
                _disasterController = this.gameObject.AddComponent<DisasterController>();
            }

            if (!_isInitSizeRead)
            {
                _initModelSize = _model.transform.localScale.x;
                _initColliderSize = _collider.radius;
                _isInitSizeRead = true;
            }
            _velocity = _initVelocity;

            _scale = DisasterManager.Instance.GetDisasterScale(type);
			_size = 1f;

            _InitAffectBlock();

            // A fresh list rather than Clear, so a list handed out earlier is not changed when a
            // pooled object is reused.
            DestroyedCities = new List<int>();

            fadeComponent = this.gameObject.GetComponent<VFXFade>();
            if (fadeComponent == null)
            {
                fadeComponent = this.gameObject.AddComponent<VFXFade>();
            }
            fadeComponent.Initialize();
        }

        /// <summary>
        /// Scanning and scaling happen before awareness and landscape work. The starting scale is
        /// the manager's type scale times ScaleIncreaseOnSpread (0.8 × 1.5 = 1.2), and the shrink
        /// toward _endScale is started from that value.
        /// </summary>
        public virtual void OnStart()
        {
            _PlayDisasterSfx();
            InputListener listener = null;
            listener = gameObject.GetComponent<InputListener>();
            if (listener == null)
            {
                listener = gameObject.AddComponent<InputListener>();
            }
            _disasterController.OnInit(listener, UniqueId, this);

            ScanAffected(affectRadius);
            SetScale(_scale * ScaleIncreaseOnSpread);
            BeginZoomOut(_endScale);

            // Indexed with [0] below for the global awareness and carbon values, so a table row
            // for this type is expected to exist.
            List<DisasterTableStatic> DisasterInfoTable = Plugin.Utilities.Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>((DisasterTableStatic obj) =>
            {
                return obj.DisasterId == (int)type;
            });

            TimeManager.EGameState curGameState = TimeManager.Instance.GetGameState();
            if (affectBlock != null)
            {
                foreach (Region region in WorldManager.Instance.GetRegionDictionary().Values)
                {
                    float increaseAwareness = 0f;
                    // The region that holds the affected block gets the type-specific awareness
                    // from the manager; every other region gets the table's IncreaseAwarenessGlobal.
                    if (affectBlock.regionId == region.regionId)
                    {
                        increaseAwareness = DisasterManager.Instance.GetDisasterIncreaseAwareness(type);
                    }
                    else
                    {
                        increaseAwareness = DisasterInfoTable[0].IncreaseAwarenessGlobal;
                    }
                    region.UpdateDisasterAwarenessPoints(increaseAwareness);
                }

                TriggerInBlockDisasterType = EDisasterType.NONE;
                HighlightBlockWhenDisasterAlive(true);
                affectBlock.InsertActiveDisasterInList(UniqueId);
                if (affectBlock != null)
                {
                    // Landscape weights change only while the game is on or paused, whereas the
                    // sequence trigger below also runs under LOGIC_PAUSE.
                    if (curGameState == TimeManager.EGameState.GAME_ON || curGameState == TimeManager.EGameState.GAME_PAUSE)
                    {
                        LandscapeManager.Instance.ChangeLandscapeWeightByBlock(affectBlock.blockId, this);
                    }
                }

                
                if (curGameState == TimeManager.EGameState.GAME_ON || curGameState == TimeManager.EGameState.GAME_PAUSE || 
                    curGameState == TimeManager.EGameState.LOGIC_PAUSE)
                {
                    DisasterSequenceManager.Instance.TriggerDisasterSequence(affectBlock, this, this.transform.position);
                }
            }

            // Total pollution added is the table's IncreaseCarbon plus whatever extra the manager
            // reports for skills affecting this type, and it is applied even when no block was
            // found.
            float pollutionDisaster = DisasterManager.Instance.IncreaseCarbonBySkills(type);
            WorldManager.Instance.UpdatePollutionTotalAmount(DisasterInfoTable[0].IncreaseCarbon+ pollutionDisaster);
        }

        /// <summary>
        /// Tears the disaster down in order. It is removed from the manager's active list and from
        /// its factory's dictionary (keyed by GetInstanceID), its track is destroyed, the end event
        /// is sent, and it leaves the block. The highlight is cleared and the object goes back to
        /// the pool last, after which it may be handed out again.
        /// </summary>
        public virtual void OnStop()
        {
            DisasterManager.Instance.RemoveActiveDisasterInList(this);
            DisasterManager.Instance.DisasterFactoryDic[type].createdDisasterDic.Remove(GetInstanceID());
            
            _disasterController.DestroyDisasterTrack(UniqueId);

            EventManager.Instance.DispatchEvent(new DisasterEndEventArgs(this));

            if (descriptionPanel != null)
            {
                UIManager.Instance.ShowPanel(UIPanelType.PopUp_Description, false);
            }

            if (affectBlock != null)
            {
                affectBlock.RemoveActiveDisasterInList(UniqueId);
            }


            TimeManager.EGameState curGameState = TimeManager.Instance.GetGameState();

            if (affectBlock != null)
            {
                // The landscape check runs only in GAME_ON or LOGIC_PAUSE, a different set of
                // states from the one OnStart uses to change the weights.
                if (curGameState == TimeManager.EGameState.GAME_ON || curGameState == TimeManager.EGameState.LOGIC_PAUSE)
                {
                    Landscape landscape = LandscapeManager.Instance.GetLandscapeByBlock(affectBlock.blockId);
                    landscape.CheckToChangeLandScape(UniqueId);
                }
            }

            HighlightBlockWhenDisasterAlive(false);
            SimpleObjectPool.Instance.RecycleObject(this.gameObject);
        }

        public DisasterController GetDisasterController()
        {
            return _disasterController;
        }

        /// <summary>
        /// Moves the node into this disaster's local space and drops the height, then compares
        /// squared lengths to skip a square root. With radius 2.65 the limit is 7.0225, so a local
        /// offset of (2, 0, 2) (8) is outside. The local space includes the transform's own scale.
        /// </summary>
        public virtual bool IsNodeAffected(SourceNode node)
        {
            Vector3 nodePos = node.transform.position;
            nodePos = this.transform.worldToLocalMatrix.MultiplyPoint(nodePos);
            nodePos.y = 0f;

            return  nodePos.sqrMagnitude < affectRadius * affectRadius;

        }

        public virtual bool IsAvailablePosition(Vector3 pos)
        {
            return true;
        }

        /// <summary>
        /// Cancels the running shrink and extends the lifetime from the table row that matches both
        /// type and createStage, then grows toward _enhancedScale × current scale. When that grow
        /// ends, EndZoomIn starts a new shrink to _endScale over the extended lifetime.
        /// </summary>
        public virtual void OnEnhance()
        {
            _isZoomOut = false;
            _velocity = _enhancedVelocity;

            List<DisasterTableStatic> list = Plugin.Utilities.Singleton<StaticDataManager>.Instance.Filter<DisasterTableStatic>((DisasterTableStatic table) =>
            {
                return table.DisasterId == ((int)type) && table.DisasterStage == createStage;
            });
            DisasterTableStatic disasterTable = list[0];

            _lifeTime += disasterTable.LifeTimeIncrease;

            BeginZoomIn(_enhancedScale * _scale);
        }

        /// <summary>
        /// _scale is set first because colliderRadius reads it. The model gets the raw scale value,
        /// not modelSize. Particle systems under the model whose renderer is not in Mesh mode get
        /// the same local scale; mesh particles keep theirs.
        /// </summary>
        public virtual void SetScale(float scale)
        {
            _scale = scale;
            _collider.radius = colliderRadius;

            _model.transform.localScale = new Vector3(scale, scale, scale);

            ParticleSystem[] particleSystems = _model.transform.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem ptSys in particleSystems)
            {
                ParticleSystemRenderer ptSysRenderer = ptSys.GetComponent<ParticleSystemRenderer>();
                if(ptSysRenderer.renderMode != ParticleSystemRenderMode.Mesh)
                {
                    ptSys.transform.localScale = new Vector3(scale, scale, scale);
                }
            }
        }

        /// <summary>
        /// descriptionPanel must already be assigned, or this throws; the matching
        /// OnHideDescriptionPanel unsubscribes itself.
        /// </summary>
        public void OnShowDescriptionPanel()
        {
            descriptionPanel.OnHideDescriptionPanel += OnHideDescriptionPanel;
        }

        public void OnHideDescriptionPanel()
        {
            // Unsubscribing and clearing together keeps a later panel's hide event from calling
            // back into this disaster, and makes a second call a no-op.
            if (descriptionPanel != null)
            {
                descriptionPanel.OnHideDescriptionPanel -= OnHideDescriptionPanel;
                descriptionPanel = null;
            }
        }

        public virtual void CheckAffectedBlock(Block block)
        {
            
        }

        protected void BeginZoomIn(float scale)
        {
            _isZoomIn = true;
            _zoomInScale = scale;
        }

        /// <summary>
        /// Linear growth in game time: at scale 0.6, speed 2 and deltaTime 0.1 the next scale is
        /// 0.8. A step that would pass the target goes to EndZoomIn instead, which snaps to the
        /// exact target.
        /// </summary>
        protected void OnZoomIn()
        {
            float scale = _scale;

            scale = scale + _growSpeed * TimeManager.Instance.deltaTime;

            if (scale > _zoomInScale)
            {
                EndZoomIn();
                return;
            }
            SetScale(scale);
        }

        /// <summary>
        /// Growing always hands over to a shrink toward _endScale, so an enhanced disaster still
        /// ends small.
        /// </summary>
        protected void EndZoomIn()
        {
            _isZoomIn = false;
            SetScale(_zoomInScale);
            BeginZoomOut(_endScale);
        }

        /// <summary>
        /// The speed is sized to reach the target exactly as the lifetime runs out: from 1.2 to 0.1
        /// over a lifetime of 11 gives 0.1 per unit of deltaTime. It is clamped at 0, so a disaster
        /// already below the target stays put instead of growing.
        /// </summary>
        protected void BeginZoomOut(float scale)
        {
            _isZoomOut = true;
            _zoomOutScale = scale;
            _zoomOutSpeed = (_scale - scale) / lifeTime;
            _zoomOutSpeed = Mathf.Max(_zoomOutSpeed, 0f);
        }

        protected void OnZoomOut()
        {
            float scale = _scale;
            // Overshooting below the target snaps to it through EndZoomOut rather than leaving a
            // scale smaller than _zoomOutScale.
            scale = scale - _zoomOutSpeed * TimeManager.Instance.deltaTime;
            if (scale < _zoomOutScale)
            {
                EndZoomOut();
                return;
            }
            SetScale(scale);
        }

        protected void EndZoomOut()
        {
            _isZoomOut = false;
            SetScale(_zoomOutScale);
        }

        /// <summary>
        /// Casts from a point 10 units outward along the centre-to-position line back toward the
        /// earth centre, so the first surface under the disaster is hit. The Sea layer is tried
        /// only when the MapRegion cast misses, because || stops at the first hit.
        /// </summary>
        private void _InitAffectBlock()
        {
            Vector3 dirToCenter = GameConstConfig.earthcenter - transform.position;
            float MaxDis = 10.0f;
            Vector3 rayPosition = transform.position + (-1f * dirToCenter / dirToCenter.magnitude * MaxDis);
            RaycastHit hit;
            Ray ray = new Ray(rayPosition, dirToCenter);

            if (Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("MapRegion")) ||
                Physics.Raycast(ray, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer("Sea")))
            {
                affectBlock = hit.transform.gameObject.GetComponent<Block>();
                if (affectBlock == null)
                {
                    Debug.LogWarning("Disaster affected block not found!");
                }
            }
        }

        /// <summary>
        /// WAR and RIOT share one clip, and TSUNAMI uses its own channel instead of "Disasters".
        /// </summary>
        private void _PlayDisasterSfx()
        {
            switch (type)
            {
                case EDisasterType.EXTREMEHOT:
                    SoundManager.PlaySFXOnCap("item_heat", "Disasters");
                    break;
                case EDisasterType.WAR:
                    SoundManager.PlaySFXOnCap("item_war", "Disasters");
                    break;
                case EDisasterType.FLOOD:
                    SoundManager.PlaySFXOnCap("item_flood", "Disasters");
                    break;
                case EDisasterType.HURRICANE:
                    SoundManager.PlaySFXOnCap("item_typhoon", "Disasters");
                    break;
                case EDisasterType.TSUNAMI:
                    SoundManager.PlaySFXOnCap("item_seaquake", "Seaquake");
                    break;
                case EDisasterType.SANDSTORM:
                    SoundManager.PlaySFXOnCap("item_sandstorm", "Disasters");
                    break;
                case EDisasterType.PESTILENCE:
                    SoundManager.PlaySFXOnCap("item_plague", "Disasters");
                    break;
                case EDisasterType.WILDFIRE:
                    SoundManager.PlaySFXOnCap("item_fire", "Disasters");
                    break;
                case EDisasterType.DEBRISFLOW:
                    SoundManager.PlaySFXOnCap("item_mudslide", "Disasters");
                    break;
                case EDisasterType.RIOT:
                    SoundManager.PlaySFXOnCap("item_war", "Disasters");
                    break;
                case EDisasterType.DROUGHT:
                    SoundManager.PlaySFXOnCap("item_drought", "Disasters");
                    break;
                case EDisasterType.SEALEVELRISING:
                    SoundManager.PlaySFXOnCap("item_icemelting", "Disasters");
                    // Reads affectBlock without a null check, so sea-level rising expects a block
                    // to have been found; two specific block ids also post a world news item.
                    if (affectBlock.blockId == 1006)
                    {
                        WorldManager.Instance.AddToTopNewsList(0, null, ENewsType.C, ENamePosition.NONE, ELocType.SLR_P3, ENewsArea.WORLD, TimeManager.Instance.GameTime);
                    }
                    else if(affectBlock.blockId == 6010)
                    {
                        WorldManager.Instance.AddToTopNewsList(0, null, ENewsType.C, ENamePosition.NONE, ELocType.SLR_P4, ENewsArea.WORLD, TimeManager.Instance.GameTime);
                    }
                  break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hurricane and HOTAIR disasters get no block highlight and no damage VFX at all.
        /// Switching on reuses or adds a HighlightFadeOnBlock on the block and fades it in with the
        /// colour from the manager's prefab table. Switching off fades out only if this disaster
        /// started one.
        /// </summary>
        public void HighlightBlockWhenDisasterAlive(bool isHighlight)
        {
            if (type == EDisasterType.HURRICANE || type == EDisasterType.HOTAIR)
            {
                return;
            }

            if (affectBlock != null)
            {
                DisasterManager.Instance.RefreshVFXBgPrefabDictionary();
                if (isHighlight)
                {
                    if (DisasterManager.Instance.DisasterVFXBgPrefabDictionary.ContainsKey(type))
                    {
                        _highlightFadeComponent = affectBlock.gameObject.GetComponent<HighlightFadeOnBlock>();
                        if (_highlightFadeComponent == null)
                        {
                            _highlightFadeComponent = affectBlock.gameObject.AddComponent<HighlightFadeOnBlock>();
                        }
                        _highlightFadeComponent.StartFadeIn(affectBlock, DisasterManager.Instance.DisasterVFXBgPrefabDictionary[type].highlightColor);
                        // The end callback removes the fade component once it finishes, so the
                        // block does not keep a stale component.
                        _highlightFadeComponent.onHighlightFadeEnd += _OnHighlightVFXEnd;
                    }
                    else
                    {
                        Debug.LogErrorFormat("DisasterVFXBgPrefabDictionary doesn't contain {0}", type.ToString());
                    }
                }
                else
                {
                    if (_highlightFadeComponent != null)
                    {
                        // Fetched again from the block because the stored reference is set to null
                        // by _OnHighlightVFXEnd.
                        _highlightFadeComponent = affectBlock.gameObject.GetComponent<HighlightFadeOnBlock>();
                        if (_highlightFadeComponent != null)
                        {
                            _highlightFadeComponent.StartFadeOut();
                        }
                    }
                }
                _ShowDamageVFX(isHighlight);
            }

        }

        /// <summary>
        /// Switching on spawns the manager's damage effect at the block and aligns its up axis with
        /// this disaster's forward axis. Switching off returns it to the pool and clears the
        /// reference, so a second call does nothing.
        /// </summary>
        protected virtual void _ShowDamageVFX(bool isHighlight)
        {
            if (isHighlight)
            {
                _highlightVFXBgObj = DisasterManager.Instance.CreateDisasterDamageVfx(type);
                if (_highlightVFXBgObj != null)
                {
                    _highlightVFXBgObj.transform.position = affectBlock.transform.position;
                    _highlightVFXBgObj.transform.up = this.transform.forward;
                    WorldManager.Instance.InitializeObjectPlaySpeed(_highlightVFXBgObj);
                }
            }
            else
            {
                if (_highlightVFXBgObj != null)
                {
                    SimpleObjectPool.Instance.RecycleObject(_highlightVFXBgObj);
                    _highlightVFXBgObj = null;
                }
            }
        }

        /// <summary>
        /// Runs when the highlight fade finishes: it unsubscribes, destroys the component on the
        /// block, and drops the reference.
        /// </summary>
        private void _OnHighlightVFXEnd()
        {
            if (_highlightFadeComponent == null)
            {
                return;
            }
            _highlightFadeComponent.onHighlightFadeEnd -= _OnHighlightVFXEnd;
            Destroy(_highlightFadeComponent);
            _highlightFadeComponent = null;
        }

        #region Save Load
        /// <summary>
        /// Save keys are these members' integer values as strings, so members must keep their order
        /// and new ones go at the end, or older saves map to the wrong fields.
        /// </summary>
        private enum SaveLoadItem
        {
            INITAFFECTRADIUS = 0,
            INITVELOCITY,
            ENHANCEDVELOCITY,
            BEGINSCALE,
            ENDSCALE,
            ENHANCEDSCALE,
            GROWSPEED,
            VELOCITY,
            SCALE,
            INITMODELSIZE,
            INITCOLLIDERSIZE,
            ISZOOMOUT,
            ZOOMOUTSCALE,
            ZOOMOUTSPEED,
            ISZOOMIN,
            ZOOMINSCALE,
            TYPE,
            CREATESTAGE,
            LIFETIME,
            KILLRATE,
            ENHANCED,
            INTERACTABLE,
            SIZE,
            INSTANCEID,
            ISDRAGGING,
            SPREADREDUCE,
            SPREADRANGE,
            SCALEINCREASEONSPREAD,
            DAMAGEINCREASEONSPREAD,
            DISASTERCONTROLLER,
            AFFECTEDBLOCKIDS,
            TRIGGERINBLOCKDISASTERTYPE,
            DESTROYCITIES,
        }
        /// <summary>
        /// For example, LIFETIME, the nineteenth member, becomes the key "18".
        /// </summary>
        private string T(SaveLoadItem item) { return ((Int32)item).ToString(); }

        public virtual Dictionary<string, System.Object> Serialize(SerializationContext context)
        {
            Dictionary<string, System.Object> dict = new Dictionary<string, System.Object>();
            dict[T(SaveLoadItem.INITAFFECTRADIUS)] = _initAffectRadius;
            dict[T(SaveLoadItem.INITVELOCITY)] = _initVelocity;
            dict[T(SaveLoadItem.ENHANCEDVELOCITY)] = _enhancedVelocity;
            dict[T(SaveLoadItem.BEGINSCALE)] = _beginScale;
            dict[T(SaveLoadItem.ENDSCALE)] = _endScale;
            dict[T(SaveLoadItem.ENHANCEDSCALE)] = _enhancedScale;
            dict[T(SaveLoadItem.GROWSPEED)] = _growSpeed;
            dict[T(SaveLoadItem.VELOCITY)] = _velocity;
            dict[T(SaveLoadItem.SCALE)] = _scale;
            dict[T(SaveLoadItem.INITMODELSIZE)] = _initModelSize;
            dict[T(SaveLoadItem.INITCOLLIDERSIZE)] = _initColliderSize;
            dict[T(SaveLoadItem.ISZOOMOUT)] = _isZoomOut;
            dict[T(SaveLoadItem.ZOOMOUTSCALE)] = _zoomOutScale;
            dict[T(SaveLoadItem.ZOOMOUTSPEED)] = _zoomOutSpeed;
            dict[T(SaveLoadItem.ISZOOMIN)] = _isZoomIn;
            dict[T(SaveLoadItem.ZOOMINSCALE)] = _zoomInScale;
            // The enum is stored as is and read back with Enum.Parse on its ToString, which
            // accepts both the name and the numeric form.
            dict[T(SaveLoadItem.TYPE)] = _type;
            dict[T(SaveLoadItem.CREATESTAGE)] = _createStage;
            dict[T(SaveLoadItem.LIFETIME)] = _lifeTime;
            dict[T(SaveLoadItem.KILLRATE)] = _killRate;
            dict[T(SaveLoadItem.ENHANCED)] = _enhanced;
            dict[T(SaveLoadItem.INTERACTABLE)] = _interactable;
            dict[T(SaveLoadItem.SIZE)] = _size;
            dict[T(SaveLoadItem.INSTANCEID)] = UniqueId;
            dict[T(SaveLoadItem.ISDRAGGING)] = _isDragging;
            dict[T(SaveLoadItem.SPREADREDUCE)] = spreadReduce;
            dict[T(SaveLoadItem.SPREADRANGE)] = spreadRange;
            dict[T(SaveLoadItem.SCALEINCREASEONSPREAD)] = _scaleIncreaseOnSpread;
            dict[T(SaveLoadItem.DAMAGEINCREASEONSPREAD)] = _damageIncreaseOnSpread;

            // The controller's state nests as its own dictionary; Deserialize wraps it in a
            // CWDictionary before passing it back.
            dict[T(SaveLoadItem.DISASTERCONTROLLER)] = _disasterController.Serialize(context);

            dict[T(SaveLoadItem.AFFECTEDBLOCKIDS)] = _affectedBlockIds;
            dict[T(SaveLoadItem.TRIGGERINBLOCKDISASTERTYPE)] = (int)TriggerInBlockDisasterType;

            // Copied into a List<object>, the same shape Deserialize casts back with "as".
            List<object> cities = new List<object>();
            for(int i=0; i<DestroyedCities.Count; i++)
            {
                cities.Add(DestroyedCities[i]);
            }
            dict[T(SaveLoadItem.DESTROYCITIES)] = cities;
            return dict;
        }

        /// <summary>
        /// Expects OnConstruct to have run on this object, because the nested controller data is
        /// handed to _disasterController. Convert.To* accepts whichever numeric type the stored
        /// value comes back as. The zoom flags and targets are restored so resizing resumes where
        /// it stopped.
        /// </summary>
        public virtual void Deserialize(SerializationContext context, CWDictionary<string, System.Object> data)
        {
            _zoomInScale = Convert.ToSingle(data[T(SaveLoadItem.ZOOMINSCALE)]);
            _isZoomIn = Convert.ToBoolean(data[T(SaveLoadItem.ISZOOMIN)]);
            _zoomOutSpeed = Convert.ToSingle(data[T(SaveLoadItem.ZOOMOUTSPEED)]);
            _zoomOutScale = Convert.ToSingle(data[T(SaveLoadItem.ZOOMOUTSCALE)]);
            _isZoomOut = Convert.ToBoolean(data[T(SaveLoadItem.ISZOOMOUT)]);
            _initColliderSize = Convert.ToSingle(data[T(SaveLoadItem.INITCOLLIDERSIZE)]);
            _initModelSize = Convert.ToSingle(data[T(SaveLoadItem.INITMODELSIZE)]);
            _scale = Convert.ToSingle(data[T(SaveLoadItem.SCALE)]);
            _velocity = Convert.ToSingle(data[T(SaveLoadItem.VELOCITY)]);
            _growSpeed = Convert.ToSingle(data[T(SaveLoadItem.GROWSPEED)]);
            _enhancedScale = Convert.ToSingle(data[T(SaveLoadItem.ENHANCEDSCALE)]);
            _endScale = Convert.ToSingle(data[T(SaveLoadItem.ENDSCALE)]);
            _beginScale = Convert.ToSingle(data[T(SaveLoadItem.BEGINSCALE)]);
            _enhancedVelocity = Convert.ToSingle(data[T(SaveLoadItem.ENHANCEDVELOCITY)]);
            _initVelocity = Convert.ToSingle(data[T(SaveLoadItem.INITVELOCITY)]);
            _initAffectRadius = Convert.ToSingle(data[T(SaveLoadItem.INITAFFECTRADIUS)]);
            _size = Convert.ToSingle(data[T(SaveLoadItem.SIZE)]);
            _interactable = Convert.ToBoolean(data[T(SaveLoadItem.INTERACTABLE)]);
            _enhanced = Convert.ToBoolean(data[T(SaveLoadItem.ENHANCED)]);
            _killRate = Convert.ToSingle(data[T(SaveLoadItem.KILLRATE)]);
            _lifeTime = Convert.ToSingle(data[T(SaveLoadItem.LIFETIME)]);
            _createStage = Convert.ToInt32(data[T(SaveLoadItem.CREATESTAGE)]);
            UniqueId = Convert.ToInt32(data[T(SaveLoadItem.INSTANCEID)]);
            _isDragging = Convert.ToBoolean(data[T(SaveLoadItem.ISDRAGGING)]);
            _type = (EDisasterType)Enum.Parse(typeof(EDisasterType), data[T(SaveLoadItem.TYPE)].ToString());
            spreadReduce = Convert.ToSingle(data[T(SaveLoadItem.SPREADREDUCE)]);
            spreadRange = Convert.ToInt32(data[T(SaveLoadItem.SPREADRANGE)]);
            _scaleIncreaseOnSpread = Convert.ToSingle(data[T(SaveLoadItem.SCALEINCREASEONSPREAD)]);
            _damageIncreaseOnSpread = Convert.ToSingle(data[T(SaveLoadItem.DAMAGEINCREASEONSPREAD)]);

            CWDictionary<string, System.Object> disasterControllerData = new CWDictionary<string, System.Object>(data[T(SaveLoadItem.DISASTERCONTROLLER)] as Dictionary<string, System.Object>);
            _disasterController.Deserialize(context, disasterControllerData);

            // Written as int by Serialize and read back through Int16, so the enum values must fit
            // in that range.
            TriggerInBlockDisasterType = (EDisasterType)Convert.ToInt16(data[T(SaveLoadItem.TRIGGERINBLOCKDISASTERTYPE)]);

            List<System.Object> _affectedBlockData = data[T(SaveLoadItem.AFFECTEDBLOCKIDS)] as List<System.Object>;

            _affectedBlockIds = new List<Int32>();
            // A missing entry, or one that is not a List<object>, leaves the list empty instead of
            // throwing; the destroyed-city loop below works the same way.
            for (int i=0; _affectedBlockData != null && i < _affectedBlockData.Count; i++)
            {
                _affectedBlockIds.Add(Convert.ToInt32(_affectedBlockData[i]));
            }

            DestroyedCities.Clear();
            List<System.Object> cities = data[T(SaveLoadItem.DESTROYCITIES)] as List<System.Object>;
            for (int i=0; cities != null && i < cities.Count; i++)
            {
                DestroyedCities.Add(Convert.ToInt32(cities[i]));
            }
            
            // Reapplies the restored scale to the collider, model and particles, which the field
            // assignments alone do not touch.
            SetScale(_scale);
        }
        #endregion
    }
}
