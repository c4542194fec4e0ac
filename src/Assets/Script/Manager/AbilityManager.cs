/*
 * Keeps the player's learnt and unlocked abilities, prices learning and forgetting them in dark
 * force points, and saves and loads that state. Reset and Deserialize rebuild in the same order:
 * AbilityDictionary from the static ability table, then the unlocked list from the learnt ids,
 * then the per-region aggregate dictionaries. GenerateAbility and DegenerateAbility check the
 * lists, update the learnt ids, aggregates and unlocks, charge (when asked) or refund points
 * through DarkForceManager, and then dispatch an event. Prices grow with per-region counters of
 * past learns and forgets, which are saved with the learnt ids and the first-learn flag. The
 * single live instance is reached through Instance.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Data;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;
using DataTrack;

namespace Assets.Script.Manager
{
    ///  <summary>
    ///  The ability manager take charge of the operation between the ability and dark force
    ///  <para>Manage the learnt ability list and unlock list</para>
    ///  </summary>
    public class AbilityManager : MonoBehaviour , ISerializableData
    {
        #region Member Variables
        public int UIAbilityShowBaseValue = 10;

        public List<Sprite> abilityIconLearn;

        public List<Sprite> abilityIconHasMoney;

        public List<Sprite> abilityIconNoMoney;

        public Sprite abilityIconDirectExport;
        
        /// <summary>
        /// Multiplied by the region's count of earlier forgets and added to the signed forget
        /// price. Unlike GenerateIncrease, nothing in this class overwrites its inspector value.
        /// </summary>
        public int DegenerateIncrease;
        /// <summary>
        /// Multiplied by the region's count of earlier learns and added to the learn price.
        /// _InitLearntAbilities overwrites the inspector value from the global table on every Reset
        /// and load.
        /// </summary>
        public int GenerateIncrease;
        /// <summary>
        /// Ability ids in the order they were learnt. Together with the two counters and the
        /// first-learn flag, these are the only ability state saved; unlocks and aggregates are
        /// rebuilt from them.
        /// </summary>
        [HideInInspector]
        public List<int> LearntAbilities = new List<int>();

        /// <summary>
        /// Abilities that can be learnt now. _InitUnlockedList replaces it with a new list on every
        /// rebuild, so a reference held across a learn, forget or load goes stale. After a rebuild
        /// it holds no learnt id.
        /// </summary>
        [HideInInspector]
        public List<int> UnlockedAbilities = new List<int>();
        
        /// <summary>
        /// One aggregate per belong region for all learnt PRODUCT abilities there. It starts as a
        /// copy of the first such ability, and later ones add their scaled pollution and UI figures
        /// to it.
        /// </summary>
        [HideInInspector]
        public Dictionary<int, LearntAbility> LearntProductAbilities = new Dictionary<int, LearntAbility>();

        /// <summary>
        /// Keyed by ImportRegionId rather than belong region. Forgetting any import/export ability
        /// that targets a region removes that region's whole entry.
        /// </summary>
        [HideInInspector]
        public Dictionary<int, LearntAbility> LearntImpExpAbilities = new Dictionary<int, LearntAbility>();

        [HideInInspector]
        public Dictionary<int, LearntAbility> LearntRumorAwarenessAbilities = new Dictionary<int, LearntAbility>();

        /// <summary>
        /// Per belong region, the RUMOR_LEO aggregate; only leoReduce is summed after the first
        /// copy.
        /// </summary>
        [HideInInspector]
        public Dictionary<int, LearntAbility> LearntRumorLeoAbilities = new Dictionary<int, LearntAbility>();

        /// <summary>
        /// The next five dictionaries follow the same pattern: one aggregate per belong region for
        /// their skill type, summing only the field that type uses.
        /// </summary>
        public Dictionary<int, LearntAbility> LearntAwarenessPreventRise = new Dictionary<int, LearntAbility>();

        public Dictionary<int, LearntAbility> LearntAwarenessPreventDisaster = new Dictionary<int, LearntAbility>();

        public Dictionary<int, LearntAbility> LearntAwarenessReduce = new Dictionary<int, LearntAbility>();

        public Dictionary<int, LearntAbility> LearntRumorSlowdownLeo = new Dictionary<int, LearntAbility>();

        public Dictionary<int, LearntAbility> LearntShelterModify = new Dictionary<int, LearntAbility>();

        /// <summary>
        /// Belong region to the ids learnt there, of any skill type, in learn order.
        /// </summary>
        [HideInInspector]
        public Dictionary<int, List<int>> LearntAbilityDictionary = new Dictionary<int, List<int>>();

        /// <summary>
        /// Ability id to its record built from the static tables. Every lookup in this class uses
        /// the indexer, so an id that is not in the table throws KeyNotFoundException.
        /// </summary>
        [HideInInspector]
        public Dictionary<int, LearntAbility> AbilityDictionary = new Dictionary<int, LearntAbility>();
        /// <summary>
        /// Belong region to every ability id of that region, learnt or not.
        /// </summary>
        [HideInInspector]
        public Dictionary<int, List<int>> AbilityDictionaryByRegionId = new Dictionary<int, List<int>>(); 
        /// <summary>
        /// count of generations and degenerations per region
        /// </summary>
        [HideInInspector]
        public Dictionary<short, int> GenerateTimeDic = new Dictionary<short, int>();
        [HideInInspector]
        public Dictionary<short, int> DegenerateTimeDic = new Dictionary<short, int>();

        /// <summary>
        /// Base refund for forgetting. The signed forget price is -DegenerateDFP plus the region's
        /// forget count times DegenerateIncrease.
        /// </summary>
        public int DegenerateDFP = 2;

        //检测是否有能力学习过
        private bool _isFirstAbilityLearned;
        
        /// <summary>
        /// The first AbilityManager to wake. Instance returns null until Awake has run.
        /// </summary>
        private static AbilityManager _instance;

        #endregion

        #region Properities
        /// <summary>
        /// Set by the first GenerateAbility, cleared by Reset and restored by Deserialize; it gates
        /// the one-time coin handling for the first skill.
        /// </summary>
        public bool IsFirstAbilityLearned
        {
            get
            {
                return _isFirstAbilityLearned;
            }
        }
        public static AbilityManager Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        #region Unity Callback

        /// <summary>
        /// A later instance destroys only this component, not its GameObject, so the first one
        /// stays the singleton.
        /// </summary>
        void Awake()
        {
            if (_instance != null)
            {
                Destroy(this);
                return;
            }
            _instance = this;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Needs WorldManager.Instance and the static data to be ready, because it seeds counters
        /// from the region list and rebuilds every table.
        /// </summary>
        public virtual void Reset()
        {
            LearntAbilities.Clear();
            UnlockedAbilities.Clear();

            LearntProductAbilities.Clear();
            LearntImpExpAbilities.Clear();
            LearntRumorAwarenessAbilities.Clear();
            LearntRumorLeoAbilities.Clear();
            LearntAbilityDictionary.Clear();
            GenerateTimeDic.Clear();
            DegenerateTimeDic.Clear();
            _isFirstAbilityLearned = false;
            // Every region gets a zero counter. The price methods index these dictionaries
            // directly, so a region without an entry would throw. Region keys are narrowed to
            // short to match the counter dictionaries.
            foreach (var regionID in WorldManager.Instance.GetRegionDictionary().Keys)
            {
                GenerateTimeDic[(short)regionID] = 0;
                DegenerateTimeDic[(short)regionID] = 0;
            }
            
            // Order matters: _InitUnlockedList's second pass reads AbilityDictionary, and
            // _InitLearntAbilities reads both the dictionary and LearntAbilities.
            _InitAbilityDic();
            _InitUnlockedList();
            _InitLearntAbilities();
        }

        /// <summary>
        /// Get the cost when generate an ability.
        /// </summary>
        /// <param name="abilityId">ability ID</param>
        /// <returns>the returned number, positive for dark force cost, negative for dark force increase.</returns>
        public virtual int GetCost(int abilityId)
        {
            // A positive result is the learn price for an ability not yet learnt. Example: cost
            // 100, costPercent 0.25, costModify -5, two earlier learns in the region and
            // GenerateIncrease 3 give RoundToInt(125) - 5 + 6 = 126.
            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];

            if (!LearntAbilities.Contains(abilityId))
            {
                cost = Mathf.RoundToInt(ability.cost * (1 + ability.costPercent)) + ability.costModify + 
                       GenerateTimeDic[(short)ability.belongRegionId] * GenerateIncrease;
            }
            else
            {
                // For an ability already learnt, the result is the signed forget price. With
                // DegenerateDFP 2, one earlier forget in the region and DegenerateIncrease 1, it
                // is -2 + 1 = -1, meaning the player gains 1 point.
                cost = -DegenerateDFP + DegenerateTimeDic[(short)ability.belongRegionId] * DegenerateIncrease;
            }
            return cost;
        }
        /// <summary>
        /// Get the cost when generate an ability.
        /// </summary>
        /// <param name="abilityId">ability ID</param>
        /// <returns>the returned number, positive for dark force cost, negative for dark force increase.</returns>
        public virtual int GetOriginalCost(int abilityId)
        {
            // The same as GetCost, but without costPercent and costModify. With the figures from
            // GetCost's example, this gives 100 + 2 * 3 = 106 instead of 126.
            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];

            if (!LearntAbilities.Contains(abilityId))
            {
                cost = ability.cost + GenerateTimeDic[(short)ability.belongRegionId] * GenerateIncrease;
            }
            else
            {
                cost = -DegenerateDFP + DegenerateTimeDic[(short)ability.belongRegionId] * DegenerateIncrease;
            }
            return cost;
        }

        /// <summary>
        /// To check whether this ability could be generated with the current dark force points.
        /// </summary>
        /// <param name="abilityId">ability ID</param>
        /// <returns>true if it can, false if it cannot.</returns>
        public virtual bool CanGenerate(int abilityId)
        {
            // Learnt ids are never in the unlocked list after a rebuild, so this check also
            // rejects learning an ability a second time.
            if (!UnlockedAbilities.Contains(abilityId))
            {
                return false;
            }
            LearntAbility ability = AbilityDictionary[abilityId];
            // Media (RUMOR_AWARENESS) abilities stay blocked until the CCS tutorial has happened,
            // unless the world unlocks them from the start.
            if (!WorldManager.Instance.IsMedialSkillUnlockAtBegin() && !SequenceManager.Instance.IsCcsTutorialHappened && ability.skillType == SkillType.RUMOR_AWARENESS)
            {
                return false;
            }
            // An empty unlockRegions list places no region limit. A non-empty list restricts
            // learning to abilities of the listed regions.
            if (WorldManager.Instance.unlockRegions.Count > 0 && !WorldManager.Instance.unlockRegions.Contains(ability.belongRegionId))
            {
                return false;
            }
            int cost = 0;
            // The same learn price as GetCost, so the shown price and this affordability check
            // agree. An ability that costs exactly the current points passes.
            cost = Mathf.RoundToInt(ability.cost * (1 + ability.costPercent)) + ability.costModify + 
                GenerateTimeDic[(short)ability.belongRegionId] * GenerateIncrease;
            return cost <= DarkForceManager.Instance.DarkForcePoints;
        }
        /// <summary>
        /// True only for an ability that is unlocked and whose belong region is destroyed. The
        /// region must be present in the world's region dictionary, or the lookup throws.
        /// </summary>
        public virtual bool IsRefreshIconForDestroyedRegion(AbilityCollectionStatic abilityTable, int ID)
        {
            if (UnlockedAbilities.Contains(ID) && WorldManager.Instance.GetRegionDictionary()[abilityTable.BelongRegion].GetRegionDestroyed())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// To check whether this ability could be degenerated with the current dark force points.
        /// </summary>
        /// <param name="abilityId">ability ID</param>
        /// <returns>true if it can, false if it cannot.</returns>
        public virtual bool CanDegenerate(int abilityId)
        {
            // Computes the refund the same way _RemoveAbility does and compares its negation to
            // the points. For example, a refund of 1 passes whenever the points are at least -1.
            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];
            cost = DegenerateDFP - DegenerateTimeDic[(short)ability.belongRegionId] * DegenerateIncrease;
            return -cost <= DarkForceManager.Instance.DarkForcePoints;
        }

        /// <summary>
        /// Learn one ability.
        /// <param name="abilityId">ability ID</param>
        /// </summary>
        public void GenerateAbility(int abilityId, bool isCost = true)
        {
            // Rejected calls only log an error, so the caller gets no signal. No state, cost or
            // event changes in that case.
            if (LearntAbilities.Contains(abilityId))
            {
                Debug.LogError("The ability ID: " + abilityId + " has already been learn! You cannot learn it again!");
                return;
            }
            if (!UnlockedAbilities.Contains(abilityId))
            {
                Debug.LogError("The ability ID: " + abilityId + " has not unlocked yet! You cannot learn it!");
                return;
            }
            // The coin handling runs once per game, for the region of the first ability learnt.
            // The flag is set before _AddAbility runs.
            if (!_isFirstAbilityLearned)
            {
                _isFirstAbilityLearned = true;
                WorldManager.Instance.DealWithCoinForFirstSkill(AbilityDictionary[abilityId].belongRegionId);
            }
            // The ability is added, unlocks refreshed and the price charged before the awareness
            // change, the log entry and the event, so listeners see the new state.
            _AddAbility(abilityId, isCost);
            // A media campaign lowers its region's awareness at once, as the map's preview shows.
            if (AbilityDictionary[abilityId].skillType == SkillType.RUMOR_AWARENESS)
                WorldManager.Instance.GetRegionDictionary()[AbilityDictionary[abilityId].belongRegionId].UpdateDisasterAwarenessPoints(-Mathf.Abs(AbilityDictionary[abilityId].awarenessTotal));
            // Records the ability id and the current turn number as an action in the data-tracking
            // log.
            Dictionary<EDataTrackType, object> dic = new Dictionary<EDataTrackType, object>();
            dic.Add(EDataTrackType.unlockSkill,abilityId);
            dic.Add(EDataTrackType.gameTurnNumber,TimeManager.Instance.PassTurns);
            DataTrackBase.Instance.SetEventLog(EDataTrackType.action,dic);
            // The event carries the skill type and combo skill read from AbilityDictionary.
            EventManager.Instance.DispatchEvent(new AbilityGenerateEventArgs(abilityId, AbilityDictionary[abilityId].skillType,AbilityDictionary[abilityId].comboSkill));
        }

        /// <summary>
        /// Forget one ability.
        /// <param name="abilityId">ability ID</param>
        /// </summary>
        public void DegenerateAbility(int abilityId)
        {
            // An id that was never learnt only logs an error and leaves all state and points
            // unchanged.
            if (!LearntAbilities.Contains(abilityId))
            {
                Debug.LogError("The ability ID: " + abilityId + " has not been learnt! You cannot degenerate an ability that you haven't learnt!");
                return;
            }
            _RemoveAbility(abilityId);
            // Dispatched after the removal and the refund, so listeners see the updated lists and
            // points.
            EventManager.Instance.DispatchEvent(new AbilityDegenerateEventArgs(abilityId,AbilityDictionary[abilityId].skillType));
        }

        /// <summary>
        /// Same as Reset: every table is rebuilt from static data and the learnt state is emptied.
        /// </summary>
        public void Initialize()
        {
            Reset();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Helper method to add the ability to the LearntAbilities collection, also to add something to other collections
        /// </summary>
        /// <param name="abilityId">The ID of the ability.</param>
        /// <param name="isCost">Is isCost</param>
        protected virtual void _AddAbility(int abilityId, bool isCost = true)
        {
            // The id is added before the unlock rebuild, so abilities that need this one become
            // available in the same call.
            LearntAbilities.Add(abilityId);
            _AddAbilityStoreInfo(abilityId);
            _InitUnlockedList();

            ///get the cost value in case the data has been changed
            int cost = 0;
            int generateTime = 0;
            LearntAbility ability = AbilityDictionary[abilityId];
            // The price is taken before the counter goes up, so the player pays what GetCost
            // showed. Example: base 10, no modifiers, two earlier learns and GenerateIncrease 3
            // charge 16. The count becomes 3, so the next learn in that region shows 19.
            cost = Mathf.RoundToInt(ability.cost * (1 + ability.costPercent)) + ability.costModify + 
                GenerateTimeDic[(short)ability.belongRegionId] * GenerateIncrease;
            generateTime = 1;
            GenerateTimeDic[(short)ability.belongRegionId] += generateTime;

            // With isCost false, the learn is free, but the region's learn counter still goes up,
            // so later prices still rise.
            if (isCost)
            {
                DarkForceManager.Instance.DecreaseDFP(cost);
            }
        }

        /// <summary>
        /// Helper method to remove the ability from the LearntAbilities collection, also to remove something from 
        /// other collections
        /// </summary>
        /// <param name="abilityId">The ID of the ability.</param>
        protected virtual void _RemoveAbility(int abilityId)
        {
            // The id leaves the learnt list before the unlock rebuild, so abilities that depend
            // only on it are locked again.
            LearntAbilities.Remove(abilityId);
            _RemoveAbilityFromSources(abilityId);
            _InitUnlockedList();

            ///get the cost value in case the data has been changed
            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];
            // The refund is computed before the counter goes up. With DegenerateDFP 2, no earlier
            // forgets and any DegenerateIncrease, the refund is 2. After one forget with
            // DegenerateIncrease 1, the next refund is 1.
            cost = DegenerateDFP - DegenerateTimeDic[(short)ability.belongRegionId] * DegenerateIncrease;
            DegenerateTimeDic[(short)ability.belongRegionId] ++;
            DarkForceManager.Instance.IncreaseDFP(cost);
        }

        /// <summary>
        /// The list is rebuilt from nothing on each call. Callers must fill LearntAbilities and
        /// AbilityDictionary before calling it.
        /// </summary>
        protected void _InitUnlockedList()
        {
            UnlockedAbilities = new List<int>();
            List<AbilityCollectionStatic> abilityLists =
                StaticDataManager.GetInstance().Filter<AbilityCollectionStatic>(obj => true);
            foreach (AbilityCollectionStatic ability in abilityLists)
            {
                //if ability is not learnt yet and has no prerequisite abilities, add in unlockedList
                if (!LearntAbilities.Contains(ability.Id) &&
                    StaticDataManager.GetInstance().Get<AbilityUIStatic>(ability.Id).PreRequestAbilityId01 == 0 &&
                    StaticDataManager.GetInstance().Get<AbilityUIStatic>(ability.Id).PreRequestAbilityId02 == 0)
                {
                    UnlockedAbilities.Add(ability.Id);
                }
            }
            // The second pass runs only when something is learnt, because otherwise no
            // prerequisite can be met beyond the zero-prerequisite abilities from the first pass.
            if (LearntAbilities.Count > 0)
            {
                foreach (LearntAbility ability in AbilityDictionary.Values)
                {
                    bool isConditionMet = true;
                    if (LearntAbilities.Contains(ability.ID))
                    {
                        continue;
                    }
                    // RUMOR_PROFIT abilities need any one of their nonzero prerequisites learnt.
                    // With conditions {5, 7, 0}, learning 5 or 7 is enough.
                    if (ability.skillType == SkillType.RUMOR_PROFIT)
                    {
                        isConditionMet = false;
                        foreach (int condition in ability.UnlockConditions)
                        {
                            if (LearntAbilities.Contains(condition) && condition != 0)
                            {
                                isConditionMet = true;
                            }
                        }
                    }
                    else
                    {
                        // Every other type needs all of its nonzero prerequisites learnt, so {5,
                        // 7, 0} needs both 5 and 7. A zero entry means no prerequisite, so all
                        // zeros meets the condition at once.
                        isConditionMet = true;
                        foreach (int condition in ability.UnlockConditions)
                        {
                            if (!LearntAbilities.Contains(condition) && condition != 0)
                            {
                                isConditionMet = false;
                            }
                        }
                    }
                    // The guard prevents a second entry for an ability the first pass already
                    // added.
                    if (!UnlockedAbilities.Contains(ability.ID) && isConditionMet)
                    {
                        UnlockedAbilities.Add(ability.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Method to initialize the ability dictionary. 
        /// </summary>
        protected virtual void _InitAbilityDic()
        {
            // Both maps are replaced rather than cleared. Any learnt state that refers to them
            // must be rebuilt afterwards, which Reset and Deserialize do.
            AbilityDictionary = new Dictionary<int, LearntAbility>();
            AbilityDictionaryByRegionId = new Dictionary<int, List<int>>();
            List<AbilityCollectionStatic> AbilityLists =
                StaticDataManager.GetInstance().Filter<AbilityCollectionStatic>(obj => true);
            foreach (AbilityCollectionStatic abilityData in AbilityLists)
            {
                LearntAbility ability = new LearntAbility();
                //add new
                ability.ID = abilityData.Id;
                ability.cost = abilityData.Cost;
                ability.skillType = (SkillType)abilityData.SkillType;
                ability.belongRegionId = abilityData.BelongRegion;
                ability.ImportRegionId = abilityData.ImportRegion;
                ability.pollutionIncrease = abilityData.PollutionIncrease;
                ability.pollutionPopulationModifier = abilityData.PopulationPollutionModifier;
                ability.pollutionExport = abilityData.PollutionExport;
                ability.pollutionExportBonus = abilityData.PollutionExportBonus;
                ability.awarenessOneTurn = abilityData.AwarenessOneTurn;
                ability.awarenessTotal = abilityData.AwarenessTotal;
                ability.profitOneTurn = abilityData.ProfitOneTurn;
                ability.profitTotal = abilityData.ProfitTotal;
                ability.leoReduce = abilityData.LeoReduce;
                ability.affectLink = abilityData.AffectLink;
                ability.UICarbonShow = abilityData.CarbonShow;
                ability.UIProfitShow = abilityData.ProfitShow;
                ability.UIAwarenessShow = abilityData.AwarenessShow;
                ability.comboSkill = abilityData.ComboSkill;
                ability.comboProfit = abilityData.ComboProfit;
                ability.comboCarbon = abilityData.ComboCarbon;
                ability.stopAwarenessTurn = abilityData.StopAwarenessTurn;
                ability.disasterAwarenessReduce = abilityData.ReduceDisasterAwareness;
                ability.researchAwarenessReduce = abilityData.ResearchReduce;
                ability.shelterModify = abilityData.ShelterModify;
                ability.enableAwarenessFollower = abilityData.EnableAwarenessFollower;
                ability.enableCarbonFollower = abilityData.EnableCarbonFollower;
                ability.enableCCSFollower = abilityData.EnableCCSFollower;
                ability.enableSpecialFollower = abilityData.EnableSpecialFollower;
                ability.slowdownLeo = abilityData.SlowdownLeo;
                ability.slowdownFollower = abilityData.SlowdownFollower;
                //initialization for new variables and lists.
                AbilityUIStatic abilityUI = StaticDataManager.GetInstance().Get<AbilityUIStatic>(ability.ID);
                // Three prerequisite slots, where zero means empty. The first pass of
                // _InitUnlockedList checks only the first two slots, while the second pass checks
                // all three.
                ability.UnlockConditions = new List<int>() {abilityUI.PreRequestAbilityId01, abilityUI.PreRequestAbilityId02,abilityUI.PreRequestAbilityId03 };
                ability.ExportRelatedAbilityIds = new List<int>() { abilityUI.DirectExportId01 , abilityUI.DirectExportId02,abilityUI.DirectExportId03 };
                ability.icon = StaticDataManager.GetInstance().Get<AbilityUIStatic>(ability.ID).Icon;
                //method to initialize some variables which may be reset in sequence when loading data.
                ability.Initialize();

                // A repeated id in the static table makes Dictionary.Add throw ArgumentException,
                // and the whole rebuild stops there.
                AbilityDictionary.Add(ability.ID, ability);
                if (!AbilityDictionaryByRegionId.ContainsKey(ability.belongRegionId))
                {
                    AbilityDictionaryByRegionId[ability.belongRegionId] = new List<int>() { ability.ID };
                }
                else
                {
                    AbilityDictionaryByRegionId[ability.belongRegionId].Add(ability.ID);
                }
            }
        }

        /// <summary>
        /// Collect something after an ability is learnt.
        /// <param name="abilityId">ability ID</param>
        /// </summary>
        protected virtual void _AddAbilityStoreInfo(int abilityId)
        {
            // Called once per learn, both live and when replaying learnt ids on load. The per-type
            // aggregates and the region list grow with each call.
            LearntAbility ability = AbilityDictionary[abilityId];
            if (AbilityDictionary[abilityId].skillType == SkillType.PRODUCT)
            {
                // The first ability of a type in a region is copied through CopyAbility, which
                // already scales pollution. Later ones add their own scaled values. Example:
                // pollutionIncrease 4 with carbonModify 0.5 gives 6; adding 2 with carbonModify 0
                // makes it 8.
                if (LearntProductAbilities.ContainsKey(ability.belongRegionId))
                {
                    LearntProductAbilities[ability.belongRegionId].pollutionIncrease +=
                        ability.pollutionIncrease * (1 + ability.carbonModify);
                    LearntProductAbilities[ability.belongRegionId].pollutionPopulationModifier +=
                        ability.pollutionPopulationModifier * (1 + ability.carbonModify);
                    LearntProductAbilities[ability.belongRegionId].UICarbonShow += ability.UICarbonShow;
                    LearntProductAbilities[ability.belongRegionId].UIProfitShow += ability.UIProfitShow;
                    LearntProductAbilities[ability.belongRegionId].UIAwarenessShow += ability.UIAwarenessShow;
                }
                else
                {
                    LearntProductAbilities[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntProductAbilities[ability.belongRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.IMPORT_EXPORT)
            {
                // Import/export abilities are aggregated under the region they import from, so two
                // abilities of different belong regions can share one entry.
                if (LearntImpExpAbilities.ContainsKey(ability.ImportRegionId))
                {
                    LearntImpExpAbilities[ability.ImportRegionId].pollutionIncrease +=
                        ability.pollutionIncrease * (1 + ability.carbonModify);
                    LearntImpExpAbilities[ability.ImportRegionId].pollutionPopulationModifier +=
                        ability.pollutionPopulationModifier * (1 + ability.carbonModify);
                    LearntImpExpAbilities[ability.ImportRegionId].UICarbonShow += ability.UICarbonShow;
                    LearntImpExpAbilities[ability.ImportRegionId].UIProfitShow += ability.UIProfitShow;
                    LearntImpExpAbilities[ability.ImportRegionId].UIAwarenessShow += ability.UIAwarenessShow;
                }
                else
                {
                    LearntImpExpAbilities[ability.ImportRegionId] = new LearntAbility();
                    CopyAbility(LearntImpExpAbilities[ability.ImportRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.RUMOR_LEO)
            {
                if (LearntRumorLeoAbilities.ContainsKey(ability.belongRegionId))
                {
                    LearntRumorLeoAbilities[ability.belongRegionId].leoReduce += ability.leoReduce;
                }
                else
                {
                    LearntRumorLeoAbilities[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntRumorLeoAbilities[ability.belongRegionId], ability);
                }
            }
            //new gameplay
            else if (AbilityDictionary[abilityId].skillType == SkillType.AWARENESS_PREVENT_RISE)
            {
                if (LearntAwarenessPreventRise.ContainsKey(ability.belongRegionId))
                {
                    LearntAwarenessPreventRise[ability.belongRegionId].stopAwarenessTurn += ability.stopAwarenessTurn;
                }
                else
                {
                    LearntAwarenessPreventRise[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntAwarenessPreventRise[ability.belongRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.AWARENESS_PREVENT_DISASTER)
            {
                if (LearntAwarenessPreventDisaster.ContainsKey(ability.belongRegionId))
                {
                    LearntAwarenessPreventDisaster[ability.belongRegionId].disasterAwarenessReduce += ability.disasterAwarenessReduce;
                }
                else
                {
                    LearntAwarenessPreventDisaster[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntAwarenessPreventDisaster[ability.belongRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.AWARENESS_REDUCE)
            {
                if (LearntAwarenessReduce.ContainsKey(ability.belongRegionId))
                {
                    LearntAwarenessReduce[ability.belongRegionId].researchAwarenessReduce += ability.researchAwarenessReduce;
                }
                else
                {
                    LearntAwarenessReduce[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntAwarenessReduce[ability.belongRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.RUMOR_SLOWDOWN_LEO)
            {
                if (LearntRumorSlowdownLeo.ContainsKey(ability.belongRegionId))
                {
                    LearntRumorSlowdownLeo[ability.belongRegionId].slowdownLeo += ability.slowdownLeo;
                    LearntRumorSlowdownLeo[ability.belongRegionId].slowdownFollower += ability.slowdownFollower;
                    // The follower flags combine as OR: once any contributing ability has a flag
                    // set to 1, the aggregate keeps it at 1.
                    if (ability.enableCarbonFollower == 1)
                        LearntRumorSlowdownLeo[ability.belongRegionId].enableCarbonFollower = 1;
                    if (ability.enableAwarenessFollower == 1)
                        LearntRumorSlowdownLeo[ability.belongRegionId].enableAwarenessFollower = 1;
                    if (ability.enableCCSFollower == 1)
                        LearntRumorSlowdownLeo[ability.belongRegionId].enableCCSFollower = 1;
                    if (ability.enableSpecialFollower == 1)
                        LearntRumorSlowdownLeo[ability.belongRegionId].enableSpecialFollower = 1;
                }
                else
                {
                    LearntRumorSlowdownLeo[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntRumorSlowdownLeo[ability.belongRegionId], ability);
                }
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.SHELTER_MODIFY)
            {
                if (LearntShelterModify.ContainsKey(ability.belongRegionId))
                {
                    LearntShelterModify[ability.belongRegionId].shelterModify += ability.shelterModify;
                }
                else
                {
                    LearntShelterModify[ability.belongRegionId] = new LearntAbility();
                    CopyAbility(LearntShelterModify[ability.belongRegionId], ability);
                }
            }

            // Every learnt ability is listed under its belong region, whatever its skill type.
            if (!LearntAbilityDictionary.ContainsKey(ability.belongRegionId))
            {
                LearntAbilityDictionary[ability.belongRegionId] = new List<int>() { ability.ID };
            }
            else
            {
                LearntAbilityDictionary[ability.belongRegionId].Add(ability.ID);
            }
        }

        /// <summary>
        /// Copies the identity, region, effect and UI fields, with pollution scaled by (1 +
        /// carbonModify). Cost, combo fields, icon and the prerequisite and export lists are not
        /// copied onto the aggregate.
        /// </summary>
        protected void CopyAbility(LearntAbility newAbility, LearntAbility baseAbility)
        {
            newAbility.ID = baseAbility.ID;
            newAbility.skillType = baseAbility.skillType;
            newAbility.belongRegionId = baseAbility.belongRegionId;
            newAbility.ImportRegionId = baseAbility.ImportRegionId;
            newAbility.pollutionIncrease = baseAbility.pollutionIncrease * (1 + baseAbility.carbonModify);
            newAbility.pollutionPopulationModifier = baseAbility.pollutionPopulationModifier * (1 + baseAbility.carbonModify);
            newAbility.pollutionExport = baseAbility.pollutionExport;
            newAbility.pollutionExportBonus = baseAbility.pollutionExportBonus;
            newAbility.awarenessOneTurn = baseAbility.awarenessOneTurn;
            newAbility.awarenessTotal = baseAbility.awarenessTotal;
            newAbility.profitOneTurn = baseAbility.profitOneTurn;
            newAbility.profitTotal = baseAbility.profitTotal;
            newAbility.leoReduce = baseAbility.leoReduce;
            newAbility.stopAwarenessTurn = baseAbility.stopAwarenessTurn;
            newAbility.disasterAwarenessReduce = baseAbility.disasterAwarenessReduce;
            newAbility.researchAwarenessReduce = baseAbility.researchAwarenessReduce;
            newAbility.shelterModify = baseAbility.shelterModify;
            newAbility.enableAwarenessFollower = baseAbility.enableAwarenessFollower;
            newAbility.enableCarbonFollower = baseAbility.enableCarbonFollower;
            newAbility.enableCCSFollower = baseAbility.enableCCSFollower;
            newAbility.enableSpecialFollower = baseAbility.enableSpecialFollower;
            newAbility.slowdownLeo = baseAbility.slowdownLeo;
            newAbility.slowdownFollower = baseAbility.slowdownFollower;
            newAbility.UICarbonShow = baseAbility.UICarbonShow;
            newAbility.UIProfitShow = baseAbility.UIProfitShow;
            newAbility.UIAwarenessShow = baseAbility.UIAwarenessShow;
        }

        /// <summary>
        /// Remove something from store sources after an ability is degenerated.
        /// <param name="abilityId">ability ID</param>
        /// </summary>
        protected virtual void _RemoveAbilityFromSources(int abilityId)
        {
            // Expects the aggregates that _AddAbilityStoreInfo created for this id to exist, so
            // the dictionary lookups below find their entries.
            LearntAbility ability = AbilityDictionary[abilityId];

            if (ability.skillType == SkillType.PRODUCT)
            {
                // Subtracts the same scaled amounts that were added, provided carbonModify has not
                // changed since the ability was learnt.
                LearntProductAbilities[ability.belongRegionId].pollutionIncrease -= ability.pollutionIncrease * (1 + ability.carbonModify);
                LearntProductAbilities[ability.belongRegionId].pollutionPopulationModifier -= ability.pollutionPopulationModifier * (1 + ability.carbonModify);
            }
            else if (ability.skillType == SkillType.IMPORT_EXPORT)
            {
                // The entry is dropped outright, not reduced, even if other learnt abilities
                // import from the same region.
                LearntImpExpAbilities.Remove(ability.ImportRegionId);
            }
            else if (ability.skillType == SkillType.RUMOR_LEO)
            {
                LearntRumorLeoAbilities[ability.belongRegionId].leoReduce -= ability.leoReduce;
            }
            // Removes only the first occurrence of the id from its region's list.
            LearntAbilityDictionary[ability.belongRegionId].Remove(abilityId);
        }

        /// <summary>
        /// Besides rebuilding the aggregates, this is where GenerateIncrease is reloaded from the
        /// global table, so it must run on every Reset and load.
        /// </summary>
        private void _InitLearntAbilities()
        {
            // The aggregates are rebuilt from the learnt ids, so they start empty. After a Reset
            // the list is empty, so this loop only does work when called from Deserialize.
            LearntProductAbilities.Clear();
            LearntImpExpAbilities.Clear();
            LearntRumorAwarenessAbilities.Clear();
            LearntRumorLeoAbilities.Clear();
            LearntAwarenessPreventRise.Clear();
            LearntAwarenessPreventDisaster.Clear();
            LearntAwarenessReduce.Clear();
            LearntRumorSlowdownLeo.Clear();
            LearntShelterModify.Clear();
            LearntAbilityDictionary.Clear();
            // Replays each learnt id in learn order, with no cost or counter change, so the
            // aggregates match what the same learns built live.
            foreach (int abilityId in LearntAbilities)
            {
                _AddAbilityStoreInfo(abilityId);
            }

            //Initialize the ability data set up
            GenerateIncrease = StaticDataManager.GetInstance().Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine).AbilityPointIncreaseValue;
        }

        #endregion

        #region ISerializableData implementation

        /// <summary>
        /// Save keys are the ordinal numbers of these members, turned into strings. Reordering or
        /// inserting members would make older saves load the wrong items.
        /// </summary>
        private enum SaveLoadItem
        {
            LEARNTABILITIES,
            GENERATETIMEDIC,
            DEGENERATETIMEDIC,
            ISFIRSTABILITYLEARNED
        }

        /// <summary>
        /// Turns a member into its ordinal as a string, for example ISFIRSTABILITYLEARNED becomes
        /// "3".
        /// </summary>
        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        /// <summary>
        /// Produces plain lists and dictionaries of primitives: the learnt ids as a list, each
        /// counter as a list of {K, V} pairs, and the flag as a bool.
        /// </summary>
        public virtual Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            {
                List<object> objectList = new List<object>();
                for (int i = 0; i < this.LearntAbilities.Count; i++)
                {
                    objectList.Add(this.LearntAbilities[i]);
                }

                data[T(SaveLoadItem.LEARNTABILITIES)] = objectList;
            }

            {
                List<object> objectList = new List<object>();
                // Each region becomes a pair with the short key as a string under "K" and the
                // count under "V"; Deserialize parses "K" back with Convert.ToInt16.
                foreach (var item in GenerateTimeDic)
                {
                    Dictionary<string, object> dicTemp = new Dictionary<string, object>();
                    dicTemp["K"] = item.Key.ToString();
                    dicTemp["V"] = item.Value;
                    objectList.Add(dicTemp);
                }
                data[T(SaveLoadItem.GENERATETIMEDIC)] = objectList;
            }

            {
                List<object> objectList = new List<object>();
                foreach (var item in DegenerateTimeDic)
                {
                    Dictionary<string, object> dicTemp = new Dictionary<string, object>();
                    dicTemp["K"] = item.Key.ToString();
                    dicTemp["V"] = item.Value;
                    objectList.Add(dicTemp);
                }
                data[T(SaveLoadItem.DEGENERATETIMEDIC)] = objectList;
            }

            // Saved so a loaded game does not repeat the first-skill coin handling.
            data[T(SaveLoadItem.ISFIRSTABILITYLEARNED)] = this._isFirstAbilityLearned;
            return data;
        }

        /// <summary>
        /// Replaces the learnt list and both counters with the saved values, then rebuilds all
        /// derived tables from them.
        /// </summary>
        public virtual void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            this.LearntAbilities.Clear();
            this.UnlockedAbilities.Clear();
            this.GenerateTimeDic.Clear();
            this.DegenerateTimeDic.Clear();
            {
                // If the stored value is not a List<object>, the cast gives null and the loop adds
                // nothing.
                List<object> objectList = data[T(SaveLoadItem.LEARNTABILITIES)] as List<object>;
                for (int i = 0; objectList != null && i < objectList.Count; i++)
                {
                    this.LearntAbilities.Add(Convert.ToInt32(objectList[i]));
                }
            }

            {
                List<object> objectList = data[T(SaveLoadItem.GENERATETIMEDIC)] as List<object>;
                for (int i = 0; objectList != null && i < objectList.Count; i++)
                {
                    Dictionary<string,object> dicTemp = objectList[i] as Dictionary<string, object>;
                    // Convert accepts any boxed numeric type or numeric string, so a loader that
                    // produces long or double values still parses.
                    short key = Convert.ToInt16(dicTemp["K"]);
                    int value = Convert.ToInt32(dicTemp["V"]);
                    GenerateTimeDic[key] = value;
                }
            }

            {
                List<object> objectList = data[T(SaveLoadItem.DEGENERATETIMEDIC)] as List<object>;
                for (int i = 0; objectList != null && i < objectList.Count; i++)
                {
                    Dictionary<string, object> dicTemp = objectList[i] as Dictionary<string, object>;
                    short key = Convert.ToInt16(dicTemp["K"]);
                    int value = Convert.ToInt32(dicTemp["V"]);
                    DegenerateTimeDic[key] = value;
                }
            }

            // The stored value goes through Convert.ToBoolean, so it can be any convertible value,
            // not only a bool.
            this._isFirstAbilityLearned = Convert.ToBoolean(data[T(SaveLoadItem.ISFIRSTABILITYLEARNED)]);
            // The same rebuild order as Reset, run after LearntAbilities is filled so unlocks and
            // aggregates reflect the loaded learns.
            _InitAbilityDic();
            _InitUnlockedList();
            _InitLearntAbilities();
            // The rebuilt table holds no world reaction modifiers; the loaded reactions put back
            // their prices, carbon and bans at once, not at the next month.
            WorldManager.Instance.ApplyReactionModifiers();
        }
        #endregion
    }
}
