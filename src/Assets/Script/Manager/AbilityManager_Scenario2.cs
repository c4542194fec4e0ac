/*
 * Keeps the second scenario's learnt abilities in two forms: the base class's set of learnt ids,
 * and per-category totals keyed by disaster type that sum each learnt ability's effect values.
 * _InitAbilityDic builds AbilityDictionary from static table rows, and every other method looks
 * abilities up there by id. Learning goes through _AddAbility, which charges the derived price and
 * folds the ability into its category total through _AddAbilityStoreInfo. Unlearning goes through
 * _RemoveAbility, which subtracts the effects and calls IncreaseDFP with DegenerateDFP.
 * GetDamageShow, GetSpreadShow and GetAwarenessShow read the totals, and Reset clears them.
 */
using System.Collections.Generic;
using Assets.Script.Data;
using UnityEngine;

namespace Assets.Script.Manager
{
    public class AbilityManager_Scenario2 : AbilityManager
    {
        /// <summary>
        /// One accumulator per disaster type for SECONDARY_DISASTER abilities; its TriggerChanceUp,
        /// SpreadInRegion and three Show fields are sums over every learnt ability of that type,
        /// filled by _AddAbilityStoreInfo.
        /// </summary>
        public Dictionary<Skill.EDisasterType, LearntAbility> LearntSecondaryDisasterAbilities = new Dictionary<Skill.EDisasterType, LearntAbility>();
        /// <summary>
        /// Per-type sums for COMMON_DISASTER abilities, covering IncreaseDamage, IncreaseDuration,
        /// IncreaseSpreadRange, IncreaseCarbon, ReduceAwareness, UnlockReturnToken,
        /// ReduceCcsProgression and the Show fields.
        /// </summary>
        public Dictionary<Skill.EDisasterType, LearntAbility> LearntCommonDisasterAbilities = new Dictionary<Skill.EDisasterType, LearntAbility>();
        /// <summary>
        /// Per-type sums for WAR abilities: ReduceWarThreshold, UnlockAutoWar and the Show fields.
        /// </summary>
        public Dictionary<Skill.EDisasterType, LearntAbility> LearntWarDisasterAbilities = new Dictionary<Skill.EDisasterType, LearntAbility>();
        /// <summary>
        /// Per-type sums for UNLOCK_KEYBLOCK abilities; only the three Show fields are accumulated
        /// here.
        /// </summary>
        public Dictionary<Skill.EDisasterType, LearntAbility> LearntUnlockBlockAbilities = new Dictionary<Skill.EDisasterType, LearntAbility>(); // unlock key block
        /// <summary>
        /// UnlockBlockGroup values of learnt UNLOCK_KEYBLOCK abilities; a group appears once
        /// however many learnt abilities share it.
        /// </summary>
        [HideInInspector] public HashSet<int> LearntUnlockKeyblockLevelList = new HashSet<int>();

        /// <summary>
        /// Clears the scenario's own totals and group set before the base reset, so no per-type sum
        /// carries into the next run.
        /// </summary>
        public override void Reset()
        {
            LearntSecondaryDisasterAbilities.Clear();
            LearntCommonDisasterAbilities.Clear();
            LearntWarDisasterAbilities.Clear();
            LearntUnlockBlockAbilities.Clear();
            LearntUnlockKeyblockLevelList.Clear();
            base.Reset();
        }
        public override int GetCost(int abilityId)
        {
            int ret = 0;
            // The indexer throws KeyNotFoundException for an id not loaded by _InitAbilityDic; the
            // same holds for every AbilityDictionary lookup in this class.
            LearntAbility ability = AbilityDictionary[abilityId];
            if (!LearntAbilities.Contains(abilityId))
            {
                // Price of an unlearnt ability: cost scaled by 1 + costPercent, rounded with
                // Mathf.RoundToInt, then costModify added; e.g. cost 10, costPercent 0.3 and
                // costModify 2 give 13 + 2 = 15. CanGenerate and _AddAbility repeat this formula
                // and must change with it.
                ret = Mathf.RoundToInt(ability.cost * (1f + ability.costPercent)) + ability.costModify;
            }
            else
            {
                // For a learnt ability the result is the negation of DegenerateDFP, the same
                // amount _RemoveAbility passes to IncreaseDFP, so one method reports both the
                // learning and the unlearning price.
                ret = -DegenerateDFP;
            }
            return ret;

        }
        public override int GetOriginalCost(int abilityId)
        {
            int ret = 0;
            LearntAbility ability = AbilityDictionary[abilityId];
            if (!LearntAbilities.Contains(abilityId))
            {
                // The raw table cost, ignoring costPercent and costModify; learnt abilities get
                // the same negated DegenerateDFP as in GetCost.
                ret = ability.cost;
            }
            else
            {
                ret = -DegenerateDFP;
            }
            return ret;

        }
        /// <summary>
        /// Checks affordability with GetCost's formula but does not look at LearntAbilities, so it
        /// gives the learning-price answer even for an id already learnt.
        /// </summary>
        public override bool CanGenerate(int abilityId)
        {
            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];

            cost = Mathf.RoundToInt(ability.cost * (1f + ability.costPercent)) + ability.costModify;
            return cost <= DarkForceManager.Instance.DarkForcePoints;
        }
        public override bool IsRefreshIconForDestroyedRegion(Plugin.Models.AbilityCollectionStatic abilityTable, int ID)
        {
            // In this scenario no ability ever asks for an icon refresh when a region is
            // destroyed.
            return false;
        }
        public override bool CanDegenerate(int abilityId)
        {
            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];

            cost = DegenerateDFP;

            // Passes when the negated DegenerateDFP does not exceed DarkForcePoints; e.g. a
            // DegenerateDFP of -5 needs at least 5 points.
            return -cost <= DarkForceManager.Instance.DarkForcePoints;
        }

        /// <summary>
        /// Adds the type's DamageShow across all four category dictionaries, so a type learnt in
        /// several categories shows their combined value and a type absent from all gives 0.
        /// Entries must be LearntAbilityDisaster or the casts throw InvalidCastException.
        /// </summary>
        public float GetDamageShow(Skill.EDisasterType type)
        {
            float ret = 0;

            if (LearntCommonDisasterAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntCommonDisasterAbilities[type]).DamageShow;
            }
            if (LearntSecondaryDisasterAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[type]).DamageShow;
            }
            if (LearntWarDisasterAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntWarDisasterAbilities[type]).DamageShow;
            }
            if (LearntUnlockBlockAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntUnlockBlockAbilities[type]).DamageShow;
            }

            return ret;
        }

        /// <summary>
        /// Same summation as GetDamageShow, over the SpreadShow totals.
        /// </summary>
        public float GetSpreadShow(Skill.EDisasterType type)
        {
            float ret = 0;
            if(LearntCommonDisasterAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntCommonDisasterAbilities[type]).SpreadShow;
            }
            if (LearntSecondaryDisasterAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[type]).SpreadShow;
            }
            if (LearntWarDisasterAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntWarDisasterAbilities[type]).SpreadShow;
            }
            if (LearntUnlockBlockAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntUnlockBlockAbilities[type]).SpreadShow;
            }
            return ret;
        }

        /// <summary>
        /// Same summation as GetDamageShow, over the AwarenessShow totals.
        /// </summary>
        public float GetAwarenessShow(Skill.EDisasterType type)
        {
            float ret = 0;
            if (LearntCommonDisasterAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntCommonDisasterAbilities[type]).AwarenessShow;
            }
            if (LearntSecondaryDisasterAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[type]).AwarenessShow;
            }
            if (LearntWarDisasterAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntWarDisasterAbilities[type]).AwarenessShow;
            }
            if (LearntUnlockBlockAbilities.ContainsKey(type))
            {
                ret += ((LearntAbilityDisaster)LearntUnlockBlockAbilities[type]).AwarenessShow;
            }

            return ret;
        }

        /// <summary>
        /// Unlearning order: the id leaves LearntAbilities, its effects are subtracted from the
        /// per-type totals, _InitUnlockedList runs with both already updated, and only then is
        /// IncreaseDFP called with DegenerateDFP.
        /// </summary>
        protected override void _RemoveAbility(int abilityId)
        {
            LearntAbilities.Remove(abilityId);

            _RemoveAbilityFromSources(abilityId);

            _InitUnlockedList();

            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];
            cost = DegenerateDFP;
            DarkForceManager.Instance.IncreaseDFP(cost);

        }
        /// <summary>
        /// With isCost false the ability is learnt and its effects counted without any DecreaseDFP
        /// call; otherwise the price is charged after the totals are updated.
        /// </summary>
        protected override void _AddAbility(int abilityId, bool isCost = true)
        {
            LearntAbilities.Add(abilityId);
            _AddAbilityStoreInfo(abilityId);
            _InitUnlockedList();

            int cost = 0;
            LearntAbility ability = AbilityDictionary[abilityId];
            // The price is computed directly rather than through GetCost, because LearntAbilities
            // already contains the id here and GetCost would return the negated DegenerateDFP
            // instead.
            cost = Mathf.RoundToInt(ability.cost * (1f + ability.costPercent)) + ability.costModify;

            if (isCost) { DarkForceManager.Instance.DecreaseDFP(cost); }
        }

        /// <summary>
        /// Replaces AbilityDictionary with a new dictionary on each call, dropping every earlier
        /// ability instance.
        /// </summary>
        protected override void _InitAbilityDic()
        {
            AbilityDictionary = new Dictionary<int, LearntAbility>();

            // The predicate accepts every row, so all ability rows are loaded.
            var colletion = Plugin.Utilities.Singleton<Plugin.StaticSync.StaticDataManager>.GetInstance().Filter<Plugin.Models.AbilityCollectionStatic>(
                obj => true
                );

            foreach (var abilityRow in colletion)
            {
                // Every entry is created as LearntAbilityDisaster, which is what lets the as-casts
                // and explicit casts elsewhere in this class succeed.
                var ability = new LearntAbilityDisaster();
                ability.Initialize();
                ability.ID = abilityRow.Id;
                ability.cost = abilityRow.Cost;
                // Integer columns become enums by direct cast; a value that matches no enum member
                // is kept as it is.
                ability.skillType = (SkillType)abilityRow.SkillType;
                ability.AffectDisasterType = (Skill.EDisasterType)abilityRow.AffectDisasterType;
                ability.UnlockBlockGroup = abilityRow.UnlockBlockGroup;
                ability.TriggerChanceUp = abilityRow.TriggerChanceUp;
                ability.SpreadInRegion = abilityRow.SpreadInRegion;
                ability.IncreaseDamage = abilityRow.IncreaseDamage;
                ability.IncreaseDuration = abilityRow.IncreaseDuration;    
                ability.IncreaseSpreadRange = abilityRow.IncreaseSpreadRange;
                ability.IncreaseCarbon = abilityRow.IncreaseCarbon;
                ability.ReduceAwareness = abilityRow.ReduceAwareness;
                ability.UnlockReturnToken = abilityRow.UnlockReturnToken;
                ability.ReduceCcsProgression = abilityRow.ReduceCcsProgression;
                ability.ReduceWarThreshold = abilityRow.ReduceWarThreshold;
                ability.UnlockAutoWar = abilityRow.UnlockAutoWar;
                ability.DamageShow = abilityRow.DamageShow;
                ability.SpreadShow = abilityRow.SpreadShow;
                ability.AwarenessShow = abilityRow.AwarenessShow;

                // The UI row is fetched with the ability's own id, so ability and UI tables are
                // matched by id.
                var Ability_UI = Plugin.Utilities.Singleton<Plugin.StaticSync.StaticDataManager>.GetInstance().Get<Plugin.Models.AbilityUIStatic>(ability.ID);

                // Prerequisite and export lists always hold exactly three entries, in column
                // order.
                ability.UnlockConditions = new List<int>
                {
                    Ability_UI.PreRequestAbilityId01,
                    Ability_UI.PreRequestAbilityId02,
                    Ability_UI.PreRequestAbilityId03
                };
                ability.ExportRelatedAbilityIds = new List<int>
                {
                    Ability_UI.DirectExportId01,
                    Ability_UI.DirectExportId02,
                    Ability_UI.DirectExportId03
                };
                ability.icon = Plugin.Utilities.Singleton<Plugin.StaticSync.StaticDataManager>.GetInstance().Get<Plugin.Models.AbilityUIStatic>(ability.ID).Icon;


                // Dictionary.Add throws ArgumentException if two rows share an Id.
                AbilityDictionary.Add(ability.ID, ability);
            }
        }

        /// <summary>
        /// Folds one ability into its category's accumulator for its AffectDisasterType, creating
        /// an empty LearntAbilityDisaster on first use; each category sums its own fields plus the
        /// three Show values. Example: two COMMON_DISASTER abilities for the same type with
        /// DamageShow 5 and 3 leave that type's common entry at 8. A skillType other than the four
        /// handled here changes nothing.
        /// </summary>
        protected override void _AddAbilityStoreInfo(int abilityId)
        {
            LearntAbilityDisaster ability = AbilityDictionary[abilityId] as LearntAbilityDisaster;
            Skill.EDisasterType disasterType = ability.AffectDisasterType;

            if (AbilityDictionary[abilityId].skillType == SkillType.COMMON_DISASTER)
            {
                if (!LearntCommonDisasterAbilities.ContainsKey(disasterType))
                {
                    LearntCommonDisasterAbilities.Add(disasterType, new LearntAbilityDisaster());
                }
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[disasterType]).IncreaseDamage += ability.IncreaseDamage;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[disasterType]).IncreaseDuration += ability.IncreaseDuration;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[disasterType]).IncreaseSpreadRange += ability.IncreaseSpreadRange;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[disasterType]).IncreaseCarbon += ability.IncreaseCarbon;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[disasterType]).ReduceAwareness += ability.ReduceAwareness;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[disasterType]).UnlockReturnToken += ability.UnlockReturnToken;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[disasterType]).ReduceCcsProgression += ability.ReduceCcsProgression;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[disasterType]).DamageShow += ability.DamageShow;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[disasterType]).SpreadShow += ability.SpreadShow;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[disasterType]).AwarenessShow += ability.AwarenessShow;
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.SECONDARY_DISASTER)
            {
                if (!LearntSecondaryDisasterAbilities.ContainsKey(disasterType))
                {
                    LearntSecondaryDisasterAbilities.Add(disasterType, new LearntAbilityDisaster());
                }
                ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[disasterType]).TriggerChanceUp += ability.TriggerChanceUp;
                ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[disasterType]).SpreadInRegion += ability.SpreadInRegion;
                ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[disasterType]).DamageShow += ability.DamageShow;
                ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[disasterType]).SpreadShow += ability.SpreadShow;
                ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[disasterType]).AwarenessShow += ability.AwarenessShow;
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.UNLOCK_KEYBLOCK)
            {
                // The block group is recorded once in LearntUnlockKeyblockLevelList, while the
                // ability's Show values are still summed per disaster type in
                // LearntUnlockBlockAbilities.
                int level = ability.UnlockBlockGroup;
                if (!LearntUnlockKeyblockLevelList.Contains(level))
                {
                    LearntUnlockKeyblockLevelList.Add(level);
                }
                if (!LearntUnlockBlockAbilities.ContainsKey(disasterType))
                {
                    LearntUnlockBlockAbilities.Add(disasterType, new LearntAbilityDisaster());
                }
                ((LearntAbilityDisaster)LearntUnlockBlockAbilities[disasterType]).DamageShow += ability.DamageShow;
                ((LearntAbilityDisaster)LearntUnlockBlockAbilities[disasterType]).SpreadShow += ability.SpreadShow;
                ((LearntAbilityDisaster)LearntUnlockBlockAbilities[disasterType]).AwarenessShow += ability.AwarenessShow;
            }
            else if (AbilityDictionary[abilityId].skillType == SkillType.WAR)
            {
                if (!LearntWarDisasterAbilities.ContainsKey(disasterType))
                {
                    LearntWarDisasterAbilities.Add(disasterType, new LearntAbilityDisaster());
                }
                ((LearntAbilityDisaster)LearntWarDisasterAbilities[disasterType]).ReduceWarThreshold += ability.ReduceWarThreshold;
                ((LearntAbilityDisaster)LearntWarDisasterAbilities[disasterType]).UnlockAutoWar += ability.UnlockAutoWar;
                ((LearntAbilityDisaster)LearntWarDisasterAbilities[disasterType]).DamageShow += ability.DamageShow;
                ((LearntAbilityDisaster)LearntWarDisasterAbilities[disasterType]).SpreadShow += ability.SpreadShow;
                ((LearntAbilityDisaster)LearntWarDisasterAbilities[disasterType]).AwarenessShow += ability.AwarenessShow;
            }
        }

        /// <summary>
        /// Subtracts the category fields listed below from the ability's per-type entry. The
        /// dictionaries are indexed directly, so that entry must already exist, which holds for any
        /// id learnt earlier through _AddAbility.
        /// </summary>
        protected override void _RemoveAbilityFromSources(int abilityId)
        {
            LearntAbilityDisaster ability = AbilityDictionary[abilityId] as LearntAbilityDisaster;

            if (ability.skillType == SkillType.UNLOCK_KEYBLOCK)
            {
                bool groupStillLearnt = false;
                foreach (int learntId in LearntAbilities)
                {
                    LearntAbilityDisaster learnt = AbilityDictionary[learntId] as LearntAbilityDisaster;
                    if (learnt.skillType == SkillType.UNLOCK_KEYBLOCK && learnt.UnlockBlockGroup == ability.UnlockBlockGroup)
                    {
                        groupStillLearnt = true;
                        break;
                    }
                }
                if (!groupStillLearnt)
                {
                    // HashSet.Remove returns false without error when the group is absent.
                    LearntUnlockKeyblockLevelList.Remove(ability.UnlockBlockGroup);
                }
                ((LearntAbilityDisaster)LearntUnlockBlockAbilities[ability.AffectDisasterType]).DamageShow -= ability.DamageShow;
                ((LearntAbilityDisaster)LearntUnlockBlockAbilities[ability.AffectDisasterType]).SpreadShow -= ability.SpreadShow;
                ((LearntAbilityDisaster)LearntUnlockBlockAbilities[ability.AffectDisasterType]).AwarenessShow -= ability.AwarenessShow;
            }
            else if (ability.skillType == SkillType.SECONDARY_DISASTER)
            {
                ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[ability.AffectDisasterType]).TriggerChanceUp -= ability.TriggerChanceUp;
                ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[ability.AffectDisasterType]).SpreadInRegion -= ability.SpreadInRegion;
                ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[ability.AffectDisasterType]).DamageShow -= ability.DamageShow;
                ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[ability.AffectDisasterType]).SpreadShow -= ability.SpreadShow;
                ((LearntAbilityDisaster)LearntSecondaryDisasterAbilities[ability.AffectDisasterType]).AwarenessShow -= ability.AwarenessShow;
            }
            else if (ability.skillType == SkillType.COMMON_DISASTER)
            {
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[ability.AffectDisasterType]).IncreaseDamage -= ability.IncreaseDamage;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[ability.AffectDisasterType]).IncreaseDuration -= ability.IncreaseDuration;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[ability.AffectDisasterType]).IncreaseSpreadRange -= ability.IncreaseSpreadRange;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[ability.AffectDisasterType]).IncreaseCarbon -= ability.IncreaseCarbon;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[ability.AffectDisasterType]).ReduceAwareness -= ability.ReduceAwareness;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[ability.AffectDisasterType]).UnlockReturnToken -= ability.UnlockReturnToken;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[ability.AffectDisasterType]).ReduceCcsProgression -= ability.ReduceCcsProgression;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[ability.AffectDisasterType]).DamageShow -= ability.DamageShow;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[ability.AffectDisasterType]).SpreadShow -= ability.SpreadShow;
                ((LearntAbilityDisaster)LearntCommonDisasterAbilities[ability.AffectDisasterType]).AwarenessShow -= ability.AwarenessShow;
            }
            else if (ability.skillType == SkillType.WAR)
            {
                ((LearntAbilityDisaster)LearntWarDisasterAbilities[ability.AffectDisasterType]).ReduceWarThreshold -= ability.ReduceWarThreshold;
                ((LearntAbilityDisaster)LearntWarDisasterAbilities[ability.AffectDisasterType]).UnlockAutoWar -= ability.UnlockAutoWar;
                ((LearntAbilityDisaster)LearntWarDisasterAbilities[ability.AffectDisasterType]).DamageShow -= ability.DamageShow;
                ((LearntAbilityDisaster)LearntWarDisasterAbilities[ability.AffectDisasterType]).SpreadShow -= ability.SpreadShow;
                ((LearntAbilityDisaster)LearntWarDisasterAbilities[ability.AffectDisasterType]).AwarenessShow -= ability.AwarenessShow;
            }
        }

        /// <summary>
        /// Adds no scenario-specific keys to the map the base class builds.
        /// </summary>
        public override Dictionary<string, object> Serialize(SaveLoad.SerializationContext context)
        {
            var baseMap = base.Serialize(context);
            return baseMap;
        }

        /// <summary>
        /// Restores only what the base class reads from data. The scenario's own totals and group
        /// set are cleared first, as the base rebuilds them from the learnt ids.
        /// </summary>
        public override void Deserialize(SaveLoad.SerializationContext context, Utilities.CWDictionary<string, object> data)
        {
            LearntSecondaryDisasterAbilities.Clear();
            LearntCommonDisasterAbilities.Clear();
            LearntWarDisasterAbilities.Clear();
            LearntUnlockBlockAbilities.Clear();
            LearntUnlockKeyblockLevelList.Clear();
            base.Deserialize(context, data);
        }
    }
}
