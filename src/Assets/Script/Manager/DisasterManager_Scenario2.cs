/*
 * Scenario 2 overrides of the disaster manager that fold the player's learnt disaster abilities
 * into disaster rules. Each query looks up a disaster type in the common or war ability table of
 * AbilityManager_Scenario2 and reads one field of its LearntAbilityDisaster entry. When nothing is
 * learnt it returns a neutral value (0, 1 or false). The results adjust carbon, spread range,
 * damage, lifetime, token return and war triggering, and debris flows also shave every region's
 * RegionBioResearchPoints. It also builds scenario 2 cluster data and attaches the HUD VFX
 * managers, including one for dark force points.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.World;
using Assets.Script.Data;
using Assets.Script.Skill;
using Assets.Script.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Assets.Script.Manager
{
    /// <summary>
    /// 情景2的disaster manager
    /// </summary>
    public class DisasterManager_Scenario2 : DisasterManager
    {
        /// <summary>
        /// Only debris flows take effect. Each region loses the fraction ReduceCCSBySkills of its
        /// current points, e.g. 200 points with a fraction of 0.1 leaves 180. Because the cut is
        /// proportional, repeated debris flows shrink the value step by step rather than by a fixed
        /// amount.
        /// </summary>
        public override void UpdateCCSReduceByDisaster(EDisasterType type)
        {                 
            if (type != EDisasterType.DEBRISFLOW)
            {
                return;
            }

            foreach (var kv in WorldManager.Instance.GetRegionDictionary())
            {
                kv.Value.RegionBioResearchPoints -= kv.Value.RegionBioResearchPoints * WorldManager.Instance.ReduceCCSBySkills;
            }
        }

        //获取随着技能增加的碳排量
        public override float IncreaseCarbonBySkills(EDisasterType disasterType)
        {
            // Stays 0 when no common ability is learnt for this type.
            float increaseCarbon = 0;

            if ((AbilityManager.Instance as AbilityManager_Scenario2).LearntCommonDisasterAbilities.ContainsKey(disasterType))
            {
                increaseCarbon = ((AbilityManager.Instance as AbilityManager_Scenario2).LearntCommonDisasterAbilities[disasterType] as
                    LearntAbilityDisaster).IncreaseCarbon;
            }

            return increaseCarbon;
        }

        /// <summary>
        /// A war triggers only when the city exists, is still alive and its health has fallen below
        /// its vulnerable health scaled by the learnt ReduceWarThreshold. With no learnt war
        /// ability the scale stays 0, so no living city qualifies. With a threshold of 0.5 and
        /// vulnerable health 80, a city triggers below 40.
        /// </summary>
        public override bool CheckVulnerableHPForWar(int cityId)
        {
            bool isTrigger = false;

            SourceNode node = WorldManager.Instance.GetSourceNode(cityId);

            if (node != null && node.CityHealthPoint > 0)
            {
                float reduceWarThreshold = 0;

                if ((AbilityManager.Instance as AbilityManager_Scenario2).LearntWarDisasterAbilities.ContainsKey(EDisasterType.WAR))
                {
                    LearntAbilityDisaster learntAbilityData = (AbilityManager.Instance as AbilityManager_Scenario2).LearntWarDisasterAbilities[EDisasterType.WAR] as
                        LearntAbilityDisaster;

                    reduceWarThreshold = learntAbilityData.ReduceWarThreshold;
                }

                if (node.CityHealthPoint < node.CityVulnerableHealthPoint * reduceWarThreshold)
                {
                    isTrigger = true;
                }
            }

            return isTrigger;
        }
             
        /// <summary>
        /// Takes the first static table row matching the disaster id and stage and adds the learnt
        /// IncreaseDuration, e.g. a LifeTime of 10 with +3 gives 13. When no row matches the result
        /// is 0, and any learnt bonus is ignored.
        /// </summary>
        public override int GetDisasterLifeTime(EDisasterType disasterType, int stage)
        {
            int lifetime = 0;

            List<DisasterTableStatic> disasterInfos = StaticDataManager.Instance.Filter<DisasterTableStatic>(table =>
            {
                return table.DisasterId == (int)disasterType && table.DisasterStage == (int)stage;
            });

            if (disasterInfos.Count > 0)
            {
                int increaseDuration = 0;

                if ((AbilityManager.Instance as AbilityManager_Scenario2).LearntCommonDisasterAbilities.ContainsKey(disasterType))
                {
                    increaseDuration = ((AbilityManager.Instance as AbilityManager_Scenario2).LearntCommonDisasterAbilities[disasterType] as
                        LearntAbilityDisaster).IncreaseDuration;
                }

                lifetime = disasterInfos[0].LifeTime + increaseDuration;
            }

            return lifetime;
        }

        //是否能自动触发战争
        public override bool IsAutoTriggerWar()
        {
            // True only when the learnt war ability has UnlockAutoWar above zero; any positive
            // value counts the same.
            bool isTrigger = false;

            if ((AbilityManager.Instance as AbilityManager_Scenario2).LearntWarDisasterAbilities.ContainsKey(EDisasterType.WAR))
            {
                LearntAbilityDisaster learntAbilityData = (AbilityManager.Instance as AbilityManager_Scenario2).LearntWarDisasterAbilities[EDisasterType.WAR] as
                    LearntAbilityDisaster;

                if (learntAbilityData.UnlockAutoWar > 0)
                {
                    isTrigger = true;
                }
            }

            return isTrigger;
        }

        //是否能返还灾害标记
        public override bool IsTokenRetrieveEnable(EDisasterType disasterType)
        {
            // Same pattern as the auto war check, but keyed by the given type in the common
            // ability table and reading UnlockReturnToken.
            bool bNeedReturn = false;
            if ((AbilityManager.Instance as AbilityManager_Scenario2).LearntCommonDisasterAbilities.ContainsKey(disasterType))
            {
                LearntAbilityDisaster learntAbilityData = (AbilityManager.Instance as AbilityManager_Scenario2).LearntCommonDisasterAbilities[disasterType] as
                    LearntAbilityDisaster;

                if (learntAbilityData.UnlockReturnToken > 0)
                {
                    bNeedReturn = true;
                }
            }

            return bNeedReturn;
        }

        protected override void _InitBlockClusterData()
        {
            _blockClusterData = new BlockClusterData_Scenario2();
        }

        protected override int GetIncreaseSpreadRangeBySkills(EDisasterType disasterType)
        {
            // The spread bonus is a whole number of extra range, 0 without a learnt ability.
            int increaseSpreadRange = 0;

            if ((AbilityManager.Instance as AbilityManager_Scenario2).LearntCommonDisasterAbilities.ContainsKey(disasterType))
            {
                increaseSpreadRange = ((AbilityManager.Instance as AbilityManager_Scenario2).LearntCommonDisasterAbilities[disasterType] as
                    LearntAbilityDisaster).IncreaseSpreadRange;
            }

            return increaseSpreadRange;
        }

        protected override float GetIncreaseDamageBySkills(EDisasterType disasterType)
        {
            // Starts at 1 so the result is a factor: nothing learnt gives 1, and an IncreaseDamage
            // of 0.25 gives 1.25.
            float increaseDamage = 1f;

            if ((AbilityManager.Instance as AbilityManager_Scenario2).LearntCommonDisasterAbilities.ContainsKey(disasterType))
            {
                increaseDamage += ((AbilityManager.Instance as AbilityManager_Scenario2).LearntCommonDisasterAbilities[disasterType] as
                    LearntAbilityDisaster).IncreaseDamage;
            }

            return increaseDamage;
        }

        protected override void _InitDisasterVFXCanvas()
        {
            // Each VFX manager sits on a child of the HUD VFX canvas found by exact name, so
            // renaming those children in the scene changes what is found here.
            Transform damageVFXObj = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DisasterDamageVFXManager");
            Transform pointVFXObj = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DisasterPointVFXManager");
            Transform scenario2DarkForceVFXObj = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DarkForcePointVFXManager");
            Transform hintVFXObj = WorldManager.Instance.HUDVFXCanvasObj.transform.FindChild("DisasterHintVFXManager");

            disasterDamageVFXManager = damageVFXObj.gameObject.AddComponent<DisasterDamageVFXManager>();
            disasterDamageVFXManager.Initialize();

            disasterPointVFXManager = pointVFXObj.gameObject.AddComponent<DisasterPointVFXManager>();
            disasterPointVFXManager.Initialize();

            disasterHintVFXManager = hintVFXObj.gameObject.AddComponent<DisasterHintVFXManager>();
            disasterHintVFXManager.Initialize();

            // The dark force manager is created and initialized but not kept in a field, so
            // nothing here holds a reference to it afterwards.
            scenario2DarkForceVFXObj.gameObject.AddComponent<DarkForcePointVFXManager_Scenario2>().Initialize();
        }
    }
}
